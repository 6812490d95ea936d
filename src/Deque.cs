/*
 * A double-ended queue kept in one array used as a ring: `head` is the slot of the leftmost item
 * and logical index i lives at slot (head + i) modulo the array length. Pushes call Grow first, so
 * the array is never written past full, and Grow doubles it and lays the items out from slot 0.
 * Pops and Remove write default into freed slots, and Remove shifts later items left to close the
 * gap.
 */
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// <see cref="IDeque{T}"/> as a ring buffer: the left pile grows downwards from <c>head</c> and the
/// right pile upwards from it, so both ends push and pop in O(1). Index 0 is the leftmost item.
/// </summary>
public class Deque<T> : IDeque<T>
{
    /// <summary>
    /// Only the count slots starting at head, wrapping past the end, hold items; the rest hold
    /// default(T).
    /// </summary>
    private T[] items;
    private int head;
    private int count;

    public Deque() : this(8) { }

    public Deque(int capacity)
    {
        // A length of at least 1 keeps the modulo in Slot from dividing by zero and lets Grow's
        // doubling actually grow.
        items = new T[Math.Max(capacity, 1)];
    }

    public int Count => count;

    public bool IsEmpty => count == 0;

    public bool IsReadOnly => false;

    bool ICollection.IsSynchronized => false;

    object ICollection.SyncRoot => this;

    /// <summary>
    /// Wraps a logical index onto the array: with length 8 and head 6, index 3 maps to slot (6 + 3)
    /// % 8 = 1.
    /// </summary>
    private int Slot(int index) => (head + index) % items.Length;

    private void Grow()
    {
        // Grows only when full. The copy runs in logical order, so with length 4 and head 3 the
        // items land in slots 0..3 of a length-8 array and head becomes 0.
        if (count < items.Length) return;
        T[] bigger = new T[items.Length * 2];
        for (int i = 0; i < count; i++) bigger[i] = items[Slot(i)];
        items = bigger;
        head = 0;
    }

    public void PushRight(T item)
    {
        Grow();
        items[Slot(count)] = item;
        count++;
    }

    public void PushLeft(T item)
    {
        Grow();
        // Adding the length first keeps the result non-negative, since C#'s % keeps the dividend's
        // sign: head 0 wraps to length - 1.
        head = (head - 1 + items.Length) % items.Length;
        items[head] = item;
        count++;
    }

    public T PopRight()
    {
        if (count == 0) throw new InvalidOperationException("The deque is empty");
        int slot = Slot(count - 1);
        T item = items[slot];
        // Clearing the freed slot drops the array's reference to the popped item.
        items[slot] = default(T);
        count--;
        return item;
    }

    public T PopLeft()
    {
        if (count == 0) throw new InvalidOperationException("The deque is empty");
        T item = items[head];
        items[head] = default(T);
        head = (head + 1) % items.Length;
        count--;
        return item;
    }

    public T PeekRight()
    {
        if (count == 0) throw new InvalidOperationException("The deque is empty");
        return items[Slot(count - 1)];
    }

    public T PeekLeft()
    {
        if (count == 0) throw new InvalidOperationException("The deque is empty");
        return items[head];
    }

    public T this[int index]
    {
        get
        {
            if (index < 0 || index >= count) throw new ArgumentOutOfRangeException(nameof(index));
            return items[Slot(index)];
        }
        set
        {
            if (index < 0 || index >= count) throw new ArgumentOutOfRangeException(nameof(index));
            items[Slot(index)] = value;
        }
    }

    public void Add(T item) => PushRight(item);

    public void Clear()
    {
        // Clears every slot, not just the used ones; the capacity is kept.
        Array.Clear(items, 0, items.Length);
        head = 0;
        count = 0;
    }

    public bool Contains(T item) => IndexOf(item) >= 0;

    private int IndexOf(T item)
    {
        EqualityComparer<T> comparer = EqualityComparer<T>.Default;
        for (int i = 0; i < count; i++)
        {
            if (comparer.Equals(items[Slot(i)], item)) return i;
        }
        return -1;
    }

    /// <summary>Removes the leftmost item equal to <paramref name="item"/>, closing the gap.</summary>
    public bool Remove(T item)
    {
        int index = IndexOf(item);
        if (index < 0) return false;
        // Shifts each later item one place left in logical order, which costs O(count); head stays
        // where it is.
        for (int i = index; i < count - 1; i++) items[Slot(i)] = items[Slot(i + 1)];
        items[Slot(count - 1)] = default(T);
        count--;
        return true;
    }

    public void CopyTo(T[] array, int arrayIndex)
    {
        if (array == null) throw new ArgumentNullException(nameof(array));
        if (arrayIndex < 0 || array.Length - arrayIndex < count) throw new ArgumentException("The array is too small");
        for (int i = 0; i < count; i++) array[arrayIndex + i] = items[Slot(i)];
    }

    void ICollection.CopyTo(Array array, int index)
    {
        if (array == null) throw new ArgumentNullException(nameof(array));
        if (index < 0 || array.Length - index < count) throw new ArgumentException("The array is too small");
        for (int i = 0; i < count; i++) array.SetValue(items[Slot(i)], index + i);
    }

    public IEnumerator<T> GetEnumerator()
    {
        for (int i = 0; i < count; i++) yield return items[Slot(i)];
    }

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}
