using UnityEngine;

/// <summary>
/// Clicking opens the phone panel. It never closes it.
/// </summary>
public class StorePhoneObject : MonoBehaviour, IClickable
{
    public void OnClick()
    {
        PhoneUIManager.Instance.OpenUI();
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
