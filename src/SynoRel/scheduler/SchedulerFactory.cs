/*
 * Builds one shared IScheduler lazily from a constructor function that must be set first, or both
 * getters throw. getScheduler creates that instance once and then keeps returning it, while
 * makeScheduler builds a new one on every call. isReady stays false until the first getScheduler
 * call.
 */
using System;

namespace SynoRel.scheduler
{
    public static class SchedulerFactory{

        private static Func<IScheduler> ctor;
        private static IScheduler scheduler;

        /// <summary>
        /// Setting a new function does not replace a shared scheduler that was already built. Only
        /// makeScheduler and a first getScheduler use it.
        /// </summary>
        public static void setConstructor(Func<IScheduler> fn){
            ctor = fn;
        }

        public static IScheduler getScheduler(){
            if (ctor == null){
                throw new Exception("Constructor Function is still NULL");
            }
            if (scheduler == null){
                scheduler = ctor();
            }
            return scheduler;
        }

        public static IScheduler makeScheduler(){
            if (ctor == null) {
                throw new Exception("Constructor Function is still NULL");
            }
            return ctor();
        }

        public static bool isReady {
            get {
                return scheduler != null;
            }
        }
    }
}
