using UnityEngine;

/// <summary>
/// Notebook prop. It shows a fixed tooltip, and a click toggles the notebook panel.
/// </summary>
public class StoreNotebook : TooltipInterface, IClickable
{
    public override string GetTooltip()
    {
        return "Open the notebook";
    }

    public override bool IsTooltipEnabled()
    {
        return true;
    }

    public void OnClick()
    {
        NotebookUIManager.Instance.Toggle();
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
