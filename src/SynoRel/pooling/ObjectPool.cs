using System;
using System.Collections.Generic;
using SynoRel.concurrent;

namespace SynoRel.pooling {

/// <summary>
/// object pool - to safe memory allocation / deallocation.
/// you can preload memory to prepare.
/// </summary>
public class ObjectPool<T> : IObjectPool<T> where T : class {
	private Stack<T> pool;

	private Function<T> createFn;
    private Procedure<T> deactivateFn;
	private Procedure<T> activateFn;
	private Procedure<T> onPoolDispose;

    /// <summary>
    /// Objects pass through unchanged on deactivate, activate and dispose, and nothing is
    /// preloaded.
    /// </summary>
    public ObjectPool(Function<T> createFn) : this(createFn, t => { }, 0) { }

    public ObjectPool(Function<T> createFn, Procedure<T> onPoolDispose, int initSize)
		: this (createFn, t => { }, t => { }, onPoolDispose, initSize) { }

    public ObjectPool(Function<T> createFn, Procedure<T> deactivateFn, Procedure<T> activateFn,
					  Procedure<T> onPoolDispose, int initSize) {
		this.createFn = createFn;
		this.deactivateFn = deactivateFn;
		this.activateFn = activateFn;
		this.onPoolDispose = onPoolDispose;

		pool = new Stack<T>();

		preload(initSize);
	}

	public int generatedNum { get; private set; }

	// deallocate object
	public virtual void push(T obj) {
        // An exception thrown by deactivateFn is logged and the object is not pooled.
        try {
            if (obj != null) {
                deactivateFn(obj);
                pool.Push(obj);
            }
		} catch (Exception e) {
			LogUtil.logException(e);
		}
	}

	public virtual T pop() {
		T obj;
		if (pool.Count > 0) {
			// sometimes enumerator return NULL value. (why?)
			// if found NULL value, re-alloc.
			obj = pool.Pop();

			// when object is null. re-pop and alloc.
			if (obj == null) {
				// Null entries are skipped by popping again. It recurses once per null entry.
				return pop();
			}
		} else {
			obj = this.create();
			generatedNum++;
		}

		activateFn(obj);
		return obj;
	}

	// override this method if you need specific way of creation.
	protected virtual T create() {
		return createFn();
	}

	public int count {
		get { return pool.Count; }
	}

	// preload object pool to avoid unnecessary allocations in real world.
	public void preload(int size) {
		// Only tops the pool up to size total created objects. It never shrinks the pool.
		if (generatedNum < size) {
			// reduce allocation size, to avoid double-alloc.
			var allocSize = size - generatedNum;
			for (int i = 0; i < allocSize; i++) {
				// The new objects go through push, so deactivateFn runs on them.
				var obj = this.create();
				this.push(obj);
			}

			generatedNum = size;
		}
	}

	// realease all unused objects currently in pool.
	public virtual void flush() {
		while (pool.Count > 0) {
			onPoolDispose(pool.Pop());
		}
		// Objects already handed out are still counted elsewhere, but the counter is reset.
		generatedNum = 0;
	}

	// realease all unused objects currently in pool.
	public virtual void dispose() {
		// Only the pooled objects are disposed. The pool cannot be used afterwards.
		foreach (var item in pool) {
			onPoolDispose(item);
		}

		pool = null;
		generatedNum = -1;

		createFn = null;
        activateFn = null;
        deactivateFn = null;
        onPoolDispose = null;
    }
}

// Monitored Ctor Object Pool.
public class MonitoredCtorObjectPool<T> : ObjectPool<T> where T : class, IMonitoredPoolObject, new() {
	public MonitoredCtorObjectPool() : this(0) {}
	public MonitoredCtorObjectPool(int initSize)
		: base(() => {
            // create
            var obj = Activator.CreateInstance<T>();
            // New objects start marked as in the pool, because preload pushes them and pop
            // activates them.
            obj.inPool = true;
            return obj; },
			(t) => { // deactivate
                    // Pushing an object twice is logged and it is still pushed again.
                    if (t.inPool) {
                        LogUtil.logError("Error! Object is already in pool! " + typeof(T));
                    }

					t.clear();
                    t.inPool = true;
            },
			(t) => { // activate
                if (!t.inPool) {
                    LogUtil.logError("Error! Object is not in pool! " + typeof(T));
                }

                t.inPool = false; }, // activate
            (t) => { t.clear(); }, // dispose
            initSize) { }
	}
}
