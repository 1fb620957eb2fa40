using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SynoRel.concurrent;

namespace SynoRel.observable {

/// <summary>
/// Observable dictionary. Every change is reported through its events.
/// </summary>
public class MutableMap<K, V> : ObservableBase<K, V>, Map<K, V> {
	protected Dictionary<K, V> dict = new Dictionary<K, V>();

	public virtual bool containsKey(K key) {
		return dict.ContainsKey(key);
	}

	/// <summary>
	/// Setting adds a missing key and updates an existing one.
	/// </summary>
	public virtual V this[K key] {
		get { return dict[key]; }
		set { upsert(key, value); }
	}

	public virtual int count {
		get { return dict.Count; }
	}

	/// <summary>
	/// A copy of the keys at the time of the call.
	/// </summary>
	public virtual Seq<K> keys {
		get { return new MutableSeq<K>(dict.Keys); }
	}

	/// <summary>
	/// A copy of the values at the time of the call.
	/// </summary>
	public virtual Seq<V> values {
		get { return new MutableSeq<V>(dict.Values); }
	}

	public IEnumerable<K> getKeys {
		get { return dict.Keys; }
	}

	public virtual IEnumerator<KeyValuePair<K, V>> GetEnumerator() {
		return dict.GetEnumerator();
	}

	IEnumerator IEnumerable.GetEnumerator() {
		return GetEnumerator();
	}

	/// <summary>
	/// Throws when the key is already present.
	/// </summary>
	public void add(K key, V value) {
		dict.Add(key, value);
		bulkOp.handler.onAdd(key, value);
	}

	public void upsert(K key, V value) {
		V oldValue;
		if (dict.TryGetValue(key, out oldValue)) {
			dict[key] = value;
			bulkOp.handler.onUpdate(key, value, oldValue);
		} else {
			add(key, value);
		}
	}

	/// <summary>
	/// Returns false, reporting nothing, when the key is not held.
	/// </summary>
	public bool remove(K key) {
		V oldValue;
		if (dict.TryGetValue(key, out oldValue)) {
			dict.Remove(key);
			bulkOp.handler.onRemove(key, oldValue);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Removes every key; the removals are reported as one batch.
	/// </summary>
	public void clear() {
		bulk(() => {
			foreach (var key in dict.Keys.ToList()) {
				remove(key);
			}
		});
	}

	public void bulk(Procedure action) {
		bulkOp.bulk(action);
	}
}

/// <summary>
/// Observable list.
/// </summary>
public class MutableSeq<V> : ObservableBase<int, V>, Seq<V> {
	private List<V> list;

	public MutableSeq() {
		list = new List<V>();
	}

	public MutableSeq(IEnumerable<V> values) {
		list = new List<V>(values);
	}

	public void add(V value) {
		list.Add(value);
		bulkOp.handler.onAdd(list.Count - 1, value);
	}

	/// <summary>
	/// Removes from the last element down; the removals are reported as one batch.
	/// </summary>
	public void clear() {
		bulkOp.bulk(() => {
			for (int i = list.Count - 1; i >= 0; i--) {
				var value = list[i];
				list.RemoveAt(i);
				bulkOp.handler.onRemove(i, value);
			}
		});
	}

	public V this[int idx] {
		get { return list[idx]; }
		set {
			var oldValue = list[idx];
			list[idx] = value;
			bulkOp.handler.onUpdate(idx, value, oldValue);
		}
	}

	public int count {
		get { return list.Count; }
	}

	public IEnumeratorCV<V> itor {
		get { return new EnumeratorCV<V>(list); }
	}
}

/// <summary>
/// Reads first, then second, and reports the changes of both.
/// </summary>
public class MergedMap<K, V> : ObservableBase<K, V>, Map<K, V> {
	private Map<K, V> first;
	private Map<K, V> second;
	public MergedMap(Map<K, V> first, Map<K, V> second) {
		this.first = first;
		this.second = second;
		first.register(bulkOp.bulk, bulkOp.handler);
		second.register(bulkOp.bulk, bulkOp.handler);
	}

	public bool containsKey(K key) {
		return first.containsKey(key) || second.containsKey(key);
	}

	public V this[K key] {
		get { return first.containsKey(key) ? first[key] : second[key]; }
	}

	public int count {
		get { return this.Count(); }
	}

	public Seq<K> keys {
		get { return new MutableSeq<K>(this.Select(kv => kv.Key)); }
	}

	public Seq<V> values {
		get { return new MutableSeq<V>(this.Select(kv => kv.Value)); }
	}

	/// <summary>
	/// A key held by both is given once, with the first map's value.
	/// </summary>
	public IEnumerator<KeyValuePair<K, V>> GetEnumerator() {
		foreach (var kv in first) {
			yield return kv;
		}
		foreach (var kv in second) {
			if (!first.containsKey(kv.Key)) {
				yield return kv;
			}
		}
	}

	IEnumerator IEnumerable.GetEnumerator() {
		return GetEnumerator();
	}
}
}
