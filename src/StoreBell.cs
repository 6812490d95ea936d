/*
 * Drives the counter bell that calls the next customer or dismisses the current one, from a
 * pointer click or a keybound hotkey. Pointer events only swap the button sprite, while Update
 * polls the hotkey every frame through HandleHotkey. When ShouldRequireHold is true the key must
 * stay down for HoldDuration seconds, tracked by keyHoldActive and keyHoldStartTime and shown as a
 * progress ring; otherwise the press rings at once. Every path that rings goes through RingBell,
 * whose effect depends on PlayerStore's lock flag, store state and current customer.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Localization;

public class StoreBell : TooltipInterface, IHoldClickable, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler
{
    public AudioSource audioSource;

    [Header("Button Sprites")]
    public SpriteRenderer buttonRenderer;
    public Sprite spriteNormal;
    public Sprite spriteHover;
    public Sprite spriteClick;
    private bool isHoveringButton = false;
    private Interactable interactable;
    private bool keyHoldActive = false;
    private float keyHoldStartTime;

    public float HoldDuration => 0.4f;

    /// <summary>
    /// A hold is demanded only while the instant-call option is off and a customer stands at the
    /// counter, so calling the next customer from an empty counter never needs a hold.
    /// </summary>
    public bool ShouldRequireHold()
    {
        return !EmporiumOption.Instance.instantCallNextCustomer
            && PlayerStore.Instance.IsClientPresent();
    }

    /// <summary>
    /// Rings straight away; this method applies no hold check of its own.
    /// </summary>
    public void OnClick()
    {
        RingBell();
    }

    void Start()
    {
        SetButtonSprite(spriteNormal);
        // Optional; when absent, CanUseHotkey skips the availability test.
        interactable = GetComponent<Interactable>();
    }

    void Update()
    {
        HandleHotkey();
    }

    /// <summary>
    /// The hotkey is blocked while the store UI manager is missing or text is being typed, while
    /// Interactable reports a pause, or while this object's Interactable is unavailable.
    /// </summary>
    bool CanUseHotkey()
    {
        if (StoreUIManager.Instance == null || StoreUIManager.Instance.IsTyping())
        {
            return false;
        }

        if (Interactable.isPaused)
        {
            return false;
        }

        if (interactable != null && !interactable.isAvailable)
        {
            return false;
        }

        return true;
    }

    void HandleHotkey()
    {
        // Losing eligibility mid-hold, for example when typing starts, drops the hold instead of
        // letting it finish later.
        if (!CanUseHotkey())
        {
            CancelKeyHold();
            return;
        }

        // On the press frame a hold begins with an empty ring; the early return keeps that same
        // frame from being read as a release.
        if (KeyBindHelper.GetKeyDown("call_next_customer"))
        {
            if (ShouldRequireHold())
            {
                keyHoldActive = true;
                // Unscaled time keeps the hold length independent of Time.timeScale.
                keyHoldStartTime = Time.unscaledTime;
                SetButtonSprite(spriteClick);
                CustomUIManager.Instance?.ShowHoldRing(0f);
            }
            else
            {
                RingBell();
            }

            return;
        }

        if (!keyHoldActive)
        {
            return;
        }

        if (KeyBindHelper.GetKey("call_next_customer"))
        {
            // Example: pressed at 10.0 s and still held at 10.2 s gives 0.2 / 0.4 = 0.5; from 10.4
            // s on it stays clamped at 1.
            float progress = Mathf.Clamp01((Time.unscaledTime - keyHoldStartTime) / HoldDuration);
            CustomUIManager.Instance?.ShowHoldRing(progress);
            return;
        }

        // Reaching here means the key was released. A release at 10.3 s after a 10.0 s press gives
        // 0.3 < 0.4, so nothing rings; at 10.5 s it rings.
        bool held = Time.unscaledTime - keyHoldStartTime >= HoldDuration;
        // Cancelling first restores the sprite and hides the ring before RingBell runs.
        CancelKeyHold();

        if (held)
        {
            RingBell();
        }
    }

    void CancelKeyHold()
    {
        if (!keyHoldActive)
        {
            return;
        }

        keyHoldActive = false;
        // Returns to the hover sprite if the pointer is still over the button.
        SetButtonSprite(isHoveringButton ? spriteHover : spriteNormal);
        CustomUIManager.Instance?.HideHoldRing();
    }

    void OnDisable()
    {
        // Clears a hold in progress so the ring is not left on screen while this object is
        // disabled.
        CancelKeyHold();
    }

    public void RingBell()
    {
        // These tutorial calls run before the lock check, so they fire even when the ring itself
        // is refused.
        TutorialUIManager.Instance.BellRing();
        TutorialUIManager.Instance.CloseBarterTutorial();

        if (PlayerStore.Instance.lockNextBellFlag > 0) return;
        // The sound plays in every unlocked state, including CLOSED, although only OPEN changes
        // anything below.
        audioSource.Play();

        if (PlayerStore.Instance.storeState != PlayerStore.StoreState.CLOSED)
        {
            if (PlayerStore.Instance.storeState == PlayerStore.StoreState.OPEN)
            {
                if (PlayerStore.Instance.IsClientPresent())
                {
                    // devMode lets the bell act on customers who are not dismissable; the bell
                    // passes true to the dismiss call, where the dismiss button passes false.
                    if (PlayerStore.Instance.IsClientDimissable()|| PlayerStore.Instance.devMode)
                    {
                        PlayerStore.Instance.TryPlayerDismissCurrentClient(true);
                    }
                }
                else
                {
                    PlayerStore.Instance.TryCallNextClient();
                }
            }
        }
    }

    /// <summary>
    /// Checks in priority order: lock flag, then closed hours, then whether a customer is present
    /// and dismissable.
    /// </summary>
    public override string GetTooltip()
    {
        if (PlayerStore.Instance.lockNextBellFlag > 0) return LocHelper.GetLocalizedUI("inte_bell_cant");

        // MORNING and CLOSED share the closed message. Any other state falls through to the
        // customer checks.
        if (PlayerStore.Instance.storeState == PlayerStore.StoreState.CLOSED || PlayerStore.Instance.storeState == PlayerStore.StoreState.MORNING) return LocHelper.GetLocalizedUI("inte_bell_closed");

        if (PlayerStore.Instance.IsClientPresent())
        {
            if (PlayerStore.Instance.IsClientDimissable())
            {
                return LocHelper.GetLocalizedUI("inte_bell_dismiss");
            }
            else
            {
                return LocHelper.GetLocalizedUI("inte_bell_cant_dismiss");
            }
        }
        else
        {
            return LocHelper.GetLocalizedUI("inte_bell_next");
        }
    }

    public override bool IsTooltipEnabled()
    {
        return true;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        isHoveringButton = true;
        SetButtonSprite(spriteHover);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        isHoveringButton = false;
        SetButtonSprite(spriteNormal);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        SetButtonSprite(spriteClick);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        SetButtonSprite(isHoveringButton ? spriteHover : spriteNormal);
    }

    void SetButtonSprite(Sprite sprite)
    {
        // The guard lets the renderer or any sprite slot stay unassigned without errors.
        if (buttonRenderer != null && sprite != null)
        {
            buttonRenderer.sprite = sprite;
        }
    }
}
