/*
 * Drives one row of the labeler: it shows a feature's category and actual condition, fills a
 * dropdown with every condition listed for that category, preselects the actual one, and on change
 * stores the chosen condition as the feature's fake label. Dropdown index and position in
 * ItemConditionList.conditionLookup are treated as the same thing throughout, so the option list
 * and the lookup list must stay in the same order. InitElement has to run first because the other
 * methods read thisFeature.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class LabelerElement : MonoBehaviour
{
	public TextMeshProUGUI featureName;
	public TextMeshProUGUI currentFeatureDisplay;
	public TMP_Dropdown dropdown;
	private ItemFeature thisFeature;
	// Use this for initialization
	void Start()
	{

	}

	// Update is called once per frame
	void Update()
	{

	}

	public void InitElement(ItemFeature itemFeature)
	{
		thisFeature = itemFeature;
		featureName.text = ItemFeatureList.CategoryNames[itemFeature.category];
		currentFeatureDisplay.text = LocHelper.GetLocalizedMechanic("mech_label_condition_value", itemFeature.GetCurrentItemCondition().display, itemFeature.GetCurrentItemCondition().GetModValueFormated());
		// AddOptions appends, so the prefab's dropdown must start with no options for the indexes
		// to line up.
		dropdown.AddOptions(CreateOptionList(itemFeature.category));
		SetCurrentlySelectedToDropdownSelection(itemFeature);
	}

	public List<TMP_Dropdown.OptionData> CreateOptionList(string featureCategory)
	{
		List<ItemCondition> allConditions = ItemConditionList.conditionLookup[featureCategory];
		List<TMP_Dropdown.OptionData> toReturn = new List<TMP_Dropdown.OptionData>();
		foreach (var itemCondition in allConditions)
		{
			TMP_Dropdown.OptionData optionData = new TMP_Dropdown.OptionData(LocHelper.GetLocalizedMechanic("mech_label_condition_value", itemCondition.display, itemCondition.GetModValueFormated()));
			toReturn.Add(optionData);
		}
		return toReturn;
	}

	public void SetCurrentlySelectedToDropdownSelection(ItemFeature itemFeature)
    {
		List<ItemCondition> allConditions = ItemConditionList.conditionLookup[itemFeature.category];
		int it = 0;
		foreach (var itemCondition in allConditions)
		{
			// If no identifier matches, the dropdown keeps its earlier value; if several match,
			// the last one wins.
			if (itemFeature.GetCurrentItemCondition().identifier.Equals(itemCondition.identifier))
			{
				dropdown.value = it;
			}
			it++;
		}
	}

	public string GetCategory()
	{
		return thisFeature.category;
	}
	public string GetSelectedConditionIdentifier()
	{
		// Reads back through the same index mapping that CreateOptionList built.
		return ItemConditionList.conditionLookup[thisFeature.category][dropdown.value].identifier;
	}

	public void OnDropdownValueChanged()
	{
		List<ItemCondition> allConditions = ItemConditionList.conditionLookup[thisFeature.category];
		// Replace info in variable FakeCondition to be able to show if it is different from the real condition.
		thisFeature.fakeCondition = allConditions[dropdown.value];

		// Set image to be unknown again
		thisFeature.SetExposed(false);

		// Water specials
		WaterFeatureHelper.OnWaterLabelUpdated(thisFeature, dropdown.value);

		EmporiumAudioPlayer.Instance.audioLabeler.Play();

		// Achievement
		AchievementTracker.Instance.CheckLowerLevelsSpecial();
    }
}
