/*
 * Keeps a scene-wide list of visible PixelWindow objects behind a static current instance set in
 * Awake. Windows enter the list through TryAddWindow only while visible and not yet listed, and
 * leave through TryRemoveWindow only once listed and no longer visible. Each frame, movable
 * windows beyond the limit are closed from the oldest end, while Cancel closes the newest movable
 * window.
 */
using System.Collections.Generic;
using UnityEngine;

public class WindowsHandler : MonoBehaviour, Cancelable
{
    public static WindowsHandler current;
    public List<PixelWindow> visibleWindows { get; private set; }
    /// <summary>
    /// Limit on movable windows; Update closes at most one per frame, so an overflow drains over
    /// several frames.
    /// </summary>
    public int _maxVisibleFloatingWindows = 25;

    [RuntimeInitializeOnLoadMethod(UnityEngine.RuntimeInitializeLoadType.SubsystemRegistration)]
    void Awake()
    {
        current = this;
        visibleWindows = new();
    }

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        if (GetVisibleClosableWindows() > _maxVisibleFloatingWindows)
        {
            CloseFirstClosableWindows();
        }
    }

    private int GetVisibleClosableWindows()
    {
        int count = 0;
        foreach (var w in visibleWindows)
        {
            if (w.canMove)
            {
                count++;
            }
        }
        return count;
    }

    private void CloseFirstClosableWindows()
    {
        foreach (var w in visibleWindows)
        {
            if (w.canMove)
            {
                // The close callback runs before Hide, the same order CloseWindow and Cancel use.
                w.closeCallback?.Invoke();
                w.Hide();
                return;
            }
        }
    }

    /**
        Returns true if there was a closable window and it managed to properly close, otherwise false
    */
    private bool CloseLastClosableWindows()
    {
        for (int i = visibleWindows.Count - 1; i >= 0; i--)
        {
            if (visibleWindows[i].canMove)
            {
                PixelWindow toDelete = visibleWindows[i];
                visibleWindows[i].closeCallback?.Invoke();
                // The callback may already have taken the window out of the list; Hide is then
                // skipped, but true is still returned.
                if (visibleWindows.Contains(toDelete))
                {
                    visibleWindows[i].Hide();
                }
                return true;
            }
        }

        return false;
    }

    public static void CloseWindow(PixelWindow window)
    {
        if (window == null) return;

        window.closeCallback?.Invoke();
        if (ContainsWindow(window))
        {
            window.Hide();
        }
    }

    public static bool TryAddWindow(PixelWindow window)
    {
        if (window == null || current?.visibleWindows == null) return false;

        if (!current.visibleWindows.Contains(window) && window.IsVisible())
        {
            current.visibleWindows.Add(window);
            return true;
        }
        return false;
    }

    public static bool TryRemoveWindow(PixelWindow window)
    {
        if (window == null || current?.visibleWindows == null) return false;

        if (current.visibleWindows.Contains(window) && !window.IsVisible())
        {
            current.visibleWindows.Remove(window);
            return true;
        }
        return false;
    }

    public static bool ContainsWindow(PixelWindow window)
    {
        if (window == null) return false;

        return current.visibleWindows.Contains(window);
    }

    public static void HideAllMovable()
    {
        // FindAll builds a new list, so hiding windows cannot alter the list being iterated.
        current?.visibleWindows?.FindAll(w => w.canMove).ForEach(w => w.Hide());
    }

    public static void HideAllNonImportantMovable()
    {
        current?.visibleWindows?.FindAll(w => w.canMove && !w.isImportant).ForEach(w => w.Hide());
    }

    public bool Cancel()
    {
        return CloseLastClosableWindows();
    }
}
