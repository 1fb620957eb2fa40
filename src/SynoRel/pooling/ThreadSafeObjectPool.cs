/*
 * Wraps the base pool so that push and pop each run while holding one private lock, which keeps
 * those two calls from overlapping across threads. The constructors only forward callbacks to the
 * base pool.
 */
namespace SynoRel.pooling
{
    public class ThreadSafeObjectPool<T> : ObjectPool<T> where T : class
    {
        /// <summary>
        /// The lock is per instance, so separate pools never block each other.
        /// </summary>
        private object lockObject = new object();

        public ThreadSafeObjectPool(concurrent.Function<T> generator) : this(generator: generator, initSize: 0)
        { }

        /// <summary>
        /// Only the generator and initial size are supplied here. The disposal callback is a no-op.
        /// </summary>
        public ThreadSafeObjectPool(concurrent.Function<T> generator, int initSize)
            : base(createFn: generator, onPoolDispose: (obj) => { }, initSize: initSize)
        {
        }

        public ThreadSafeObjectPool(concurrent.Function<T> generator, concurrent.Procedure<T> disposeFn, int initSize)
            : base(createFn: generator, onPoolDispose: disposeFn, initSize: initSize)
        {
        }

        /// <summary>
        /// Deactivation is filled with a no-op, and the other callbacks are passed through.
        /// </summary>
        public ThreadSafeObjectPool(concurrent.Function<T> generator, concurrent.Procedure<T> activateFn, concurrent.Procedure<T> disposeFn, int initSize)
            : base(createFn: generator, deactivateFn: (obj) => { }, activateFn: activateFn, onPoolDispose: disposeFn, initSize: initSize)
        {
        }

        public ThreadSafeObjectPool(concurrent.Function<T> generator,
            concurrent.Procedure<T> deactivateFn,
            concurrent.Procedure<T> activateFn,
            concurrent.Procedure<T> disposeFn,
            int initSize)
            : base(
                  generator,
                  deactivateFn,
                  activateFn,
                  disposeFn,
                  initSize
                  )
        {
        }

        public override void push(T obj)
        {
            lock (lockObject)
            {
                base.push(obj);
            }
        }

        public override T pop()
        {
            T obj;
            // The popped object is read inside the lock and returned after the lock is released.
            lock (lockObject)
            {
                obj = base.pop();
            }
            return obj;
        }
    }
}
