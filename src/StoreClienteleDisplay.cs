using UnityEngine;

/// <summary>
/// Clicking toggles the clientele panel. There is no tooltip.
/// </summary>
public class StoreClienteleDisplay : MonoBehaviour, IClickable
{
    public void OnClick()
    {
        ClienteleUIManager.Instance.ToggleUI();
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
