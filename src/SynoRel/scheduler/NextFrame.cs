/*
 * Runs a procedure one frame later on the shared scheduler and returns its cancel action.
 */
using SynoRel.concurrent;

namespace SynoRel.scheduler
{
    public static class NextFrame
    {
        public static TaskCancelAction execute(Procedure procedure)
        {
            return SchedulerFactory.getScheduler().addFrameNumberSchedule(1, procedure);
        }
    }
}
