/*
 * Button that sends away the current customer, asking for a hold when ShouldRequireHold says so
 * and otherwise acting on the click.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class StoreDismissButton : TooltipInterface, IHoldClickable
{
    public AudioSource audioSource;

    public float HoldDuration => 0.4f;

    public bool ShouldRequireHold()
    {
        // A hold is required in exactly the cases where OnClick would dismiss someone, unless the
        // instant-dismiss option is on.
        return !EmporiumOption.Instance.instantDismissCustomer
            && PlayerStore.Instance.lockNextBellFlag == 0
            && PlayerStore.Instance.IsClientPresent()
            && (PlayerStore.Instance.IsClientDimissable() || PlayerStore.Instance.devMode);
    }

    public override string GetTooltip()
    {
        if (PlayerStore.Instance.lockNextBellFlag > 0) return LocHelper.GetLocalizedUI("inte_dimiss_cant");

        if (PlayerStore.Instance.IsClientPresent())
        {
            if (PlayerStore.Instance.IsClientDimissable())
            {
                // A dismissable customer and an empty counter share this message; only a locked
                // bell or a customer who cannot be dismissed get inte_dimiss_cant.
                return LocHelper.GetLocalizedUI("inte_dimiss_no_call");
            }
            else
            {
                return LocHelper.GetLocalizedUI("inte_dimiss_cant");
            }
        }
        else
        {
            return LocHelper.GetLocalizedUI("inte_dimiss_no_call");
        }
    }

    public override bool IsTooltipEnabled()
    {
        return true;
    }

    public void OnClick()
    {
        if (PlayerStore.Instance.lockNextBellFlag > 0) return;
        // The sound plays once past the lock check, even when no customer is present and nothing
        // else happens.
        audioSource.Play();

        if (PlayerStore.Instance.IsClientPresent())
        {
            if (PlayerStore.Instance.IsClientDimissable() || PlayerStore.Instance.devMode)
            {
                // Passes false here, while the bell passes true to the same call.
                PlayerStore.Instance.TryPlayerDismissCurrentClient(false);
            }
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
