using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A double ended queue that can push and pop from either end in O(1) time
/// </summary>
public interface IDeque<T> : ICollection<T>, ICollection
{
    /// <summary>
    /// Number of items in piles
    /// </summary>
    int Count { get; }

    /// <summary>
    /// Whether both piles are empty
    /// </summary>
    bool IsEmpty { get; }

    /// <summary>
    /// Add item to the end of the right pile
    /// </summary>
    void PushRight(T item);

    /// <summary>
    /// Add item to the end of the left pile
    /// </summary>
    void PushLeft(T item);

    /// <summary>
    /// Remove item from the end of the Right pile
    /// </summary>
    T PopRight();

    /// <summary>
    /// RemoveItems from the end of the left pile
    /// </summary>
    T PopLeft();

    /// <summary>
    /// Observe item at end of right pile
    /// </summary>
    T PeekRight();

    /// <summary>
    /// Observe item at end of left pile
    /// </summary>
    T PeekLeft();

    /// <summary>
    /// Provides access to both piles as one list
    /// </summary>
    T this[int index] { get; set; }

}
