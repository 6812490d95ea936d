/*
 * Runs the labeler panel for one item. It builds a LabelerElement row for each feature that
 * LabelerHelper marks as editable, and on close it records each row's chosen condition per
 * category in a static table. Repeat later applies that table to whichever item is open, setting
 * the fake conditions of matching features and rebuilding the rows. The table is shared by every
 * instance and outlives closing the panel, which is what lets labels carry over from one item to
 * the next.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Localization.PropertyVariants.TrackedProperties;
using UnityEngine.Scripting;
using TMPro;

public class LabelerUIManager : MonoBehaviour
{
	public static LabelerUIManager Instance { get; private set; }
	public GameObject panel;

	public GameObject elementPrefab;
	public GameObject verticalLayoutGroup;
	public GameObject repeatButton;

	private GameItem curItem;
	/// <summary>
	/// Keyed by feature category, it holds one condition identifier per category, and the last row
	/// seen for a category wins.
	/// </summary>
	private static Dictionary<string, string> lastLabels = new Dictionary<string, string>();

	void Awake()
	{
		// Only allow one instance
		if (Instance != null && Instance != this)
		{
			Destroy(this);
		}
		else
		{
			Instance = this;
		}
	}

	// Start is called before the first frame update
	void Start()
	{

	}

	// Update is called once per frame
	void Update()
	{

	}

	public void OpenUI(GameItem gameItem)
	{
		panel.SetActive(true);

		// Store the passed gameItem
		curItem = gameItem;

		// Destroy all in ScrollViewContent
		for (var i = verticalLayoutGroup.transform.childCount - 1; i >= 0; i--)
		{
			Destroy(verticalLayoutGroup.transform.GetChild(i).gameObject);
		}

		// For each game item feature, create a list element
		foreach (ItemFeature p in gameItem.itemFeatures)
		{
			if (LabelerHelper.IsEditableLabelFeature(p))
			{
				GameObject instance = Instantiate(elementPrefab, verticalLayoutGroup.transform);
				instance.GetComponent<LabelerElement>().InitElement(p);
			}
		}

		// This is checked after curItem is set, since CanRepeat reads it.
		repeatButton.SetActive(CanRepeat());
	}

	public void CloseUI()
	{
		SaveCurrentLabels();

		EmporiumAudioPlayer.Instance.Play();
		panel.SetActive(false);
		curItem = null;
	}

	private void SaveCurrentLabels()
	{
		lastLabels.Clear();
		foreach (Transform child in verticalLayoutGroup.transform)
		{
			var elem = child.GetComponent<LabelerElement>();
			if (elem == null)
			{
				continue;
			}
			lastLabels[elem.GetCategory()] = elem.GetSelectedConditionIdentifier();
		}
	}

	public bool CanRepeat()
	{
		// Returns true once any feature category of the item, editable or not, has a saved label;
		// for example, a saved label for color and an item with a color feature gives true.
		if (lastLabels.Count == 0 || curItem == null)
		{
			return false;
		}
		foreach (ItemFeature itemFeature in curItem.itemFeatures)
		{
			if (lastLabels.ContainsKey(itemFeature.category))
			{
				return true;
			}
		}
		return false;
	}

	public void Repeat()
	{
		if (curItem == null)
		{
			return;
		}
		foreach (ItemFeature itemFeature in curItem.itemFeatures)
		{
			string targetConditionIdentifier;
			if (!lastLabels.TryGetValue(itemFeature.category, out targetConditionIdentifier))
			{
				continue;
			}
			foreach (ItemCondition itemCondition in ItemConditionList.conditionLookup[itemFeature.category])
			{
				if (!itemCondition.identifier.Equals(targetConditionIdentifier))
				{
					continue;
				}
				itemFeature.fakeCondition = itemCondition;
				itemFeature.SetExposed(false);
				break;
			}
		}
		EmporiumAudioPlayer.Instance.audioLabeler.Play();
		OpenUI(curItem);
	}
}
