using UnityEngine;

public class StoreTablet : TooltipInterface, IClickable
{
    public override string GetTooltip()
    {
        return LocHelper.GetLocalizedUI("inte_tablet_hover");
    }

    public override bool IsTooltipEnabled() { return true; }

    /// <summary>
    /// The same click both opens and closes the buying UI. The tutorial is told on every click.
    /// </summary>
    public void OnClick()
    {
        TutorialUIManager.Instance.BuyTabletOpened();
        NegociationUIManager.Instance.ToggleUI();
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
