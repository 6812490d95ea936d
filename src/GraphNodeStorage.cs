/*
 * Storage node in a graph with parent and child lists, parent linking and unlinking, validation,
 * and checks for whether an item may fit an inventory slot.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public interface GraphNodeStorage
{
    List<GraphNodeStorage> parents { get; }

    List<GraphNodeStorage> children { get; }

    void Validate();

    bool MayHaveValidInventorySlot(GameItem item);

    SlotMarker TryFindOneValidInventorySlot(GameItem item);

    bool AddParent(GraphNodeStorage node);

    bool RemoveParent(GraphNodeStorage node);
}
