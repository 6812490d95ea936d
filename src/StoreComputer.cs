using UnityEngine;

/// <summary>
/// Defines no behaviour beyond the empty Start and Update.
/// </summary>
public class StoreComputer : MonoBehaviour
{

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
