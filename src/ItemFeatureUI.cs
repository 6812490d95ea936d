/*
 * Makes a feature label clickable during inspection. A click compares the first object in
 * RTSController.previousSelectedObjects with this feature: a negotiation tool must carry the tool
 * ID the feature needs, and a notebook element must hold this exact feature. A match exposes the
 * feature with a match sound; a mismatch only plays a miss sound. Hovering dims the text while a
 * negotiation tool is selected.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

public class ItemFeatureUI : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    //refs
    public TextMeshProUGUI TMP;
    public ItemFeature itemFeature;

    public void OnFeatureUIClick()
    {
        if (itemFeature == null)
        {
            // A null itemFeature marks an empty slot, so the click is ignored.
            return; // return if is an empty feature UI
        }

        if (InspectionUIManager.IsConfrontLocked())
        {
            return;
        }

        Debug.Log("OnFeatureUIClicked");

        // Only the first selected object is used; an empty selection does nothing.
        if (RTSController.previousSelectedObjects.Count != 0)
        {
            Debug.Log("OnFeatureUIClicked2");
            Debug.Log(RTSController.previousSelectedObjects[0].name);

            // A NegociationElement that is not a tool does nothing. The notebook path is tried
            // only when the object has no NegociationElement component.
            if (RTSController.previousSelectedObjects[0].TryGetComponent(out NegociationElement negociationElement))
            {
                if (negociationElement.IsNegociationTool())
                {
                    if (negociationElement.GetNegociationToolID().Equals(itemFeature.GetToolNeeded()))
                    {
                        ExposeFeature();
                    }
                    else
                    {
                        OnExposeFeatureBadMatch();
                    }
                }
            }
            else
            {
                if (RTSController.previousSelectedObjects[0].TryGetComponent(out NotebookElement notebookElement))
                {
                    Debug.Log("OnFeatureUIClicked3");
                    // This is a reference comparison, so the notebook element must hold this very
                    // feature object.
                    if (itemFeature == notebookElement.itemFeature)
                    {
                        ExposeFeature();
                    }
                    else
                    {
                        OnExposeFeatureBadMatch();
                    }
                }
            }
        }
    }

    public void ExposeFeature()
    {
        EmporiumAudioPlayer.Instance.PlayMatched();

        // A feature with an expose dialog hands exposure to that dialogue; otherwise it is exposed
        // directly with both flags false.
        if (itemFeature.GetExposeDialog() != null)
        {
            DialogUIManager.Instance.StartDialogue(itemFeature.GetExposeDialog(), false);
        }
        else
        {
            itemFeature.ExposeFeature(false, false);
        }
    }

    public void OnExposeFeatureBadMatch()
    {
        EmporiumAudioPlayer.Instance.PlayUnMatched();
    }

    //
    // ++++++++++++++++++++++++++++++ HOVER ++++++++++++++
    //
    
    public void OnPointerEnter(PointerEventData eventData)
    {
        if(EmporiumRTSController.IsNegociationToolSelected()){
            // Dimming only happens while a negotiation tool is selected, but OnPointerExit
            // restores full opacity in every case.
            TMP.alpha = 0.75f;
        }
    }
    public void OnPointerExit(PointerEventData eventData)
    {
        TMP.alpha = 1f;
    }

    //
    // ++++++++++++++++++++++ UNITY ++++++++++++++
    //

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    private void Awake()
    {
        // Awake overwrites TMP with the text component on this same GameObject, replacing any
        // reference set in the inspector.
        TMP = GetComponent<TextMeshProUGUI>();
    }
}
