/*
 * Invokes cancel actions only when they are not null, and adds a timed schedule that fires at once
 * when the time is zero or less.
 */
using SynoRel.concurrent;

namespace SynoRel.scheduler
{
    public static class SchedulerExtension
    {
        public static void dispatch(this TaskCancelAction action)
        {
            if (action != null)
            {
                action();
            }
        }

        public static TaskCancelAction addFixTimeImmediate(this IScheduler s, float timeLength, Procedure callback)
        {
            if (timeLength > 0)
            {
                return s.addFixTimeSchedule(timeLength, callback);
            }

            // The callback runs immediately, and null is returned. dispatch on a null cancel
            // action does nothing.
            callback.dispatch();
            return null;
        }
    }
}
