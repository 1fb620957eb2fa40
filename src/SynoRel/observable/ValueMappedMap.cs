/*
 * Exposes another Map with each value passed through fn. Values are converted lazily into the
 * inherited dict on the first read by key, or all at once the first time the map is enumerated or
 * values is read. Key checks, count and keys are answered straight from the origin. Origin adds
 * and updates upsert the converted value and removes call remove, registered together with the
 * inherited bulk.
 */
using System.Collections.Generic;
using SynoRel.concurrent;

namespace SynoRel.observable {

/// <summary>
/// ValueMappedMap - Map that maps values from another Map.
/// key set operation is inherited. read operation will be proxied to origin.
/// this only dup key set in mutable container.
/// </summary>
public class ValueMappedMap<K, V, V2> : MutableMap<K, V2> {
    private Function<V, V2> valueMap;
    private Map<K, V> origCol;
    private object origColRegistration;

    /// <summary>
    /// Set after the first full pass; later origin adds still reach dict through the registered
    /// handler.
    /// </summary>
    private bool fullCopied;

    public ValueMappedMap(Map<K, V> origCol, Function<V, V2> fn) {
        this.origCol = origCol;
        this.valueMap = fn;

        origColRegistration = origCol.register(bulk, new ChangeHandler<K, V>((key, v) => this.upsert(key, valueMap(v)),
            (key, v) => this.remove(key),
            (key, newV, oldV) => {
                ensureKey(key);
                upsert(key, valueMap(newV));
            }));
    }

    private void ensureAllOnce() {
        if (!fullCopied) {
            foreach (var kv in origCol) {
                ensureKey(kv.Key);
            }
            fullCopied = true;
        }
    }

    /// <summary>
    /// Maps only keys missing from dict, so each value is converted at most once until an update
    /// replaces it.
    /// </summary>
    private void ensureKey(K key) {
        if (!dict.ContainsKey(key)) {
            dict[key] = valueMap(origCol[key]);
        }
    }

    public override bool containsKey(K key) {
        return origCol.containsKey(key);
    }

    public override V2 this[K key] {
        get {
            ensureKey(key);
            return base[key];
        }
    }

    public override IEnumerator<KeyValuePair<K, V2>> GetEnumerator() {
        ensureAllOnce();
        return base.GetEnumerator();
    }

    public override int count {
        get { return origCol.count; }
    }

    public override Seq<V2> values {
        get {
            ensureAllOnce();
            return base.values;
        }
    }

    public override Seq<K> keys {
        get { return origCol.keys; }
    }

}

}
