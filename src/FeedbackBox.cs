using UnityEngine;

/// <summary>
/// Clicking this object opens or closes the reputation panel. It has no tooltip.
/// </summary>
public class FeedbackBox : MonoBehaviour, IClickable
{
    public void OnClick()
    {
        ReputationUIManager.Instance.ToggleUI();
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
