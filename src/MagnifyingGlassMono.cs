using UnityEngine;

/// <summary>
/// Start and Update are empty, so this component adds no behaviour of its own.
/// </summary>
public class MagnifyingGlassMono : MonoBehaviour
{
    // Start is called once before the first execution of Update after the MonoBehaviour is created
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
