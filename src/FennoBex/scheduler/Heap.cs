/*
 * A binary min-heap kept in a list, where the children of index i sit at 2i+1 and 2i+2. push adds
 * an item at the end and sifts it up toward index 0. pop moves the last item to the root and sifts
 * it down, swapping with the smaller child each time. top and pop return the default value on an
 * empty heap.
 */
namespace FennoBex.scheduler {

using System.Collections.Generic;

/// <summary>
/// Binary min-heap ordered by the elements' default comparer.
/// </summary>
public class Heap<T> {
    private List<T> items = new List<T>();
    private IComparer<T> comparer = Comparer<T>.Default;

    public int size {
        get { return items.Count; }
    }

    public void push(T item) {
        items.Add(item);
        int i = items.Count - 1;
        while (i > 0) {
            int parent = (i - 1) / 2;
            // On a tie the climb stops. For example, pushing 2 onto [1,5] puts it at index 2, its
            // parent at index 0 holds 1, so it stays where it is.
            if (comparer.Compare(items[i], items[parent]) >= 0) break;
            swap(i, parent);
            i = parent;
        }
    }

    /// <summary>
    /// The smallest element, or the default value when empty.
    /// </summary>
    public T top() {
        return items.Count > 0 ? items[0] : default(T);
    }

    public T pop() {
        if (items.Count == 0) return default(T);
        T first = items[0];
        int last = items.Count - 1;
        items[0] = items[last];
        items.RemoveAt(last);

        int i = 0;
        while (true) {
            int left = 2 * i + 1;
            int right = left + 1;
            int smallest = i;
            if (left < items.Count && comparer.Compare(items[left], items[smallest]) < 0) smallest = left;
            if (right < items.Count && comparer.Compare(items[right], items[smallest]) < 0) smallest = right;
            if (smallest == i) break;
            swap(i, smallest);
            i = smallest;
        }
        return first;
    }

    public void clear() {
        items.Clear();
    }

    private void swap(int a, int b) {
        T tmp = items[a];
        items[a] = items[b];
        items[b] = tmp;
    }
}

}
