using System.Collections.Generic;

namespace SynoRel.pooling {

public static class ListPoolExtension {
	public static void Recycle<T>(this List<T> list) {
		if (list != null) {
			ListPool<T>.Release(list);
		}
	}
}

/// <summary>
/// Pool for lists to avoid unnecessary allocations.
///
/// <code>
/// var list = ListPool<Vector3>.Claim();
/// // Use the list for something
/// ListPool<Vector3>.Release(list);
/// </code>
///
/// See: System.Buffers.ArrayPool
/// </summary>
public static class ListPool<T> {

    /// <summary>Internal pool</summary>
    static readonly List<List<T> > pool;

    /// <summary>
    /// When searching for a list with a specific capacity, we will only loop through this many lists before giving up and creating a new one
    /// </summary>
    const int MaxCapacitySearchLength = 8;

    static ListPool () {
        pool = new List<List<T> >();
    }

    /// <summary>Claim a list</summary>
    public static List<T> Claim () {
        lock (pool) {
            if (pool.Count > 0) {
                // Takes from the end of the list, which avoids shifting the remaining elements.
                var ls = pool[pool.Count-1];
                pool.RemoveAt(pool.Count-1);
                return ls;
            }
        }
        return new List<T>();
    }

    /// <summary>
    /// Claim a list with a capacity.
    /// If an existing list in the pool has a capacity >= the requested capacity
    /// then that list will be returned, otherwise a new one will be allocated.
    /// Note that even if a list has a larger capacity than requested, it will be cleared
    /// before returning it, so the returned list will always be empty.
    /// </summary>
    public static List<T> Claim (int capacity) {
        lock (pool) {
            if (pool.Count > 0) {
                List<T> found = null;
                int i = 0;
                // Only the last MaxCapacitySearchLength lists are checked, newest first.
                for (; i < pool.Count && i < MaxCapacitySearchLength; i++) {
                    found = pool[pool.Count - 1 - i];
                    if (found.Capacity >= capacity) {
                        pool.RemoveAt(pool.Count - 1 - i);
                        return found;
                    }
                }

                // No list in the pool had a capacity >= to the requested one
                // Re-use an old list (if any exists) and increase the capacity
                // This is better than just allocating a completely new list
                if (found == null) {
                    found = new List<T>(capacity);
                } else {
                    // found is the last list examined, at position Count-1-i. The last element is
                    // moved into its slot, then the tail is removed.
                    found.Capacity = capacity;
                    // Swap places and remove the element in the last position
                    // This is faster than removing the first element
                    pool[pool.Count - i] = pool[pool.Count - 1];
                    pool.RemoveAt(pool.Count - 1);
                }
                return found;
            }
        }
        return new List<T>(capacity);
    }

    /// <summary>
    /// Pool a list to be available to future Claim calls.
    /// Do not call this method unless you can guarantee that no references to the list exist anymore.
    /// </summary>
    public static void Release (List<T> list) {
        // The list is cleared before it is pooled, so a claimed list is always empty.
        list.Clear();
        lock (pool) {
            pool.Add(list);
        }
    }

    /// <summary>Clears all claimed lists</summary>
    public static void Clear () {
        lock (pool) {
            pool.Clear();
        }
    }

    /// <summary>Number of claimed arrays</summary>
    public static int GetSize () {
        // Counts the lists waiting in the pool, read without taking the lock.
        return pool.Count;
    }

    /// <summary>
    /// Preallocated lists with the specified size.
    /// The allocation of the lists is done inside this method instead of inside e.g the Awake method
    /// since this increases the change that Unity will be able to allocate the lists
    /// next to each other in memory, which improves CPU cache coherence and thus performance.
    /// </summary>
    public static void Warmup (int count, int size) {
        lock (pool) {
            var tmp = new List<T>[count];
            // Claim and release a bunch of objects to make sure that threads other than this one
            // will not be needed to be waited on in the near future to allocate objects
            for (int i = 0; i < count; i++) {
                // Claim and Release lock pool again. C# locks are re-entrant, so this does not
                // deadlock.
                tmp[i] = Claim(size);
            }
            for (int i = 0; i < count; i++) {
                Release(tmp[i]);
            }
        }
    }
}
}
