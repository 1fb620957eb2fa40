using System.Collections.Generic;
using SynoRel.concurrent;

namespace SynoRel.pooling {

/// <summary>
/// KeepAlivePool is an implementation of an object pool which keeps a cache of the actual objects
/// that have been created by the pool. It is primarily used for UI elements,
/// which often get destroyed while the UI is still open, and then need to be recreated again.
/// The pool is a temporary solution to keep track of the released children of a parent GameObject
/// and reinsert them when the parent is opened back up again. The unique factor here is that this pool
/// was designed specifically for UIElements, but we should be able to adapt this usage for any scenario
/// where deactivated objects need to be cached.
///
/// <br>:: Note ::<br>
/// This pool will temporarily keep track of the instances created by it until the flush() method is called.
/// This will clear off the cache of all the keepalive instances that were created after the creation of the pool.
/// It is important for the user of this pool to call the flush() method before the dispose() method,
/// to avoid error which occur from referencing null objects.
/// </summary>
///
public class KeepAlivePool<T> : ObjectPool<T> where T : class {
	/// <summary>
	/// Keeps a reference to every instance this pool has created, including those currently handed
	/// out, until flush.
	/// </summary>
	private Stack<T> items = new Stack<T>();


	public KeepAlivePool(Function<T> createFn) : base(createFn) { }

	public KeepAlivePool(Function<T> createFn,
						Procedure<T> onPoolDispose, int initSize)
		: base(createFn, onPoolDispose, initSize) { }

	public KeepAlivePool(Function<T> createFn,
						 Procedure<T> deactivateFn,
						 Procedure<T> activateFn,
						 Procedure<T> onPoolDispose, int initSize)
		: base(createFn, deactivateFn, activateFn, onPoolDispose, initSize) { }

	protected override T create() {
		T obj = base.create();
		// Tracked here only at creation. push and pop never change items.
		items.Push(obj);
		return obj;
	}

	/// <summary>
	/// Drops the references to all created instances as well as the pooled ones.
	/// </summary>
	public override void flush() {
		items.Clear();
		base.flush();
	}

	public override void dispose() {
		items = null;
		base.dispose();
	}
}
}
