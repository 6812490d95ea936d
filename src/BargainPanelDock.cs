/*
 * Each frame, moves this object to sit directly before the tablet among their shared siblings, so
 * it renders just beneath it.
 */
using UnityEngine;

public class BargainPanelDock : MonoBehaviour {
    public Transform tablet;
    void LateUpdate() {
        if (tablet == null || tablet.parent != transform.parent) return;
        int t = tablet.GetSiblingIndex(), b = transform.GetSiblingIndex();
        if (b > t) transform.SetSiblingIndex(t);
        else if (b < t - 1) transform.SetSiblingIndex(t - 1);
    }
}
