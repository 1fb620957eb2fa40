/*
 * Schedules a callback by time length or frame number, returning a TaskCancelAction.
 */
using SynoRel.concurrent;

namespace SynoRel.scheduler {

public interface IScheduler {
	TaskCancelAction addFixTimeSchedule(float timeLength, Procedure callback);
	TaskCancelAction addFrameNumberSchedule(int frame, Procedure callback);
}
}
