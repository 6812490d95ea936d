/*
 * Reacts to a click on an item-type button. When the negotiation tool was the previously selected
 * tool, it walks that tool's negotiation entries and compares each entry's item type with this
 * element's type, logging both values and noting any mismatch.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ItemTypeUIElement : MonoBehaviour
{
	public string type;
	// Use this for initialization
	void Start()
	{
	}

	// Update is called once per frame
	void Update()
	{

	}

	public void OnClick()
	{
		if (EmporiumRTSController.IsNegociationToolPreviouslySelected())
        {
			NegociationElement elem = EmporiumRTSController.GetNegociationElementPrevious();
			if (elem.GetNegociationData() != null)
            {
				foreach (NegociationData negociationData in elem.GetNegociationData())
				{
					Debug.Log(negociationData.itemType + " " + type);
					// The comparison is ordinal and case-sensitive.
					if (negociationData.itemType.Equals(type))
                    {

						if (!PlayerStore.Instance.GetCurrentlyNegociatedItem().IsAlreadyContainFeatureWithId(negociationData.identifier))
                        {
						}
                    }
                    else
                    {
						Debug.Log("Mismatch");
					}
				}
			}
			
            
        }
	}

	
}
