using SynoRel.concurrent;

namespace SynoRel.pooling {
/// <summary>
/// Bulk Object Pooling, Pooling without allocation in bulk Operation.
/// </summary>
public class BulkObjectPool<T> where T : class {
    // helper pool.
    private ObjectPool<T> tempPool;
    // real pool.
    private ObjectPool<T> pool;
    // if true, push value into tempPool and wait for flush.
    private bool bulkMode;
    private Procedure<T> activateFn;

    public BulkObjectPool(Function<T> createFn, Procedure<T> deactivateFn, Procedure<T> activateFn, Procedure<T> disposeFn, int initSize) {
        this.activateFn = activateFn;

        pool = new ObjectPool<T>(createFn, deactivateFn, activateFn, disposeFn, initSize);
        // The temp pool creates through pool.pop and keeps nothing preloaded, so popping from an
        // empty temp pool draws from the real pool, which activates the object once.
        tempPool = new ObjectPool<T>(pool.pop, t => {}, t => {}, disposeFn, 0);
    }

    // begin pool lock
    // push operation won't be done in during that duration.
    // so you don't need to worry about losing object, the temp pool will resolve them.
    public void beginBulkOp() {
        bulkMode = true;
    }

    // finish pool lock
    // flush all recycled objects in temp.
    public void finishBulkOp() {
        // Objects pushed during the bulk go back to the real pool here.
        bulkMode = false;

        while (tempPool.count > 0) {
            var obj = tempPool.pop();
            // push back object to pool before dealloc temp pool.
            pool.push(obj);
        }
    }

    public void push(T obj) {
        // push object until finish bulk flag is clear.
        if (bulkMode) {
            // While in bulk mode, objects released during the bulk stay in the temp pool, so a pop
            // within the same bulk reuses them first.
            tempPool.push(obj);
        } else {
            pool.push(obj);
        }
    }

    public T pop() {
        // pop first from tempool.
        if (bulkMode) {
            return tempPool.pop();
        } else {
            return pool.pop();
        }
    }

    public void preload(int size) {
        pool.preload(size);
    }

    public void dispose() {
        tempPool.dispose();
        pool.dispose();
        tempPool = null;
        pool = null;
        activateFn = null;
    }

}
}
