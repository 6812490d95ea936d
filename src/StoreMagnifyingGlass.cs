/*
 * Clicking the magnifying glass enters the store UI's magnifying mode, but only when CanEnterMode
 * allows it.
 */
using UnityEngine;

public class StoreMagnifyingGlass : TooltipInterface, IClickable
{
    public override string GetTooltip()
    {
        return LocHelper.GetLocalizedInteractable("magnifying_screen");
    }

    public override bool IsTooltipEnabled()
    {
        return true;
    }

    public void OnClick()
    {
        if (CanEnterMode() == false)
            return;

        StoreUIManager.Instance.EnterMagnifyingMode();
    }

    /// <summary>
    /// Needs a current customer, and refuses while that customer is being arrested or a shootout is
    /// being handled.
    /// </summary>
    public bool CanEnterMode()
    {
        if (PlayerStore.Instance.currentClientInstance == null)
            return false;

        if (PlayerStore.Instance.isClientBeingArrested == true)
            return false;

        if (PlayerStore.Instance.isHandlingShootout == true)
            return false;

        return true;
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
