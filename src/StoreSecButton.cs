/*
 * Drives the security button at the counter. A click reports the present client, a hold may be
 * needed first, the tooltip says whether a call is possible, and each frame a light sprite shows
 * whether the current client can be arrested right now. IsClientArrestable is the shared rule
 * behind ShouldRequireHold and Update. Both confirm a client is present before calling it, because
 * it reads currentClientInstance without that check. A single static Instance is set in Awake.
 */
using UnityEngine;

public class StoreSecButton : TooltipInterface, IHoldClickable, IClickable
{
    public static StoreSecButton Instance { get; private set; }
    public AudioSource audioSource;
    public float HoldDuration => 0.4f;
    public SpriteRenderer light;
    public Sprite normale;
    public Sprite lit;
    private void Awake()
    {
        // A second component of this type destroys itself, so Instance keeps pointing at the first
        // one.
        if (Instance != null && Instance != this)
        {
            Destroy(this);
        }
        else
        {
            Instance = this;
        }
    }
    /// <summary>
    /// The checks run in this order, and the first one that applies returns false. A hold is
    /// required only for a present, unreported, arrestable client, with neither the instant-call
    /// option nor the perk set.
    /// </summary>
    public bool ShouldRequireHold()
    {
        // Don't require hold if instant call security is enabled
        if (EmporiumOption.Instance.instantCallSecurity) return false;

        // Don't require hold if no client present
        if (!PlayerStore.Instance.IsClientPresent()) return false;

        // Don't require hold if SEC alarm is ignored (perk unlocked)
        if (StoreReputation.IsPerkUnlocked("SEC_ALARM_IGNORED")) return false;

        // Don't require hold if client is already reported
        if (PlayerStore.Instance.currentClientInstance.GetClientBlueprint().reported) return false;

        // Only require hold if client is actually arrestable
        if (!this.IsClientArrestable()) return false;

        // Otherwise require hold for safety
        return true;
    }

    public override string GetTooltip()
    {
        if (PlayerStore.Instance.IsClientPresent())

        {

            // Reported is tested first, so a reported client gets that text even if also coerced.
            // With no client, the call text shows.
            if (PlayerStore.Instance.currentClientInstance.GetClientBlueprint().reported)
            {
                return LocHelper.GetLocalizedUI("inte_sec_reported");
            }
            else if (BargainUIManager.Instance != null && BargainUIManager.Instance.IsCurrentClientCoerced())
            {
                return LocHelper.GetLocalizedUI("inte_sec_cant");
            }
            else if (!PlayerStore.Instance.currentClientInstance.GetClientBlueprint().dismissable && PlayerStore.Instance.currentClientInstance.GetClientBlueprint().nonDismissableArrestable)
            {
                return LocHelper.GetLocalizedUI("inte_sec_call");
            }
            else if (!PlayerStore.Instance.currentClientInstance.GetClientBlueprint().dismissable || !PlayerStore.Instance.currentClientInstance.GetClientBlueprint().arrestable)
            {
                return LocHelper.GetLocalizedUI("inte_sec_cant");
            }
            else
            {
                return LocHelper.GetLocalizedUI("inte_sec_call");
            }

        }
        else
        {
            return LocHelper.GetLocalizedUI("inte_sec_call");
        }
    }

    public override bool IsTooltipEnabled() { return true; }

    public void OnClick()
    {
        // The sound plays on every click, even when the perk makes the click do nothing else.
        audioSource.Play();
        if (StoreReputation.IsPerkUnlocked("SEC_ALARM_IGNORED"))
        {
            return;
        }
        if (PlayerStore.Instance.IsClientPresent())
        {
            PlayerStore.Instance.OnCustomerReported();
        }
    }

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (!PlayerStore.Instance.IsClientPresent()) { light.sprite = lit; return; }
        bool arrested = PlayerStore.Instance.isClientBeingArrested;
        bool reported = PlayerStore.Instance.currentClientInstance.GetClientBlueprint().reported;
        // The normale sprite shows only when an arrest is possible right now. No client, an arrest
        // in progress, a report or a shootout all show lit.
        if (PlayerStore.Instance.IsClientPresent() && IsClientArrestable() && !arrested && !reported && !PlayerStore.Instance.isHandlingShootout)
        {
            light.sprite = normale;
        }
        else
        {
            light.sprite = lit;
        }
    }

    public bool IsClientArrestable()
    {
        // CRITICAL: Never arrestable during a shootout — prevents police arrest code path
        if (PlayerStore.Instance.isHandlingShootout || StoreUIManager.Instance.isShot)
        {
            return false;
        }

        if (BargainUIManager.Instance != null && BargainUIManager.Instance.IsCurrentClientCoerced())
        {
            return false;
        }

        // Non-dismissable clients are arrestable only through nonDismissableArrestable, whatever
        // arrestable says, while dismissable ones follow arrestable. Example: dismissable false
        // with nonDismissableArrestable true gives true. Dismissable true with arrestable false
        // gives false. Dismissable false with nonDismissableArrestable false gives false.
        if (!PlayerStore.Instance.currentClientInstance.GetClientBlueprint().dismissable && PlayerStore.Instance.currentClientInstance.GetClientBlueprint().nonDismissableArrestable)
        {
            return true;
        }
        else if (!PlayerStore.Instance.currentClientInstance.GetClientBlueprint().dismissable || !PlayerStore.Instance.currentClientInstance.GetClientBlueprint().arrestable)
        {
            return false;
        }

        return true;
    }

    public void ResetLight()
    {

    }
}
