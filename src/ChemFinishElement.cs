/*
 * A row for one chem recipe; a click plays a button sound and hands the row's identifier to the
 * chem finisher UI manager as the selected recipe.
 */
using UnityEngine;
using TMPro;

public class ChemFinishElement : MonoBehaviour
{
    public TextMeshProUGUI displayTMP;
    public TextMeshProUGUI volumeTMP;
    public TextMeshProUGUI dryTMP;

    public string identifier;

    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void OnButtonClick()
    {
        EmporiumAudioPlayer.Instance.audioButton2.Play();
        ChemFinisherUIManager.Instance.OnChemRecipeSelected(identifier);
    }
}
