/*
 * Offers a choice of window style and a widget interface that reports whether it fills the
 * available width.
 */
using UnityEngine;

public enum WindowStyle
{
    Classic,
    Machinery
}

public interface MachineryWidget : PixelElement
{
    bool fillWidth { get; }
}
