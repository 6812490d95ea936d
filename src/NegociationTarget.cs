using UnityEngine;


/// <summary>
/// Clicking only writes a log line; it starts no negotiation.
/// </summary>
public class NegociationTarget : MonoBehaviour,IClickable
{
    public void OnClick()
    {
        Debug.Log("NegociationTarget Clicked");
    }

    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
