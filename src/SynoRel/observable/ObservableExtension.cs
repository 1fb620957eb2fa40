using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SynoRel.concurrent;

namespace SynoRel.observable {

public static class ObservableExtension {
	/// <summary>
	/// Each batch of the collection is replayed through the handler inside the bulk wrapper, so a
	/// batch stays a batch.
	/// </summary>
	public static Registration register<K, V>(this Observable<K, V> col, Procedure<Procedure> bulk, ChangeHandler<K, V> handler) {
		return col.onChanged.register(changes => bulk(() => changes.replay(handler)));
	}

	/// <summary>
	/// The handler follows each single change.
	/// </summary>
	public static Registration register<K, V>(this Observable<K, V> col, ChangeHandler<K, V> handler) {
		var added = col.onAdded.register(handler.onAdd);
		var removed = col.onRemoved.register(handler.onRemove);
		var updated = col.onUpdated.register(handler.onUpdate);
		return new Registration(() => {
			added.unregister();
			removed.unregister();
			updated.unregister();
		});
	}

	public static Registration register<K, V>(this Observable<K, V> col, Procedure<K, V> onAdd, Procedure<K, V> onRemove, Procedure<K, V, V> onUpdate) {
		return col.register(new ChangeHandler<K, V>(onAdd, onRemove, onUpdate));
	}

	/// <summary>
	/// The sequence's values; each enumeration starts again from the first.
	/// </summary>
	public static IEnumerable<V> asEnumerable<V>(this Seq<V> seq) {
		var itor = seq.itor;
		while (itor.moveNext()) {
			yield return itor.current;
		}
	}

	/// <summary>
	/// A live view of the map under keys mapped by toKey; fromKey maps them back.
	/// </summary>
	public static Map<K2, V> mapKey<K, K2, V>(this Map<K, V> map, Function<K, K2> toKey, Function<K2, K> fromKey) {
		return new KeyMappedMap<K, K2, V>(map, toKey, fromKey);
	}

	private class KeyMappedMap<K, K2, V> : ObservableBase<K2, V>, Map<K2, V> {
		private Map<K, V> origin;
		private Function<K, K2> toKey;
		private Function<K2, K> fromKey;

		public KeyMappedMap(Map<K, V> origin, Function<K, K2> toKey, Function<K2, K> fromKey) {
			this.origin = origin;
			this.toKey = toKey;
			this.fromKey = fromKey;
			var h = bulkOp.handler;
			origin.register(bulkOp.bulk, new ChangeHandler<K, V>(
				(key, value) => h.onAdd(toKey(key), value),
				(key, value) => h.onRemove(toKey(key), value),
				(key, value, oldValue) => h.onUpdate(toKey(key), value, oldValue)));
		}

		// Only the keys that toKey gives are in the view: fromKey then toKey brings them back.
		private bool isMappedKey(K2 key) {
			return EqualityComparer<K2>.Default.Equals(toKey(fromKey(key)), key);
		}

		public bool containsKey(K2 key) {
			return isMappedKey(key) && origin.containsKey(fromKey(key));
		}

		public V this[K2 key] {
			get {
				if (!isMappedKey(key)) throw new KeyNotFoundException(key.ToString());
				return origin[fromKey(key)];
			}
		}

		public int count {
			get { return origin.count; }
		}

		public Seq<K2> keys {
			get { return new MutableSeq<K2>(this.Select(kv => kv.Key)); }
		}

		public Seq<V> values {
			get { return origin.values; }
		}

		public IEnumerator<KeyValuePair<K2, V>> GetEnumerator() {
			foreach (var kv in origin) {
				yield return new KeyValuePair<K2, V>(toKey(kv.Key), kv.Value);
			}
		}

		IEnumerator IEnumerable.GetEnumerator() {
			return GetEnumerator();
		}
	}
}
}
