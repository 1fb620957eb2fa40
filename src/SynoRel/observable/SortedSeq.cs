using System;
using System.Collections.Generic;
using System.Linq;
using SynoRel.concurrent;

namespace SynoRel.observable {

/// helper comparer to inverse comparison sign.
public class InversedComparer<C> : IComparer<C> where C : IComparable<C> {

	/// <summary>
	/// Arguments are swapped, so the ordering is the reverse of CompareTo.
	/// </summary>
	public int Compare(C x, C y) {
		return y.CompareTo(x);
	}
}

/// Sorted Seq. sort key in ascending order by default.
public class SortedSeq<SK, V> : Seq<V> where SK : IComparable<SK> {
	private Seq<V> origCol;
	// intercept events and remap. to enable observing multiple value changes.
	private BulkOperationSupport<int, V> bulkOp;

	private Function<V, SK> sortKey;

	// indexed sorted values.
	private SortedList<SK, V> sorted;

	private object origColRegistration;

	/// <summary>
	/// The sorted list is built by the public constructors after this one runs. Origin changes
	/// arrive wrapped in bulkOp.bulk, so a batch from the origin is re-reported as one batch.
	/// </summary>
	private SortedSeq(Seq<V> origCol, Function<V, SK> sortKey) {
		this.origCol = origCol;
		this.sortKey = sortKey;
		bulkOp = new BulkOperationSupport<int, V>();

		var handler = new ChangeHandler<int, V>(handleAdded, handleRemoved, handleUpdated);
		// bypass event bulking.
		origColRegistration = origCol.register(bulkOp.bulk, handler);
	}

	/// if comparer is not specified, will be sorted as ascending order.
	public SortedSeq(Seq<V> origCol, Function<V, SK> sortKey, IComparer<SK> comparer)
		: this(origCol, sortKey) {
		// ToDictionary throws on two values with the same sort key, so keys must be unique when
		// the view is built.
		sorted = new SortedList<SK, V>(origCol.asEnumerable().ToDictionary(v => sortKey(v)), comparer);
	}

	public SortedSeq(Seq<V> origCol, Function<V, SK> sortKey, bool ascending)
		: this(origCol, sortKey) {
		if (ascending) {
			sorted = new SortedList<SK, V>(origCol.asEnumerable().ToDictionary(v => sortKey(v)));
		} else {
			sorted = new SortedList<SK, V>(origCol.asEnumerable().ToDictionary(v => sortKey(v)), new InversedComparer<SK>());
		}
	}

	/// Bulk change support.
	public Event<int, V> onAdded {
		get { return bulkOp.onAdded; }
	}

	public Event<int, V> onRemoved {
		get { return bulkOp.onRemoved;}
	}

	public Event<int, V, V> onUpdated {
		get { return bulkOp.onUpdated; }
	}

	public Event<ChangeList<int, V>> onChanged {
		get { return bulkOp.onChanged; }
	}

	private void handleAdded(int idx, V newValue) {
		SK sortedKey = sortKey(newValue);
		upsert(sortedKey, newValue);
	}

	/// <summary>
	/// After construction a duplicate key replaces the stored value and is reported as an update,
	/// not an add.
	/// </summary>
	private void upsert(SK key, V newValue) {
		if (sorted.ContainsKey(key)) {
			V oldValue = sorted[key];
			sorted[key] = newValue;
			int tidx = sorted.IndexOfKey(key);
			bulkOp.handler.onUpdate(tidx, newValue, oldValue);
		} else {
			sorted.Add(key, newValue);
			int tidx = sorted.IndexOfKey(key);
			bulkOp.handler.onAdd(tidx, newValue);
		}
	}

	private void handleRemoved(int idx, V oldValue) {
		SK sortedKey = sortKey(oldValue);
		remove(sortedKey, oldValue);
	}

	private void remove(SK key, V oldValue) {
		V found;
		// if value is the same as given one. remove.
		if (sorted.TryGetValue(key, out found) && oldValue.Equals(found)) {
			int tidx = sorted.IndexOfKey(key);
			sorted.Remove(key);
			bulkOp.handler.onRemove(tidx, oldValue);
		}

		// or this key is belong for other value.
		// ignore.
	}

	private void handleUpdated(int idx, V newValue, V oldValue) {
		SK sortKeyOld = sortKey(oldValue);
		SK sortKeyNew = sortKey(newValue);

		// if sort key is unchanged. (just value is modified)
		if (sortKeyOld.Equals(sortKeyNew)) {
			sorted[sortKeyOld] = newValue;
			int tidx = sorted.IndexOfKey(sortKeyOld);
			bulkOp.handler.onUpdate(tidx, newValue, oldValue);
		}
		// changed.
		else {
			// Removing first frees the old key before the new key is inserted.
			remove(sortKeyOld, oldValue);
			upsert(sortKeyNew, newValue);
		}
	}

	/// <summary>
	/// Returns a negative value when the value's key is not present.
	/// </summary>
	public int indexOf(V value) {
		return sorted.IndexOfKey(sortKey(value));
	}

	public V this[int idx] {
		// ElementAt walks the sequence, so indexed access may be linear.
		get { return sorted.ElementAt(idx).Value; }
	}

	public int count {
		get { return sorted.Count; }
	}

	public IEnumeratorCV<V> itor {
		get { return new EnumeratorCV<V>(sorted.Values); }
	}

}

}
