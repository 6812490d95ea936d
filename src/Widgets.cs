/*
 * Pixel-sized UI widgets: a single-value slider, a two-thumb range slider, radio buttons, a group
 * that keeps radio buttons exclusive, and a vertical list that builds a grouped set of them. Both
 * sliders work the same way: pointer events on the track or a thumb set the dragging state, and
 * the pointer's local x is mapped to a value. Snap then clamps and quantizes that value, and
 * Validate recomputes the width, re-places every child node and refreshes sprites and tints.
 * onChanged fires for each changed value during a drag, and onReleased fires once when the drag or
 * press ends. Radio buttons turn on through SetOn, which asks their group to switch the other
 * members off and report the new index. SetRange re-snaps the current values, so calling it after
 * a value setter can move them.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using Febucci.UI;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Random = UnityEngine.Random;

/// <summary>
/// Single-value horizontal slider built from a track, two inner strips for the filled and empty
/// parts, and a 16 by 8 thumb; all layout happens in Validate, which every setter that changes
/// value or width calls.
/// </summary>
public class MachinerySlider : PixelElement, MachineryWidget
{
    public TreeNodeRender handler { get; private set; }
    public RectTransform rectTransform => handler.rectTransform;
    public TreeNodeRender inner => handler;
    public bool canResize => false;
    public int widthPixels { get; private set; }
    public int heightPixels { get; private set; }

    public float min { get; private set; }
    public float max { get; private set; } = 1f;
    public float step { get; private set; }
    public float value { get; private set; }
    public bool isDisabled { get; private set; }
    public System.Action<float> onChanged;   ///< Value changed while dragging.
    public System.Action<float> onReleased;  ///< Value committed when released.

    public string description { get; set; }

    public bool fillWidth { get; set; } = true;

    private readonly TreeNodeRender track;
    private readonly TreeNodeRender filled;
    private readonly TreeNodeRender empty;
    private readonly TreeNodeRender thumb;
    /// <summary>
    /// A value of -1 or 0 means no fixed width; Validate then uses requestedWidth from
    /// ResizePixels, never going below 96 pixels.
    /// </summary>
    private int forceWidth = -1;
    private int requestedWidth;
    /// <summary>
    /// Set by a track press or a drag start and cleared by EndDrag or SetDisabled; the drag
    /// handlers only move the value while it is set.
    /// </summary>
    private bool dragging;
    private bool hovering;

    /** width: fixed pixel width; -1 to follow widget. */
    public MachinerySlider(float value = 0, int width = -1)
    {
        forceWidth = width;
        // The initial value is stored as given, without snapping; it is clamped only by a later
        // SetValue or SetRange.
        this.value = value;

        // The children are created in this order, so the thumb is the last child of handler and
        // draws above the strips.
        handler = TreeNodeRender.Instantiate(this, "MachinerySlider");
        track = TreeNodeRender.Instantiate().SetParent(handler);
        filled = TreeNodeRender.Instantiate().SetParent(handler);
        empty = TreeNodeRender.Instantiate().SetParent(handler);
        thumb = TreeNodeRender.Instantiate().SetParent(handler);

        MachineryStyle.SetSliced(track, MachineryStyle.PlateNotched, MachineryStyle.SLIDER_TRACK);
        MachineryStyle.SetFlat(filled, MachineryStyle.SLIDER_FILL);
        MachineryStyle.SetFlat(empty, MachineryStyle.SLIDER_EMPTY);
        MachineryStyle.SetSimple(thumb, MachineryStyle.SliderThumbNormal, Color.white);
        // The strips ignore raycasts, so presses over them land on the track underneath instead.
        filled.image.raycastTarget = false;
        empty.image.raycastTarget = false;

        track.InitEventHandler();
        // A press on the track jumps the value to the pointer at once with notify, and it starts a
        // drag so that the matching mouseUp reaches EndDrag and fires onReleased.
        track.eventHandler.mouseDownFunc.Add(r => {
            if (isDisabled) return true;
            dragging = true;
            SetFromPointer(r.position, true);
            return true;
        });
        // This is also set here so that a drag that begins without a mouse down on this node still
        // moves the value; a disabled slider never starts dragging.
        track.eventHandler.mouseBeginDragFunc.Add(r => {
            if (!isDisabled) dragging = true;
            return true;
        });
        track.eventHandler.mouseDragFunc.Add(r => {
            if (dragging) SetFromPointer(r.position, true);
            return true;
        });
        track.eventHandler.mouseEndDragFunc.Add(r => { EndDrag(); return true; });
        track.eventHandler.mouseUpFunc.Add(r => { EndDrag(); return true; });

        thumb.InitEventHandler();
        // The thumb handlers mirror the track's, except that a plain press on the thumb neither
        // sets dragging nor moves the value.
        thumb.eventHandler.mouseBeginDragFunc.Add(r => {
            if (!isDisabled) dragging = true;
            return true;
        });
        thumb.eventHandler.mouseDragFunc.Add(r => {
            if (dragging) SetFromPointer(r.position, true);
            return true;
        });
        thumb.eventHandler.mouseEndDragFunc.Add(r => { EndDrag(); return true; });
        thumb.eventHandler.mouseUpFunc.Add(r => { EndDrag(); return true; });
        thumb.eventHandler.mouseEnterFunc.Add(r => { hovering = true; RefreshThumb(); return true; });
        thumb.eventHandler.mouseExitFunc.Add(r => { hovering = false; RefreshThumb(); return true; });
        thumb.eventHandler.mouseDownFunc.Add(r => {
            handler.FindParentWindow()?.ToFront();
            return true;
        });

        // Runs once so that widthPixels, heightPixels and the child placement are valid before any
        // ResizePixels call.
        Validate();
    }

    /** Set the value range; step > 0 quantizes to steps above min. */
    public MachinerySlider SetRange(float min, float max, float step = 0)
    {
        // max is raised to min when given lower, so the range is never inverted; a negative step
        // becomes 0, which turns quantizing off.
        this.min = min;
        this.max = Mathf.Max(min, max);
        this.step = Mathf.Max(0, step);
        // Re-snaps the current value into the new bounds without notify, so a range change does
        // not fire onChanged.
        SetValue(value);
        return this;
    }

    /** Integer steps 0..count-1. */
    public MachinerySlider SetSteps(int count)
    {
        // Counts below 2 are raised to 2; count 5 gives range 0..4 with step 1, and count 1 gives
        // 0..1.
        count = Mathf.Max(2, count);
        return SetRange(0, count - 1, 1);
    }

    public MachinerySlider SetValue(float newValue, bool notify = false)
    {
        // The value is always stored snapped and Validate always runs, even when nothing changed;
        // onChanged fires only when notify is set and the snapped value differs from the old one
        // beyond float tolerance.
        float snapped = Snap(newValue);
        bool changed = !Mathf.Approximately(snapped, value);
        value = snapped;
        Validate();
        if (changed && notify) onChanged?.Invoke(value);
        return this;
    }

    public MachinerySlider SetInt(int newValue, bool notify = false)
    {
        return SetValue(newValue, notify);
    }

    public int GetInt()
    {
        return Mathf.RoundToInt(value);
    }

    /// <summary>
    /// The fraction of the range covered, from 0 to 1; for min 2, max 12 and value 7 it is 0.5, and
    /// a collapsed range with max equal to min always yields 0.
    /// </summary>
    public float normalized => max > min ? (value - min) / (max - min) : 0;

    private float Snap(float raw)
    {
        // Clamping first keeps the step count in range. The second clamp catches rounding past
        // max: with min 0, max 10, step 6 and raw 10, 10/6 rounds to 2, which gives 12, clamped
        // back to 10.
        raw = Mathf.Clamp(raw, min, max);
        if (step > 0) raw = min + Mathf.Round((raw - min) / step) * step;
        return Mathf.Clamp(raw, min, max);
    }

    public MachinerySlider SetDisabled(bool disabled)
    {
        isDisabled = disabled;
        // Clearing dragging stops any drag in progress, and since EndDrag then returns early,
        // onReleased does not fire for that drag.
        dragging = false;
        RefreshThumb();
        return this;
    }

    public MachinerySlider SetWidth(int width)
    {
        forceWidth = width;
        Validate();
        return this;
    }

    public MachinerySlider SetFillWidth(bool fill)
    {
        // The flag is only stored; the new width rule takes effect at the next Validate or
        // ResizePixels.
        fillWidth = fill;
        return this;
    }

    /** Convert a screen point into a value and apply it. */
    private void SetFromPointer(Vector2 screenPosition, bool notify)
    {
        Vector2 local = rectTransform.InverseTransformPoint(screenPosition);
        // The 8-pixel offset and 16-pixel reduction are half and all of the thumb width used in
        // Validate, so the thumb center follows the pointer. Width 96 gives a span of 80, a local
        // x of 48 gives t 0.5, and range 0..10 then yields 5 before snapping. Max(1, …) keeps the
        // division valid at widths of 16 or less.
        int span = Mathf.Max(1, widthPixels - 16);
        float t = Mathf.Clamp01((local.x - 8f) / span);
        SetValue(min + t * (max - min), notify);
    }

    private void EndDrag()
    {
        // mouseUp and mouseEndDrag both end here. The dragging check makes onReleased fire once
        // per drag or track press, and not at all for a thumb press that never began dragging.
        if (!dragging) return;
        dragging = false;
        onReleased?.Invoke(value);
        RefreshThumb();
    }

    private void RefreshThumb()
    {
        // The hover sprite shows while the pointer is over the thumb or a drag is active, so it
        // stays lit when the pointer leaves the thumb mid-drag.
        thumb.image.sprite = hovering || dragging ? MachineryStyle.SliderThumbHover : MachineryStyle.SliderThumbNormal;
        thumb.image.color = isDisabled ? MachineryStyle.BUTTON_DISABLED_TINT : Color.white;
        // When disabled, the fill color is multiplied by the disabled tint, while the thumb takes
        // the tint directly.
        filled.image.color = isDisabled ? MachineryStyle.BUTTON_DISABLED_TINT * MachineryStyle.SLIDER_FILL
                                        : MachineryStyle.SLIDER_FILL;
    }

    public void Validate()
    {
        // A positive forceWidth wins. Otherwise the width is requestedWidth when fillWidth is set,
        // floored at 96, and exactly 96 when it is not.
        widthPixels = forceWidth > 0 ? forceWidth : Mathf.Max(96, fillWidth ? requestedWidth : 0);
        heightPixels = 8;

        // The 4-pixel track sits 2 pixels down in the 8-pixel height; the strips are inset one
        // pixel inside it and are 2 pixels high.
        int trackY = 2;
        int trackHeight = 4;
        MachineryStyle.Place(track, 0, trackY, widthPixels, trackHeight);

        int travel = widthPixels - 16; // thumb range across the track width
        // With width 96 and normalized 0.5, travel is 80, thumbX is 40 and leftEdge is 48. Filled
        // spans x 1 to 47, empty starts at 48 with width 46, and the thumb covers x 40 to 55.
        int thumbX = Mathf.RoundToInt(travel * normalized);
        int leftEdge = thumbX + 8;     // filled region ends where thumb starts (+half)

        MachineryStyle.Place(filled, 1, trackY + 1, Mathf.Max(0, leftEdge - 1), trackHeight - 2);
        int emptyRightX = leftEdge;
        int emptyRightWidth = Mathf.Max(0, widthPixels - 2 - leftEdge);
        MachineryStyle.Place(empty, emptyRightX, trackY + 1, emptyRightWidth, trackHeight - 2);

        MachineryStyle.Place(thumb, thumbX, 0, 16, 8);
        RefreshThumb();
    }

    /// <summary>
    /// Only the width is used; the height stays fixed at 8.
    /// </summary>
    public void ResizePixels(int width, int height)
    {
        requestedWidth = width;
        Validate();
    }

    /// <summary>
    /// Sliders hold no child elements and size themselves in Validate, so these hooks refuse
    /// attachments and report the current size and a zero position whatever is passed in.
    /// </summary>
    public bool Attach(PixelElement element) { return false; }
    public bool Detach(PixelElement element) { return false; }
    public int WidthPixelsClamp(int width) { return widthPixels; }
    public int HeightPixelsClamp(int height) { return heightPixels; }
    public int XClamp(int x) { return 0; }
    public int YClamp(int y) { return 0; }
}

/** A two-ended range slider.
 *  Dragging selects whichever thumb is nearest the pointer; the range keeps
 *  low <= high. */
public class MachineryRangeSlider : PixelElement, MachineryWidget
{
    /// <summary>
    /// Names the thumb a drag or hover refers to; None means no drag is active or no thumb is
    /// hovered.
    /// </summary>
    private enum Thumb { None, Low, High }

    public TreeNodeRender handler { get; private set; }
    public RectTransform rectTransform => handler.rectTransform;
    public TreeNodeRender inner => handler;
    public bool canResize => false;
    public int widthPixels { get; private set; }
    public int heightPixels { get; private set; }

    public float min { get; private set; }
    public float max { get; private set; } = 1f;
    public float step { get; private set; }
    public float low { get; private set; }
    public float high { get; private set; }
    public bool isDisabled { get; private set; }
    public System.Action<float, float> onChanged;  ///< Range changed while dragging.
    public System.Action<float, float> onReleased; ///< Range committed when released.

    public string description { get; set; }

    public bool fillWidth { get; set; } = true;

    private readonly TreeNodeRender track;
    private readonly TreeNodeRender filled;
    private readonly TreeNodeRender emptyLeft;
    private readonly TreeNodeRender emptyRight;
    private readonly TreeNodeRender lowThumb;
    private readonly TreeNodeRender highThumb;
    /// <summary>
    /// Same width rule as the single slider: a positive value fixes the width, and otherwise
    /// Validate follows requestedWidth with a floor of 96.
    /// </summary>
    private int forceWidth = -1;
    private int requestedWidth;
    /// <summary>
    /// The thumb chosen when the drag began; it stays the same for the whole drag, even if the
    /// pointer crosses the other thumb.
    /// </summary>
    private Thumb dragging;
    private Thumb hovering;

    /** width: fixed pixel width; -1 to follow widget. */
    public MachineryRangeSlider(float low = 0, float high = 1, int width = -1)
    {
        forceWidth = width;
        // Stored as given, without snapping or ordering; the next SetValues or SetRange snaps them
        // and caps low at high.
        this.low = low;
        this.high = high;

        handler = TreeNodeRender.Instantiate(this, "MachineryRangeSlider");
        // The strips are created before the thumbs, so both thumbs draw above them; RefreshThumbs
        // later moves only a thumb to last place.
        track = TreeNodeRender.Instantiate().SetParent(handler);
        emptyLeft = TreeNodeRender.Instantiate().SetParent(handler);
        filled = TreeNodeRender.Instantiate().SetParent(handler);
        emptyRight = TreeNodeRender.Instantiate().SetParent(handler);
        lowThumb = TreeNodeRender.Instantiate().SetParent(handler);
        highThumb = TreeNodeRender.Instantiate().SetParent(handler);

        MachineryStyle.SetSliced(track, MachineryStyle.PlateNotched, MachineryStyle.SLIDER_TRACK);
        MachineryStyle.SetFlat(filled, MachineryStyle.SLIDER_FILL);
        MachineryStyle.SetFlat(emptyLeft, MachineryStyle.SLIDER_EMPTY);
        MachineryStyle.SetFlat(emptyRight, MachineryStyle.SLIDER_EMPTY);
        MachineryStyle.SetSimple(lowThumb, MachineryStyle.SliderThumbNormal, Color.white);
        MachineryStyle.SetSimple(highThumb, MachineryStyle.SliderThumbNormal, Color.white);
        filled.image.raycastTarget = false;
        emptyLeft.image.raycastTarget = false;
        emptyRight.image.raycastTarget = false;

        track.InitEventHandler();
        // Picks the nearest thumb and moves it to the pointer at once with notify, so a click on
        // the track jumps whichever end is closer.
        track.eventHandler.mouseDownFunc.Add(r => {
            if (isDisabled) return true;
            dragging = NearestThumb(r.position);
            SetFromPointer(r.position, true);
            return true;
        });
        track.eventHandler.mouseBeginDragFunc.Add(r => {
            // A thumb is chosen here only when the mouse down chose none, so the drag continues
            // with the thumb picked at the press.
            if (!isDisabled && dragging == Thumb.None) dragging = NearestThumb(r.position);
            return true;
        });
        track.eventHandler.mouseDragFunc.Add(r => {
            if (dragging != Thumb.None) SetFromPointer(r.position, true);
            return true;
        });
        track.eventHandler.mouseEndDragFunc.Add(r => { EndDrag(); return true; });
        track.eventHandler.mouseUpFunc.Add(r => { EndDrag(); return true; });

        InitThumb(lowThumb, Thumb.Low);
        InitThumb(highThumb, Thumb.High);

        Validate();
    }

    /// <summary>
    /// Wires one thumb's handlers; which is captured, so each thumb sets dragging and hovering to
    /// itself.
    /// </summary>
    private void InitThumb(TreeNodeRender thumb, Thumb which)
    {
        thumb.InitEventHandler();
        thumb.eventHandler.mouseBeginDragFunc.Add(r => {
            // Grabbing a thumb directly overrides nearest-thumb selection, which matters when both
            // thumbs sit on the same value.
            if (!isDisabled) dragging = which;
            return true;
        });
        thumb.eventHandler.mouseDragFunc.Add(r => {
            if (dragging != Thumb.None) SetFromPointer(r.position, true);
            return true;
        });
        thumb.eventHandler.mouseEndDragFunc.Add(r => { EndDrag(); return true; });
        thumb.eventHandler.mouseUpFunc.Add(r => { EndDrag(); return true; });
        thumb.eventHandler.mouseEnterFunc.Add(r => { hovering = which; RefreshThumbs(); return true; });
        // Exit clears hovering only while it still names this thumb, so leaving one thumb does not
        // wipe a hover just set by entering the other.
        thumb.eventHandler.mouseExitFunc.Add(r => { if (hovering == which) hovering = Thumb.None; RefreshThumbs(); return true; });
        thumb.eventHandler.mouseDownFunc.Add(r => {
            handler.FindParentWindow()?.ToFront();
            return true;
        });
    }

    /** Set the value range; step > 0 quantizes to steps above min. */
    public MachineryRangeSlider SetRange(float min, float max, float step = 0)
    {
        this.min = min;
        this.max = Mathf.Max(min, max);
        this.step = Mathf.Max(0, step);
        // Re-snaps both ends into the new bounds without notify.
        SetValues(low, high);
        return this;
    }

    public MachineryRangeSlider SetValues(float newLow, float newHigh, bool notify = false)
    {
        // Snap, clamp, and keep low <= high
        float snappedHigh = Snap(newHigh);
        // High is snapped first and low is capped at it, so inverted input collapses to one point:
        // with range 0..10 and step 1, SetValues(7, 3) gives low 3 and high 3.
        float snappedLow = Mathf.Min(Snap(newLow), snappedHigh);
        bool changed = !Mathf.Approximately(snappedLow, low) || !Mathf.Approximately(snappedHigh, high);
        low = snappedLow;
        high = snappedHigh;
        Validate();
        if (changed && notify) onChanged?.Invoke(low, high);
        return this;
    }

    public MachineryRangeSlider SetInts(int newLow, int newHigh, bool notify = false)
    {
        return SetValues(newLow, newHigh, notify);
    }

    public int GetLowInt()
    {
        return Mathf.RoundToInt(low);
    }

    public int GetHighInt()
    {
        return Mathf.RoundToInt(high);
    }

    /// <summary>
    /// The same mapping as the single slider's normalized, applied to either end; a collapsed range
    /// yields 0.
    /// </summary>
    private float Normalized(float value) => max > min ? (value - min) / (max - min) : 0;

    /// <summary>
    /// Quantizes exactly as the single slider does: clamp, round to the nearest step above min,
    /// then clamp again.
    /// </summary>
    private float Snap(float raw)
    {
        raw = Mathf.Clamp(raw, min, max);
        if (step > 0) raw = min + Mathf.Round((raw - min) / step) * step;
        return Mathf.Clamp(raw, min, max);
    }

    public MachineryRangeSlider SetDisabled(bool disabled)
    {
        isDisabled = disabled;
        dragging = Thumb.None;
        RefreshThumbs();
        return this;
    }

    public MachineryRangeSlider SetWidth(int width)
    {
        forceWidth = width;
        Validate();
        return this;
    }

    public MachineryRangeSlider SetFillWidth(bool fill)
    {
        fillWidth = fill;
        return this;
    }

    /** Convert a screen point into a value. */
    private float PointerValue(Vector2 screenPosition)
    {
        Vector2 local = rectTransform.InverseTransformPoint(screenPosition);
        int span = Mathf.Max(1, widthPixels - 16);
        float t = Mathf.Clamp01((local.x - 8f) / span);
        return min + t * (max - min);
    }

    /** Whichever thumb lies nearest the pointer's value. */
    private Thumb NearestThumb(Vector2 screenPosition)
    {
        // Distances are compared in value space, not pixels; for low 2, high 8 and a pointer value
        // of 6, dLow 4 exceeds dHigh 2, so the high thumb is chosen.
        float v = PointerValue(screenPosition);
        float dLow = Mathf.Abs(v - low);
        // With both ends at 5, a pointer value of 3 picks Low and a value of 7 picks High, so the
        // drag pulls the pair apart in the pointer's direction.
        float dHigh = Mathf.Abs(v - high);
        // Tie (e.g., a degenerate low == high range): below the range the lower
        // thumb responds, otherwise the upper one.
        if (Mathf.Approximately(dLow, dHigh)) return v < low ? Thumb.Low : Thumb.High;
        return dLow < dHigh ? Thumb.Low : Thumb.High;
    }

    private void SetFromPointer(Vector2 screenPosition, bool notify)
    {
        // Returns when no thumb is active, which covers a disabled slider, because its mouse-down
        // handler returns before choosing a thumb.
        if (dragging == Thumb.None) return;
        float value = Snap(PointerValue(screenPosition));
        float newLow = low;
        float newHigh = high;
        // With low 2 and high 5, dragging Low to a pointer value of 8 gives low 8 and high 8;
        // dragging back to 3 then moves only low, and high stays at 8.
        if (dragging == Thumb.Low)
        {
            newLow = value;
            if (newHigh < newLow) newHigh = newLow; // pull the far thumb along
        }
        else
        {
            // The high thumb pushes low down the same way when dragged below it, so low <= high
            // holds after every pointer move.
            newHigh = value;
            if (newLow > newHigh) newLow = newHigh;
        }
        bool changed = !Mathf.Approximately(newLow, low) || !Mathf.Approximately(newHigh, high);
        low = newLow;
        high = newHigh;
        Validate();
        if (changed && notify) onChanged?.Invoke(low, high);
    }

    private void EndDrag()
    {
        // Same guard as the single slider: mouseUp and mouseEndDrag both land here, and only the
        // first call while a thumb is active fires onReleased.
        if (dragging == Thumb.None) return;
        dragging = Thumb.None;
        onReleased?.Invoke(low, high);
        RefreshThumbs();
    }

    private void RefreshThumbs()
    {
        lowThumb.image.sprite = hovering == Thumb.Low || dragging == Thumb.Low ? MachineryStyle.SliderThumbHover : MachineryStyle.SliderThumbNormal;
        highThumb.image.sprite = hovering == Thumb.High || dragging == Thumb.High ? MachineryStyle.SliderThumbHover : MachineryStyle.SliderThumbNormal;
        Color tint = isDisabled ? MachineryStyle.BUTTON_DISABLED_TINT : Color.white;
        lowThumb.image.color = tint;
        highThumb.image.color = tint;
        filled.image.color = isDisabled ? MachineryStyle.BUTTON_DISABLED_TINT * MachineryStyle.SLIDER_FILL
                                        : MachineryStyle.SLIDER_FILL;
        // The thumb under interaction is drawn last so it stays on top where they meet
        if (dragging == Thumb.Low || (dragging == Thumb.None && hovering == Thumb.Low))
            lowThumb.rectTransform.SetAsLastSibling();
        else
            highThumb.rectTransform.SetAsLastSibling();
    }

    public void Validate()
    {
        // Same width rule as the single slider.
        widthPixels = forceWidth > 0 ? forceWidth : Mathf.Max(96, fillWidth ? requestedWidth : 0);
        heightPixels = 8;

        int trackY = 2;
        int trackHeight = 4;
        MachineryStyle.Place(track, 0, trackY, widthPixels, trackHeight);

        int travel = widthPixels - 16; // thumb range across the track width
        // With width 96, range 0..10, low 2 and high 8, lowX is 16 and highX is 64, so leftEdge is
        // 24 and rightEdge is 72. emptyLeft covers x 1 to 23, filled covers x 24 to 71, and
        // emptyRight starts at 72 with width 22.
        int lowX = Mathf.RoundToInt(travel * Normalized(low));
        int highX = Mathf.RoundToInt(travel * Normalized(high));
        int leftEdge = lowX + 8;       // filled region runs from the low thumb...
        int rightEdge = highX + 8;     // ...to the high thumb
        MachineryStyle.Place(emptyLeft, 1, trackY + 1, Mathf.Max(0, leftEdge - 1), trackHeight - 2);
        MachineryStyle.Place(filled, leftEdge, trackY + 1, Mathf.Max(0, rightEdge - leftEdge), trackHeight - 2);
        int emptyRightWidth = Mathf.Max(0, widthPixels - 2 - rightEdge);
        MachineryStyle.Place(emptyRight, rightEdge, trackY + 1, emptyRightWidth, trackHeight - 2);

        MachineryStyle.Place(lowThumb, lowX, 0, 16, 8);
        MachineryStyle.Place(highThumb, highX, 0, 16, 8);
        RefreshThumbs();
    }

    /// <summary>
    /// Only the width is used; the height stays fixed at 8.
    /// </summary>
    public void ResizePixels(int width, int height)
    {
        requestedWidth = width;
        Validate();
    }

    /// <summary>
    /// The range slider holds no children and sizes itself, so these hooks refuse attachments and
    /// report the current size and a zero position.
    /// </summary>
    public bool Attach(PixelElement element) { return false; }
    public bool Detach(PixelElement element) { return false; }
    public int WidthPixelsClamp(int width) { return widthPixels; }
    public int HeightPixelsClamp(int height) { return heightPixels; }
    public int XClamp(int x) { return 0; }
    public int YClamp(int y) { return 0; }
}

/** A radio button. Buttons assigned to a MachineryRadioGroup are mutually
 *  exclusive; clicking an unchecked button turns it on, and clicking a
 *  grouped button that is already on does nothing. Standalone buttons
 *  (without a group) toggle freely.
 *  Unlike other widgets the SelectableElement is the root node, because the
 *  selectable machinery (select/defocus/press) mouse-handles the element
 *  itself. */
public class MachineryRadioButton : SelectableElement, MachineryWidget, PixelElement
{
    /// <summary>
    /// Changed only through SetOn, which also keeps the sprite and the group in step.
    /// </summary>
    public bool isOn { get; private set; }
    public string text { get; private set; }
    public bool fillWidth => false;
    /// <summary>
    /// Set by MachineryRadioGroup.Add; while it is null, a click toggles the button both ways.
    /// </summary>
    public MachineryRadioGroup group { get; internal set; }
    public System.Action<bool> onChanged;
    public string description { get; set; }

    private readonly TreeNodeRender plate;
    private readonly TreeNodeRender textNode;
    private bool hovering;
    /// <summary>
    /// Optional color for enabled text; null falls back to BODY_TEXT, and the disabled color
    /// ignores it.
    /// </summary>
    private Color? textColor;
    /// <summary>
    /// Played from OnPress; null or empty silences the click.
    /// </summary>
    public string onClickAudio = "interface_click";

    public MachineryRadioButton(string text = null, bool on = false, Action<bool> onChanged = null) : base("MachineryRadioButton")
    {
        this.text = text;
        isOn = on;
        this.onChanged = onChanged;

        // The plate and text are children of the handler supplied by the SelectableElement base.
        plate = TreeNodeRender.Instantiate().SetParent(handler);
        textNode = TreeNodeRender.InstantiateText().SetParent(handler);

        plate.InitEventHandler();
        plate.name = "Node (MachineryRadioButton)";
        MachineryStyle.SetSimple(plate, MachineryStyle.RadioOff, Color.white);
        MachineryStyle.InitText(textNode, 6, MachineryStyle.BODY_TEXT);
        textNode.text.text = text ?? "";
        textNode.text.enabled = !string.IsNullOrEmpty(text);

        // Refresh sets the sprite and colors from the initial isOn before Validate sizes the
        // button.
        Refresh();
        Validate();
    }

    public MachineryRadioButton SetText(string text)
    {
        this.text = text;
        textNode.text.text = text ?? "";
        // The text stays off while the button is hidden; OnShow turns it back on when there is a
        // caption.
        textNode.text.enabled = !string.IsNullOrEmpty(text) && !isHidden;
        Validate();
        return this;
    }

    public MachineryRadioButton SetDescription(string description)
    {
        this.description = description;
        return this;
    }

    public MachineryRadioButton SetTextColor(Color? color)
    {
        textColor = color;
        Refresh();
        return this;
    }

    /** notify: tell onChanged even though the value was set programmatically. */
    public MachineryRadioButton SetOn(bool on, bool notify = false)
    {
        // Returning early when nothing changes means repeated calls neither notify nor touch the
        // group.
        if (isOn == on) return this;
        // Only turning on consults the group; SetOn(false) on a grouped button leaves every member
        // off and the group's selected index at -1.
        isOn = on;
        Refresh();
        // This button's onChanged fires first; then the group turns the other members off and
        // raises its own onChanged.
        if (notify) onChanged?.Invoke(on);
        // Keep any other buttons in the group mutually exclusive
        if (on) group?.NotifyOn(this, notify);
        return this;
    }

    private void Refresh()
    {
        // The pressed sprite overrides both the on and hover states while the base reports a
        // press, except when the button is disabled.
        bool pressed = currentPreStatus == SelectableElement.PreStatus.Press && !isDisabled;
        Sprite sprite = pressed ? MachineryStyle.RadioPressed
            : isOn ? (hovering ? MachineryStyle.RadioOnHover : MachineryStyle.RadioOn)
            : (hovering ? MachineryStyle.RadioOffHover : MachineryStyle.RadioOff);
        plate.image.sprite = sprite;
        plate.image.color = isDisabled ? MachineryStyle.BUTTON_DISABLED_TINT : Color.white;
        textNode.text.color = isDisabled ? MachineryStyle.BUTTON_TEXT_DISABLED
                                         : (textColor ?? MachineryStyle.BODY_TEXT);
    }

    public override void Validate()
    {
        // Hidden buttons skip layout, so the zero size set in OnHide is kept.
        if (isHidden) return;
        // A caption 30 pixels wide gives width 16 + 6 + 30 = 52, with the text placed at x 22; an
        // empty caption leaves just the 16-pixel plate.
        int textWidth = string.IsNullOrEmpty(text) ? 0 : MachineryStyle.TextWidth(textNode);
        widthPixels = 16 + (textWidth > 0 ? 6 + textWidth : 0);
        heightPixels = 16;
        MachineryStyle.Place(plate, 0, 0, 16, 16);
        MachineryStyle.Place(textNode, 22, 0, textWidth, heightPixels);
    }

    protected override void OnDefocus()
    {
        hovering = false;
        Refresh();
    }

    protected override void OnHover()
    {
        hovering = true;
        Refresh();
    }

    protected override void OnPress()
    {
        Refresh();
        // The click sound plays only when the press happens while the pointer is hovering.
        if (hovering && !string.IsNullOrEmpty(onClickAudio))
            AudioManager.Instance.Play(onClickAudio);
    }

    /** Selecting an unchecked button turns it on (and mutually excludes the other
     *  group members); selecting an already-on grouped button does nothing. */
    protected override void OnSelect()
    {
        // A grouped button that is already on stays on, so clicking cannot empty the group; only
        // SetOn(false) or another member turning on switches it off.
        if (group != null && isOn)
        {
            Deselect();
            return;
        }
        SetOn(!isOn, true); // user interaction: notify so SetOn can notify its group
        Deselect();
    }

    /// <summary>
    /// The hooks that change visual state rerun Refresh, so the sprite and tints follow reset,
    /// disable and enable transitions.
    /// </summary>
    protected override void OnDeselect() {}
    protected override void OnReset() { Refresh(); }
    protected override void OnDisable() { Refresh(); }
    protected override void OnEnable() { Refresh(); }

    protected override void OnHide()
    {
        // Hidden buttons report zero size, so layout gives them no space until OnShow reruns
        // Validate.
        plate.image.enabled = false;
        textNode.text.enabled = false;
        widthPixels = 0;
        heightPixels = 0;
    }

    protected override void OnShow()
    {
        plate.image.enabled = true;
        textNode.text.enabled = !string.IsNullOrEmpty(text);
        Validate();
    }

    public override bool HasTooltip()
    {
        // A tooltip is offered only when description is non-empty, and GetTooltip shows the
        // description as its only content.
        return !string.IsNullOrEmpty(description);
    }

    public override RichText GetTooltip()
    {
        return new RichTextBuilder(100).Add(description).Build();
    }
}

/** A set of MachineryRadioButtons where at most one is on. Buttons are added with
 *  Add(); selecting one of them turns the others off. Groups are optional —
 *  unassigned buttons are independent toggles. */
public class MachineryRadioGroup
{
    /// <summary>
    /// Add is what links each button back through button.group; entries put into this list some
    /// other way get no such link.
    /// </summary>
    public readonly List<MachineryRadioButton> buttons = new();
    /// <summary>
    /// Receives the index of the button that turned on, and fires only for changes made with
    /// notify.
    /// </summary>
    public System.Action<int> onChanged;

    /** Index of the selected button, or -1 if none selected. */
    public int selected => buttons.FindIndex(b => b.isOn);

    public MachineryRadioGroup Add(MachineryRadioButton button)
    {
        // Null and repeated adds are ignored, so a button appears in the list at most once.
        if (button == null || buttons.Contains(button)) return this;
        buttons.Add(button);
        button.group = this;
        // A button that arrives already on turns earlier members off without notify, so the last
        // on button added wins: adding A on and then B on leaves only B on.
        if (button.isOn) NotifyOn(button, false);
        return this;
    }

    public MachineryRadioGroup Select(int index, bool notify = false)
    {
        // Out-of-range indices are ignored; selecting a button that is already on does nothing and
        // notifies nothing, because SetOn returns early.
        if (index < 0 || index >= buttons.Count) return this;
        buttons[index].SetOn(true, notify);
        return this;
    }

    internal void NotifyOn(MachineryRadioButton source, bool notify)
    {
        // Turning members off cannot recurse into NotifyOn, because SetOn calls the group only
        // when turning on; notify is passed through, so each switched-off button's onChanged fires
        // with false.
        foreach (var b in buttons)
            if (b != source && b.isOn) b.SetOn(false, notify);
        // Fires after every other member is off, with the index of source in the list.
        if (notify) onChanged?.Invoke(buttons.IndexOf(source));
    }
}

/** A vertical stack of MachineryRadioButtons bound to one MachineryRadioGroup. */
public class MachineryRadioList : MachineryStack
{
    /// <summary>
    /// Owned by the list; every button the constructor creates joins it.
    /// </summary>
    public readonly MachineryRadioGroup group = new();

    /** captions: one button per entry; selected: initially chosen index. */
    public MachineryRadioList(IList<string> captions, int selected = 0, Action<int> onChanged = null) : base(true, 6)
    {
        align = Align.Start;
        for (int i = 0; i < captions.Count; i++)
        {
            // Only the button at selected starts on; an out-of-range selected leaves all of them
            // off, and selected then reports -1.
            var button = new MachineryRadioButton(captions[i], on: i == selected);
            // The group's Add passes notify false, so no callback fires while the list is built.
            group.Add(button);
            Add(button);
        }
        // The callback is attached after the buttons exist and receives the index of the button
        // that a click or a notified Select turns on.
        group.onChanged = onChanged;
    }

    /** Index of the selected button, or -1 if none selected. */
    public int selected => group.selected;

    public MachineryRadioButton Get(int index)
    {
        // Returns null instead of throwing for an index outside the list.
        return index >= 0 && index < group.buttons.Count ? group.buttons[index] : null;
    }

    public MachineryRadioList Select(int index, bool notify = false)
    {
        // Forwards to the group, so out-of-range indices are ignored and notify decides whether
        // onChanged fires.
        group.Select(index, notify);
        return this;
    }
}
