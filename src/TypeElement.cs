using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Holds a label and a background image for other code to set.
/// </summary>
public class TypeElement : MonoBehaviour
{
    public TextMeshProUGUI typeTMP;
    public Image bgImage;

    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
