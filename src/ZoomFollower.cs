using UnityEngine;

/// <summary>
/// Keeps an overlay (e.g. a tutorial arrow) stuck to a specific control on a
/// panel whose scale is zoomed, such as a <see cref="StoreUI"/> window.
///
/// The follower moves under the target's parent and, every frame, places itself
/// at the baseline offset transformed through the target's current frame and
/// scales itself by the target's current scale relative to its normal scale.
///
/// The baseline is captured either with the "Capture Baseline" context menu
/// (at normal zoom) or through <see cref="SetTarget"/>.
/// </summary>
public class ZoomFollower : MonoBehaviour
{
    public Transform target;      // the control this overlay follows
    public float targetNormalScale = 1f;  // the target's localScale at normal zoom

    // Offset in target-local coordinates and the overlay's scale at normal zoom.
    [SerializeField] Vector3 baseLocalOffset;
    [SerializeField] Vector3 baseSelfScale = Vector3.one;
    [SerializeField] bool hasBaseline;

    /// <summary>
    /// Context menu: Capture Baseline (do this at normal zoom).
    /// </summary>
    [ContextMenu("Capture Baseline (do this at normal zoom)")]
    void CaptureBaseline()
    {
        if (target == null) return;
        // The offset is stored in target-local space, so later target moves and scaling carry the
        // overlay along.
        baseLocalOffset = target.InverseTransformPoint(transform.position);
        baseSelfScale = transform.localScale;
        hasBaseline = true;
    }

    /// <summary>
    /// Point this follower at a control and capture its baseline. The current
    /// scale of this overlay is divided by masterCurrentScale / masterNormalScale
    /// so the stored scale is the one at normal zoom.
    /// </summary>
    public void SetTarget(Transform master, float masterNormalScale, float masterCurrentScale)
    {
        target = master;
        targetNormalScale = masterNormalScale;
        if (master == null) return;
        // Example: normal 1 and current 0.5 give r 0.5, so an overlay now at 0.4 stores 0.8 as its
        // normal-zoom scale.
        float r = masterCurrentScale / masterNormalScale;
        baseLocalOffset = target.InverseTransformPoint(transform.position);
        // Express the overlay's scale relative to the target's parent, which it will live under.
        Vector3 ls = transform.lossyScale;
        Vector3 ps = target.parent != null ? target.parent.lossyScale : Vector3.one;
        baseSelfScale = new Vector3(ls.x / ps.x / r, ls.y / ps.y / r, ls.z / ps.z);
        hasBaseline = true;
    }

    void LateUpdate()
    {
        if (target == null || !hasBaseline) return;

        // Live beside the target, under its parent.
        if (transform.parent != target.parent)
        {
            // Living under the same parent lets TransformPoint below place it in the same frame as
            // the target.
            transform.SetParent(target.parent, worldPositionStays: true);
            // Re-flatten depth after reparent (SetParent scales localPosition!).
            Vector3 lp = transform.localPosition; lp.z = 0f; transform.localPosition = lp;
        }
        // Reads only x, so the target's zoom is taken as uniform; example: 0.75 with normal 1
        // draws the overlay at 0.75 of its baseline.
        float r = target.localScale.x / targetNormalScale;  // 1 at normal zoom

        // Reposition through the target's current frame and rescale by the
        // target's zoom ratio, so the overlay co-moves with the control.
        transform.position = target.TransformPoint(baseLocalOffset);
        // Z scale is kept from the baseline so depth is not zoomed.
        transform.localScale = new Vector3(baseSelfScale.x * r, baseSelfScale.y * r, baseSelfScale.z);
    }
}
