using UnityEngine;

/// <summary>
/// Newspaper prop. It always shows the same fixed tooltip, and a click toggles the news panel.
/// </summary>
public class NewsPaper : TooltipInterface, IClickable
{
    public override string GetTooltip()
    {
        return "Read the local newspaper";
    }

    public override bool IsTooltipEnabled()
    {
        return true;
    }

    public void OnClick()
    {
        NewsUIManager.Instance.ToggleUI();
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
