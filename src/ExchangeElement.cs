using UnityEngine;

/// <summary>
/// Holds only an identifier and has no behaviour of its own.
/// </summary>
public class ExchangeElement : MonoBehaviour
{

    public string identifier;

    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
