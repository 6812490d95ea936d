using UnityEngine;

/// <summary>
/// Abstract base that holds only the empty Start and Update.
/// </summary>
public abstract class StorePhysical : MonoBehaviour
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
