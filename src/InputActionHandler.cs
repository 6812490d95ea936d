/*
 * Base class for components that receive input from InputActionManager. Start tries initialization
 * and registers with the manager. Until OnEventInit returns true, every Update call is ignored and
 * Check retries it each frame. Events reach subclasses only while the component is enabled and the
 * input is non-empty or non-zero. lastEnabled follows enabled, so Check can call OnEventReset when
 * the component is enabled or disabled by any other path than Enable or Disable.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class InputActionHandler : MonoBehaviour
{
    [SerializeField]
    public int actionPriority = 0;

    public int priority
    {
        get => actionPriority;
        set => actionPriority = value;
    }

    /// <summary>
    /// Last enabled state already handled; Enable, Disable and Check keep it in step with enabled.
    /// </summary>
    [NonSerialized]
    public bool lastEnabled;

    private bool initialized;

    public abstract List<KeyCode> keyListeners { get; }

    protected abstract bool OnEventInit();
    protected abstract void OnEventPress(ISet<KeyCode> keysPressed);
    protected abstract void OnEventRelease(ISet<KeyCode> keysReleased);
    protected abstract void OnEventMouseMove(Vector3 mousePosition, Vector3 mouseDelta);
    protected abstract void OnEventMouseScroll(Vector2 scrollDelta);
    /// <summary>
    /// Returning true stops the manager from dispatching to handlers of lower priority this frame.
    /// </summary>
    protected abstract bool OnEventUpdate();
    protected abstract void OnEventReset();

    private void Start()
    {
        TryInit();
        lastEnabled = enabled;
        InputActionManager.current.Add(this);
    }

    public void UpdatePress(ISet<KeyCode> keysPressed)
    {
        if (!enabled || !initialized || keysPressed.Count == 0)
        {
            return;
        }

        OnEventPress(keysPressed);
    }

    public void UpdateRelease(ISet<KeyCode> keysReleased)
    {
        if (!enabled || !initialized || keysReleased.Count == 0)
        {
            return;
        }

        OnEventRelease(keysReleased);
    }

    public void UpdateMouseMove(Vector3 mousePosition, Vector3 mouseDelta)
    {
        if (!enabled || !initialized || mouseDelta.sqrMagnitude == 0)
        {
            return;
        }

        OnEventMouseMove(mousePosition, mouseDelta);
    }

    public void UpdateMouseScroll(Vector2 scrollDelta)
    {
        if (!enabled || !initialized || scrollDelta.sqrMagnitude == 0)
        {
            return;
        }

        OnEventMouseScroll(scrollDelta);
    }

    public bool UpdateUpdate()
    {
        if (!enabled || !initialized)
        {
            return false;
        }

        return OnEventUpdate();
    }

    public void UpdateReset()
    {
        // Reset runs even while the component is disabled, since Enable and Disable call it around
        // the change.
        if (!initialized)
        {
            return;
        }

        OnEventReset();
    }

    /// <summary>
    /// Returns true only when the state actually changed. Subclass state is reset before input
    /// starts flowing again.
    /// </summary>
    public bool Enable()
    {
        lastEnabled = true;
        if (enabled)
        {
            return false;
        }

        UpdateReset();
        enabled = true;

        return true;
    }

    /// <summary>
    /// Disables first, then resets, so no event arrives between the reset and the state change.
    /// </summary>
    public bool Disable()
    {
        lastEnabled = false;
        if (!enabled)
        {
            return false;
        }

        enabled = false;
        UpdateReset();

        return true;
    }

    private void TryInit()
    {
        if (OnEventInit())
        {
            initialized = true;
        }
    }

    public void Check()
    {
        if (!initialized)
        {
            // The first successful init returns without the enabled-change check; that check runs
            // on the next frame.
            TryInit();
            return;
        }

        if (!enabled && lastEnabled)
        {
            lastEnabled = false;
            OnEventReset();
            return;
        }

        if (enabled && !lastEnabled)
        {
            lastEnabled = true;
            OnEventReset();
        }
    }
}
