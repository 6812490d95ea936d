/*
 * Receives a right-click order together with its target position as a Vector3.
 */
using UnityEngine.EventSystems;
using UnityEngine;

public interface IControlable
{
    void OnRightClick(Vector3 orderPosition);
}
