using System.Collections.Generic;
using SynoRel.concurrent;

namespace SynoRel.observable {

/// <summary>
/// A collection that reports each change on its own and every batch of changes as one list.
/// </summary>
public interface Observable<K, V> {
	Event<K, V> onAdded { get; }
	Event<K, V> onRemoved { get; }
	Event<K, V, V> onUpdated { get; }
	Event<ChangeList<K, V>> onChanged { get; }
}

/// <summary>
/// Base of the collections that report their changes through one BulkOperationSupport.
/// </summary>
public abstract class ObservableBase<K, V> : Observable<K, V> {
	protected readonly BulkOperationSupport<K, V> bulkOp = new BulkOperationSupport<K, V>();

	public Event<K, V> onAdded {
		get { return bulkOp.onAdded; }
	}

	public Event<K, V> onRemoved {
		get { return bulkOp.onRemoved; }
	}

	public Event<K, V, V> onUpdated {
		get { return bulkOp.onUpdated; }
	}

	public Event<ChangeList<K, V>> onChanged {
		get { return bulkOp.onChanged; }
	}
}

public interface Map<K, V> : Observable<K, V>, IEnumerable<KeyValuePair<K, V>> {
	bool containsKey(K key);
	V this[K key] { get; }
	int count { get; }
	Seq<K> keys { get; }
	Seq<V> values { get; }
}

public interface Seq<V> : Observable<int, V> {
	V this[int idx] { get; }
	int count { get; }
	IEnumeratorCV<V> itor { get; }
}

public interface IEnumeratorCV<T> {
	bool moveNext();
	T current { get; }
}

public class EnumeratorCV<T> : IEnumeratorCV<T> {
	private IEnumerator<T> etor;

	public EnumeratorCV(IEnumerable<T> e) {
		etor = e.GetEnumerator();
	}

	public bool moveNext() {
		return etor.MoveNext();
	}

	public T current {
		get { return etor.Current; }
	}
}

/// <summary>
/// The three reactions to a collection's changes: add (key, value), remove (key, value) and
/// update (key, new value, old value).
/// </summary>
public class ChangeHandler<K, V> {
	public readonly Procedure<K, V> onAdd;
	public readonly Procedure<K, V> onRemove;
	public readonly Procedure<K, V, V> onUpdate;

	public ChangeHandler(Procedure<K, V> onAdd, Procedure<K, V> onRemove, Procedure<K, V, V> onUpdate) {
		this.onAdd = onAdd;
		this.onRemove = onRemove;
		this.onUpdate = onUpdate;
	}
}

/// <summary>
/// Changes in the order they were made.
/// </summary>
public class ChangeList<K, V> {
	private enum Kind { Add, Remove, Update }

	private struct Change {
		public Kind kind;
		public K key;
		public V value;
		public V oldValue;
	}

	private List<Change> changes = new List<Change>();

	public int count {
		get { return changes.Count; }
	}

	internal void added(K key, V value) {
		changes.Add(new Change { kind = Kind.Add, key = key, value = value });
	}

	internal void removed(K key, V value) {
		changes.Add(new Change { kind = Kind.Remove, key = key, value = value });
	}

	internal void updated(K key, V value, V oldValue) {
		changes.Add(new Change { kind = Kind.Update, key = key, value = value, oldValue = oldValue });
	}

	/// <summary>
	/// Hands every change, in order, to the handler.
	/// </summary>
	public void replay(ChangeHandler<K, V> handler) {
		foreach (var c in changes) {
			switch (c.kind) {
				case Kind.Add: handler.onAdd(c.key, c.value); break;
				case Kind.Remove: handler.onRemove(c.key, c.value); break;
				default: handler.onUpdate(c.key, c.value, c.oldValue); break;
			}
		}
	}
}

/// <summary>
/// Reports the changes made through handler: each at once on onAdded, onRemoved or onUpdated, and
/// on onChanged as a list, the changes made inside bulk as one list when the outermost bulk ends,
/// a change outside bulk as a list of one.
/// </summary>
public class BulkOperationSupport<K, V> {
	public Event<K, V> onAdded { get; private set; }
	public Event<K, V> onRemoved { get; private set; }
	public Event<K, V, V> onUpdated { get; private set; }
	public Event<ChangeList<K, V>> onChanged { get; private set; }

	public ChangeHandler<K, V> handler { get; private set; }

	private int depth;
	private ChangeList<K, V> pending = new ChangeList<K, V>();

	public BulkOperationSupport() {
		onAdded = new Event<K, V>();
		onRemoved = new Event<K, V>();
		onUpdated = new Event<K, V, V>();
		onChanged = new Event<ChangeList<K, V>>();

		handler = new ChangeHandler<K, V>(
			(key, value) => {
				pending.added(key, value);
				onAdded.fire(key, value);
				flushOutsideBulk();
			},
			(key, value) => {
				pending.removed(key, value);
				onRemoved.fire(key, value);
				flushOutsideBulk();
			},
			(key, value, oldValue) => {
				pending.updated(key, value, oldValue);
				onUpdated.fire(key, value, oldValue);
				flushOutsideBulk();
			});
	}

	public void bulk(Procedure action) {
		depth++;
		try {
			action();
		} finally {
			depth--;
			flushOutsideBulk();
		}
	}

	private void flushOutsideBulk() {
		if (depth == 0 && pending.count > 0) {
			var list = pending;
			pending = new ChangeList<K, V>();
			onChanged.fire(list);
		}
	}
}
}
