/*
 * Presents another Seq rotated so that origin index startIdx appears at index 0. For example, with
 * size 5 and startIdx 2, this[0] reads origin[2] and this[3] reads origin[0]. Origin add, remove
 * and update events adjust startIdx and size, have their index converted, and are re-raised
 * through this view's own BulkOperationSupport. shift changes the rotation and reports it as one
 * batch of paired add and remove events. When startIdx is not below size, both index conversions
 * return the index unchanged.
 */
using System.Collections.Generic;
using System.Linq;
using SynoRel.concurrent;

namespace SynoRel.observable {

/// <summary>
/// "shifted" view of wrapped Seq by index.
/// </summary>
public class ShiftedIndexSeq<V> : Seq<V> {
    private Seq<V> originCol;
    private object origColRegistration;
    private int startIdx;
    /// <summary>
    /// Follows the origin count through the add and remove handlers rather than reading it on each
    /// use.
    /// </summary>
    private int size;

    // bulk operations.
    private BulkOperationSupport<int, V> bulkOp = new BulkOperationSupport<int, V>();

    public ShiftedIndexSeq(Seq<V> originCol, int startIdx) {
        this.startIdx = startIdx;
        this.originCol = originCol;
        size = originCol.count;

        // bypass bulk changes.
        origColRegistration = originCol.register(new ChangeHandler<int, V>(onAdd, onRemove, onUpdate));
    }
    public Event<int, V> onAdded {
        get { return bulkOp.onAdded; }
    }

    public Event<int, V> onRemoved {
        get { return bulkOp.onRemoved; }
    }

    public Event<int, V, V> onUpdated {
        get { return bulkOp.onUpdated; }
    }

    public Event<ChangeList<int, V>> onChanged {
        get { return bulkOp.onChanged; }
    }

    /// <summary>
    /// The origin index is converted after size is incremented, so the modulo uses the new count.
    /// A start at the end moves on too, so an unshifted view stays unshifted.
    /// </summary>
    private void onAdd(int idx, V value) {
        if (startIdx <= size) {
            // With size 5 and startIdx 2, an insert at origin 1 moves startIdx to 3 and size to 6,
            // and the new value is reported at view index (1-3+6)%6 = 4.
            if (idx <= startIdx) {
                startIdx = startIdx + 1;
            }
        }

        size++;
        bulkOp.handler.onAdd(originIdxToThisIdx(idx), value);
    }

    private void onRemove(int idx, V value) {
        // Converted before startIdx and size change, so listeners get the position the value held;
        // removing origin 0 with size 5 and startIdx 2 reports index 3.
        int thisIdx = originIdxToThisIdx(idx);
        if (idx < startIdx) {
            startIdx--;
        }
        size--;
        bulkOp.handler.onRemove(thisIdx, value);
    }

    private void onUpdate(int idx, V newValue, V oldValue) {
        int thisIdx = originIdxToThisIdx(idx);
        bulkOp.handler.onUpdate(thisIdx, newValue, oldValue);
    }

    public void shift(int idx) {
        // Returning here on an empty view also avoids the modulo by zero below.
        if (size == 0) return;

        // 'rotate'
        idx = idx % size;

        // shift(7) on size 5 from startIdx 0 gives idx 2 and diff 2, so two single-step rotations
        // follow.
        int diff = idx - startIdx;
        if (diff > 0) {
            bulkOp.bulk(() => {
                for (int i = 0; i < diff; i++) {
                    // The front value is read before startIdx moves, then reported added at the
                    // end and removed from the front, so listeners see it travel to the back.
                    var removedValue = this[0];
                    startIdx++;
                    bulkOp.handler.onAdd(size, removedValue);
                    bulkOp.handler.onRemove(0, removedValue);
                }
            });
        } else {
            bulkOp.bulk(() =>
            {
                for (int i = 0; i < -diff; i++) {
                    var removedValue = this[size - 1];
                    startIdx--;
                    bulkOp.handler.onRemove(size - 1, removedValue);
                    bulkOp.handler.onAdd(0, removedValue);
                }
            });
        }
    }

    public IEnumeratorCV<V> itor {
        // An out-of-range start is passed as 0, matching the unrotated order the index conversions
        // use.
        get { return new ShiftedIndexEnumeratorCV<V>(originCol.asEnumerable(), startIdx < size ? startIdx : 0); }
    }

    public V this[int idx] {
        get { return originCol[thisIdxToOriginIdx(idx)]; }
    }

    public int count {
        get { return size; }
    }

    // shifted index
    private int originIdxToThisIdx(int idx) {
        if (startIdx >= size) return idx;
        // Adding size keeps the left operand non-negative, because C# % keeps its sign; idx 0,
        // startIdx 2 and size 5 give 3 rather than -2.
        return (idx - startIdx + size) % size;
    }

    private int thisIdxToOriginIdx(int idx) {
        if (startIdx >= size) return idx;
        return (idx + startIdx + size) % size;
    }
}

/// <summary>
/// Yields a sequence starting from startIndex and wrapping around. For a, b, c, d, e with
/// startIndex 2, the constructor skips a and b, and moveNext then yields c, d, e, restarts and
/// yields a and b.
/// </summary>
public class ShiftedIndexEnumeratorCV<T> : IEnumeratorCV<T> {
    private IEnumerator<T> etor;
    private IEnumerable<T> e;
    private int startIndex;
    private bool shifted;

    public ShiftedIndexEnumeratorCV(IEnumerable<T> e, int startIndex) {
        this.e = e;
        etor = e.GetEnumerator();
        int count = e.Count();
        if (count != 0) {
            // Reducing by count keeps the skip within the sequence; an empty sequence leaves
            // startIndex at 0 and skips nothing.
            this.startIndex = startIndex % count;
            for (int i = 0; i < this.startIndex; i++) etor.MoveNext();
        }
    }

    public bool moveNext() {
        bool moved = etor.MoveNext();
        if (!moved && !shifted) {
            etor = e.GetEnumerator();
            shifted = true;
            // if no moved is happened at all.
            return startIndex > 0 && etor.MoveNext();
        } else if (shifted) {
            // After the restart, each step counts startIndex down, so the wrapped part ends once
            // the skipped elements have been yielded again.
            startIndex--;
            return startIndex > 0;
        }
        // continue moving
        return true;
    }

    public T current {
        get { return etor.Current; }
    }
}

}
