/*
 * Unity component that holds a reference to a TextMeshPro UI text element.
 */
using UnityEngine;
using TMPro;

public class ChemScannerEffect : MonoBehaviour
{
    public TextMeshProUGUI effectTMP;
    
    void Start()
    {
       
    }

    void Update()
    {
        
    }
}
