/*
 * Min-priority queues stored as binary heaps in a List, where the children of slot p are 2p+1 and
 * 2p+2 and its parent is (p-1)/2. Push appends an item and sifts it up. Pop moves the last item to
 * the root and sifts it down, and on an empty queue it returns default(T). The indexed variant
 * also writes each item's slot into its Index on every move. That lets Update re-sift an item
 * whose priority changed without searching the list.
 */
using System.Collections.Generic;

public interface IPriorityQueue<T> where T : System.IComparable<T>
{
    void Push(T item);
    T Pop();
    T Peek();
    int Count { get; }
    void Clear();
}

public interface IIndexedPriorityQueue<T> : IPriorityQueue<T> where T : System.IComparable<T>, IIndexedObject
{
    void Update(T item);
}

public interface IIndexedObject
{
    int Index { get; set; }
}

public class PriorityQueueBinaryHeap<T> : IPriorityQueue<T> where T : System.IComparable<T>
{
    protected List<T> _innerList = new List<T>();

    public PriorityQueueBinaryHeap()
    {
    }

    public PriorityQueueBinaryHeap(int capacity)
    {
        _innerList.Capacity = capacity;
    }

    protected void SwitchElements(int i, int j)
    {
        T h = _innerList[i];
        _innerList[i] = _innerList[j];
        _innerList[j] = h;
    }

    protected virtual int OnCompare(int i, int j)
    {
        return _innerList[i].CompareTo(_innerList[j]);
    }

    /// <summary>
    /// Push an object onto the PQ
    /// </summary>
    /// <param name="item">The new object</param>
    public void Push(T item)
    {
        // For example, pushing 0 onto [1,3,2] appends it at p=3. Its parent slot 1 holds 3, so
        // they swap; slot 0 holds 1, so they swap again, giving [0,1,2,3].
        int p = _innerList.Count, p2;

        _innerList.Add(item); // E[p] = O  

        do
        {
            if (p == 0)
                break;

            p2 = (p - 1) / 2;

            // Only a strictly smaller item moves up, so an equal item stays below the ones already
            // there.
            if (OnCompare(p, p2) < 0)
            {
                SwitchElements(p, p2);
                p = p2;
            }
            else
                break;
        } while (true);
    }

    /// <summary>
    /// Get the smallest object and remove it.
    /// </summary>
    /// <returns>The smallest object</returns>
    public T Pop()
    {
        // An empty queue gives default(T) instead of throwing, which is null for reference types.
        if (_innerList.Count == 0)
            return default(T);

        T result = _innerList[0];

        int p = 0, p1, p2;

        // With a single item, it is copied onto itself and then removed, leaving an empty list,
        // and the loop below exits at once.
        _innerList[0] = _innerList[_innerList.Count - 1];
        _innerList.RemoveAt(_innerList.Count - 1);

        while (true)
        {
            p1 = 2 * p + 1;
            p2 = 2 * p + 2;

            var prev = p;

            // The right child is compared against p, which may already be the left child, so p
            // ends on the smallest of the three.
            if ((_innerList.Count > p1) && (OnCompare(p, p1) > 0)) // links kleiner
                p = p1;

            if ((_innerList.Count > p2) && (OnCompare(p, p2) > 0)) // rechts kleiner
                p = p2;

            if (p == prev)
                break;
            else
            {
                // Smallest is not the parent. switch them
                SwitchElements(p, prev);
            }
        }

        return result;
    }

    public T Peek()
    {
        if (_innerList.Count > 0)
            return _innerList[0];
        return default(T);
    }

    public void Clear()
    {
        _innerList.Clear();
    }

    public int Count
    {
        get { return _innerList.Count; }
    }
}

public class IndexedPriorityQueueBinaryHeap<T> : IIndexedPriorityQueue<T> where T : System.IComparable<T>, IIndexedObject
{
    protected List<T> _innerList = new List<T>();

    public IndexedPriorityQueueBinaryHeap()
    {
    }

    public IndexedPriorityQueueBinaryHeap(int capacity)
    {
        _innerList.Capacity = capacity;
    }

    /// <summary>
    /// After every swap, each item's Index equals its slot in _innerList, and Update relies on
    /// this.
    /// </summary>
    protected void SwitchElements(int i, int j)
    {
        T h = _innerList[i];
        _innerList[i] = _innerList[j];
        _innerList[j] = h;

        _innerList[i].Index = i;
        _innerList[j].Index = j;
    }

    protected virtual int OnCompare(int i, int j)
    {
        return _innerList[i].CompareTo(_innerList[j]);
    }

    /// <summary>
    /// Push an object onto the PQ
    /// </summary>
    /// <param name="item">The new object</param>
    public void Push(T item)
    {
        int p = _innerList.Count, p2;
        // Index is set before the sift because an item that never swaps would otherwise keep a
        // stale slot.
        item.Index = _innerList.Count;

        _innerList.Add(item); // E[p] = O  

        do
        {
            if (p == 0)
                break;

            p2 = (p - 1) / 2;

            if (OnCompare(p, p2) < 0)
            {
                SwitchElements(p, p2);
                p = p2;
            }
            else
                break;
        } while (true);
    }

    /// <summary>
    /// Get the smallest object and remove it.
    /// </summary>
    /// <returns>The smallest object</returns>
    public T Pop()
    {
        if (_innerList.Count == 0)
            return default(T);

        T result = _innerList[0];

        int p = 0, p1, p2, pn;
        
        _innerList[0] = _innerList[_innerList.Count - 1];
        _innerList[0].Index = 0;

        _innerList.RemoveAt(_innerList.Count - 1);

        // This runs after the root's Index is set, so when the heap held one item, the popped item
        // still ends at -1.
        result.Index = -1;

        while (true)
        {
            pn = p;
            p1 = 2 * p + 1;
            p2 = 2 * p + 2;

            if ((_innerList.Count > p1) && (OnCompare(p, p1) > 0)) // links kleiner
                p = p1;

            if ((_innerList.Count > p2) && (OnCompare(p, p2) > 0)) // rechts kleiner
                p = p2;

            if (p == pn)
                break;
            else
            {
                SwitchElements(p, pn);
            }
        }

        return result;
    }

    /// <summary>
    /// Notify the PQ that the given object has changed
    /// and the PQ needs to restore order.
    /// </summary>
    /// <param name="item">The object which has changed.</param>
    public void Update(T item)
    {
        int j = _innerList.Count;

        while (item.Index > 0 && OnCompare((item.Index - 1) / 2, item.Index) > 0)
        {
            SwitchElements((item.Index - 1) / 2, item.Index);
        }

        while (true)
        {
            int pn = item.Index, p = pn, p1 = 2 * pn + 1, p2 = 2 * pn + 2;

            if (p1 < j && OnCompare(p, p1) > 0)
                p = p1;

            if (p2 < j && OnCompare(p, p2) > 0)
                p = p2;

            if (p == pn)
                break;

            SwitchElements(p, pn);
        }
    }

    public T Peek()
    {
        if (_innerList.Count > 0)
            return _innerList[0];
        return default(T);
    }

    public void Clear()
    {
        _innerList.Clear();
    }

    public int Count
    {
        get { return _innerList.Count; }
    }
}
