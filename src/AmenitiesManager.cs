/*
 * Tallies amenity points for the ship, consumes one use of each amenity item per turn, and formats
 * the current and last-turn results as text. Both Update and Preview collect every GameItem inside
 * items tagged "amenities_storage" on the ship, then rebuild the per-type totals from scratch.
 * Update then uses up the items and copies the totals into the "past" dictionaries; Preview
 * instead refreshes the display strings. The type, label, spacer, tag and cap arrays are parallel
 * and indexed together. All dictionaries are keyed by the entries of amenitiesType, so a key added
 * to one array must be added to every array.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AmenitiesManager
{
	/// <summary>
	/// Lazily creates the single shared instance under a lock. It fills every dictionary with a
	/// zero or empty entry for each amenity type, so later indexing and "+=" never meet a missing
	/// key.
	/// </summary>
	public static AmenitiesManager Instance
	{
		get
		{
			lock (AmenitiesManager.padlock)
			{
				if (AmenitiesManager.instance == null)
				{
					AmenitiesManager.instance = new AmenitiesManager();
					AmenitiesManager.instance.amenities_values = new Dictionary<string, int>();
					AmenitiesManager.instance.amenities_values_display = new Dictionary<string, string>();
					AmenitiesManager.instance.past_amenities_values = new Dictionary<string, int>();
					AmenitiesManager.instance.past_amenities_values_display = new Dictionary<string, string>();
					AmenitiesManager.instance.duplicateTracker = new Dictionary<string, int>();
					for (int i = 0; i < AmenitiesManager.instance.amenitiesType.Length; i++)
					{
						string key = AmenitiesManager.instance.amenitiesType[i];
						AmenitiesManager.instance.amenities_values[key] = 0;
						AmenitiesManager.instance.past_amenities_values[key] = 0;
						AmenitiesManager.instance.amenities_values_display[key] = "";
						AmenitiesManager.instance.past_amenities_values_display[key] = "";
					}
				}
			}
			return AmenitiesManager.instance;
		}
	}

	/// <summary>
	/// Ends a turn by recounting, spending one use of each amenity item, and saving the totals as
	/// last turn's. The counts are taken before items are used up, so an item destroyed here still
	/// counts this turn. Display strings are not rebuilt here; UpdateDisplay or Preview must run
	/// before GetAmenitiesRichText shows the new past values.
	/// </summary>
	public void Update()
	{
		List<GameItem> allAmenitiesStorage = this.GetAllAmenitiesStorage();
		List<GameItem> list = this.GetAllAmenitiesItems(allAmenitiesStorage);
		this.ComputeAmenitiesValue(list);
		this.UpdateUse(list);
		for (int i = 0; i < AmenitiesManager.instance.amenitiesType.Length; i++)
		{
			string key = this.amenitiesType[i];
			this.past_amenities_values[key] = this.amenities_values[key];
		}
		this.pastTotalAmenitiesValue = this.totalAmenitiesValue;
	}

	/// <summary>
	/// Zeroes the current per-type values and total and drops the duplicate record. The past values
	/// are left alone, so last turn's figures survive a recount.
	/// </summary>
	public void Reset()
	{
		for (int i = 0; i < AmenitiesManager.instance.amenitiesType.Length; i++)
		{
			string key = this.amenitiesType[i];
			this.amenities_values[key] = 0;
		}
		this.totalAmenitiesValue = 0;
		this.duplicateTracker = new Dictionary<string, int>();
	}

	/// <summary>
	/// Recounts without spending any uses and rebuilds the display strings. Calling it repeatedly
	/// has no lasting effect on the items.
	/// </summary>
	public void Preview()
	{
		List<GameItem> allAmenitiesStorage = this.GetAllAmenitiesStorage();
		List<GameItem> list = this.GetAllAmenitiesItems(allAmenitiesStorage);
		this.ComputeAmenitiesValue(list);
		this.UpdateDisplay();
	}

	/// <summary>
	/// Formats each value as "value/cap", for example a hygiene value of 15 becomes "15/20". Both
	/// totals are shown against AMENITIES_CAP.
	/// </summary>
	public void UpdateDisplay()
	{
		for (int i = 0; i < AmenitiesManager.instance.amenitiesType.Length; i++)
		{
			string key = this.amenitiesType[i];
			this.amenities_values_display[key] = this.amenities_values[key].ToString() + "/" + this.amenitiesCap[i].ToString();
		}
		this.totalAmenitiesValueDisplay = this.totalAmenitiesValue.ToString() + "/" + AMENITIES_CAP.ToString();
		for (int j = 0; j < AmenitiesManager.instance.amenitiesType.Length; j++)
		{
			string key2 = this.amenitiesType[j];
			this.past_amenities_values_display[key2] = this.past_amenities_values[key2].ToString() + "/" + this.amenitiesCap[j].ToString();
		}
		this.pastTotalAmenitiesValueDisplay = this.pastTotalAmenitiesValue.ToString() + "/" + AMENITIES_CAP.ToString();
	}

	/// <summary>
	/// Returns every GameItem found under the ship that carries the "amenities_storage" tag, in
	/// reverse of the order GraphUtils returned them.
	/// </summary>
	private List<GameItem> GetAllAmenitiesStorage()
	{
		List<GameItem> list = GraphUtils.FindAllChildrenType<GameItem>(GameMaster.current.shipManager.ship, null, null);
		List<GameItem> list2 = new List<GameItem>();
		for (int i = list.Count - 1; i >= 0; i--)
		{
			if (list[i].IsTag("amenities_storage"))
			{
				list2.Add(list[i]);
			}
		}
		return list2;
	}

	/// <summary>
	/// Flattens the GameItems found under each storage into one list. The amenity tags are checked
	/// later, so this list may hold items that give no points.
	/// </summary>
	private List<GameItem> GetAllAmenitiesItems(List<GameItem> amenityStorage)
	{
		List<GameItem> list = new List<GameItem>();
		for (int i = amenityStorage.Count - 1; i >= 0; i--)
		{
			list.AddRange(GraphUtils.FindAllChildrenType<GameItem>(amenityStorage[i], null, null));
		}
		return list;
	}

	/// <summary>
	/// Recomputes all per-type values and the total from the given items. It calls Reset first,
	/// because without it the values would add onto the previous pass and duplicateTracker would
	/// make every item look already counted.
	/// </summary>
	private int ComputeAmenitiesValue(List<GameItem> list)
	{
		int num = 0;
		this.Reset();
		foreach (GameItem gameItem in list)
		{
			for (int i = 0; i < AmenitiesManager.instance.amenitiesType.Length; i++)
			{
				// Once an item's identifier is recorded it is skipped for every later type and
				// later item. An item tagged for several types counts only toward the first one in
				// array order, and a second item with the same identifier adds nothing.
				if (gameItem.IsTag(this.amenitiesTags[i]) && !this.duplicateTracker.ContainsKey(gameItem.identifier))
				{
					string key = this.amenitiesType[i];
					this.amenities_values[key] += gameItem.GetTagReadonly("amenities").valueInt;
					// The clamp is applied after each addition. With the hygiene cap of 20, items
					// worth 15 and 10 give 15 and then 25, which is cut to 20.
					if (this.amenities_values[key] > this.amenitiesCap[i])
					{
						this.amenities_values[key] = this.amenitiesCap[i];
					}
					this.duplicateTracker[gameItem.identifier] = 1;
				}
			}
		}
		// The total is the plain sum of the clamped per-type values and is not clamped to
		// AMENITIES_CAP. With every type at its cap the sum is 150, and GetScore gives the same
		// label to any total of 100 or more.
		for (int j = 0; j < AmenitiesManager.instance.amenitiesType.Length; j++)
		{
			string key2 = this.amenitiesType[j];
			num += this.amenities_values[key2];
		}
		this.totalAmenitiesValue = num;
		return num;
	}

	/// <summary>
	/// Lowers "amenities_use" by one on each item tagged "amenities" and destroys the item when the
	/// count reaches zero or below. An item with one use left is counted this turn and then
	/// removed.
	/// </summary>
	private void UpdateUse(List<GameItem> list)
	{
		for (int i = list.Count - 1; i >= 0; i--)
		{
			if (list[i].IsTag("amenities"))
			{
				int num = list[i].GetTagReadonly("amenities_use").valueInt - 1;
				list[i].GetTagReadonly("amenities_use").valueInt = num;
				if (num <= 0)
				{
					list[i].Destroy();
				}
			}
		}
	}

	/// <summary>
	/// Maps a total to a label through descending thresholds, taking the first threshold the total
	/// meets. For example, 74 gives "Good" and 20 gives "Terrible".
	/// </summary>
	private string GetScore(int amenities)
	{
		if (amenities >= 100)
		{
			return "Utopic Living Condition";
		}
		if (amenities >= 90)
		{
			return "Luxurious Living Condition";
		}
		if (amenities >= 75)
		{
			return "Excellent Living Condition";
		}
		if (amenities >= 60)
		{
			return "Good Living Condition";
		}
		if (amenities >= 40)
		{
			return "Bad Living Condition";
		}
		if (amenities >= 20)
		{
			return "Terrible Living Condition";
		}
		return "Unbearable Living Condition";
	}

	/// <summary>
	/// Matches the exact, case-sensitive tag string and returns "Error" for anything else. A null
	/// tag throws, because Equals is called on it.
	/// </summary>
	public static string ConvertTagToDisplay(string tag)
	{
		if (tag.Equals("amenities_hygene"))
		{
			return "Hygene Amenities";
		}
		if (tag.Equals("amenities_substance"))
		{
			return "Substance Amenities";
		}
		if (tag.Equals("amenities_nutrition"))
		{
			return "Nutrition Amenities";
		}
		if (tag.Equals("amenities_medical"))
		{
			return "Medical Amenities";
		}
		if (tag.Equals("amenities_entertrainment"))
		{
			return "Entertrainment Amenities";
		}
		if (tag.Equals("amenities_wellbeing"))
		{
			return "Well Being Amenities";
		}
		return "Error";
	}

	/// <summary>
	/// Builds the report from the display strings, which start out empty. If UpdateDisplay has not
	/// run since the last count, the report shows stale or blank values, while the score lines are
	/// computed from the raw totals.
	/// </summary>
	public RichTextBuilder GetAmenitiesRichText()
	{
		RichTextBuilder richTextBuilder = new RichTextBuilder(AMENITIES_CAP);
		richTextBuilder.AddLine("Expected Amenities:", true, RenderHandler.ColorPalette.None, true, false, true, false, RenderHandler.ColorPalette.None, RenderHandler.ColorPalette.None, RenderHandler.ColorPalette.None);
		for (int i = 0; i < AmenitiesManager.instance.amenitiesType.Length; i++)
		{
			string key = this.amenitiesType[i];
			richTextBuilder.AddLine(string.Concat(new string[]
			{
				this.amenitiesTypeDisplay[i],
				this.amenitiesDisplaySpacer[i],
				" : ",
				this.amenities_values_display[key]
			}), true, RenderHandler.ColorPalette.None, false, false, false, false, RenderHandler.ColorPalette.None, RenderHandler.ColorPalette.None, RenderHandler.ColorPalette.None);
		}
		richTextBuilder.AddLine("Total Amenities : " + this.totalAmenitiesValueDisplay, true, RenderHandler.ColorPalette.None, true, false, false, false, RenderHandler.ColorPalette.None, RenderHandler.ColorPalette.None, RenderHandler.ColorPalette.None);
		richTextBuilder.AddLine("Predicted Score : " + this.GetScore(this.totalAmenitiesValue), true, RenderHandler.ColorPalette.None, false, false, false, false, RenderHandler.ColorPalette.None, RenderHandler.ColorPalette.None, RenderHandler.ColorPalette.None);
		richTextBuilder.AddLine(" ", true, RenderHandler.ColorPalette.None, false, false, false, false, RenderHandler.ColorPalette.None, RenderHandler.ColorPalette.None, RenderHandler.ColorPalette.None);
		richTextBuilder.AddLine("Last Turn Amenities:", true, RenderHandler.ColorPalette.None, true, false, true, false, RenderHandler.ColorPalette.None, RenderHandler.ColorPalette.None, RenderHandler.ColorPalette.None);
		for (int j = 0; j < AmenitiesManager.instance.amenitiesType.Length; j++)
		{
			string key2 = this.amenitiesType[j];
			richTextBuilder.AddLine(string.Concat(new string[]
			{
				this.amenitiesTypeDisplay[j],
				this.amenitiesDisplaySpacer[j],
				" : ",
				this.past_amenities_values_display[key2]
			}), true, RenderHandler.ColorPalette.None, false, false, false, false, RenderHandler.ColorPalette.None, RenderHandler.ColorPalette.None, RenderHandler.ColorPalette.None);
		}
		richTextBuilder.AddLine("Total Amenities : " + this.pastTotalAmenitiesValueDisplay, true, RenderHandler.ColorPalette.None, true, false, false, false, RenderHandler.ColorPalette.None, RenderHandler.ColorPalette.None, RenderHandler.ColorPalette.None);
		richTextBuilder.AddLine("Score : " + this.GetScore(this.pastTotalAmenitiesValue), true, RenderHandler.ColorPalette.None, false, false, false, false, RenderHandler.ColorPalette.None, RenderHandler.ColorPalette.None, RenderHandler.ColorPalette.None);
		return richTextBuilder;
	}

	/// <summary>
	/// Estimates the points an item has left as points times remaining uses divided by two, using
	/// integer division. For example, 5 points with 3 uses gives 15 / 2 = 7.
	/// </summary>
	public static int GetAmenitiesItemValue(GameItem item)
	{
		if (item.IsTag("amenities"))
		{
			return item.GetTagReadonly("amenities").valueInt * item.GetTagReadonly("amenities_use").valueInt / 2;
		}
		return 0;
	}

	/// <summary>
	/// Per-type caps that limit each type's contribution in ComputeAmenitiesValue; amenitiesCap
	/// lists them in type order.
	/// </summary>
	private const int HYGENE_CAP = 20;

	private const int SUBSTANCE_CAP = 50;

	private const int NUTRITION_CAP = 30;

	private const int MEDICAL_CAP = 30;

	private const int ENTERTRAINMENT_CAP = 10;

	private const int WELLBEING_CAP = 10;

	/// <summary>
	/// Used as the denominator of the total in the display strings.
	/// </summary>
	private const int AMENITIES_CAP = 100;

	public const string AMENITIES_HYGENE_TAG = "amenities_hygene";

	public const string AMENITIES_SUBSTANCE_TAG = "amenities_substance";

	public const string AMENITIES_NUTRITION_TAG = "amenities_nutrition";

	public const string AMENITIES_MEDICAL_TAG = "amenities_medical";

	public const string AMENITIES_ENTERTRAINMENT_TAG = "amenities_entertrainment";

	public const string AMENITIES_WELLBEING_TAG = "amenities_wellbeing";

	private Dictionary<string, int> amenities_values;

	private Dictionary<string, string> amenities_values_display;

	private Dictionary<string, int> past_amenities_values;

	private Dictionary<string, string> past_amenities_values_display;

	/// <summary>
	/// Maps each counted item identifier to 1 so that no identifier is counted twice in one pass.
	/// It is replaced on each Reset.
	/// </summary>
	private Dictionary<string, int> duplicateTracker;

	private int totalAmenitiesValue;

	private string totalAmenitiesValueDisplay;

	private int pastTotalAmenitiesValue;

	private string pastTotalAmenitiesValueDisplay;

	/// <summary>
	/// Dictionary keys. They share their order with every array below, so index i refers to the
	/// same amenity everywhere.
	/// </summary>
	private string[] amenitiesType = new string[]
	{
		"hygene",
		"substance",
		"nutrition",
		"medical",
		"entertrainment",
		"wellbeing"
	};

	private string[] amenitiesTypeDisplay = new string[]
	{
		"Hygene",
		"Substance",
		"Nutrition",
		"Medical",
		"Entertrainment",
		"Wellbeing"
	};

	/// <summary>
	/// Pads each label to 15 characters so the colons line up; for example, "Hygene" has 6
	/// characters and 9 spaces are added.
	/// </summary>
	private string[] amenitiesDisplaySpacer = new string[]
	{
		"         ",
		"      ",
		"      ",
		"        ",
		" ",
		"      "
	};

	private string[] amenitiesTags = new string[]
	{
		"amenities_hygene",
		"amenities_substance",
		"amenities_nutrition",
		"amenities_medical",
		"amenities_entertrainment",
		"amenities_wellbeing"
	};

	private int[] amenitiesCap = new int[]
	{
		HYGENE_CAP,
		SUBSTANCE_CAP,
		NUTRITION_CAP,
		MEDICAL_CAP,
		ENTERTRAINMENT_CAP,
		WELLBEING_CAP
	};

	/// <summary>
	/// Built by the Instance getter, which locks on padlock while creating it.
	/// </summary>
	private static AmenitiesManager instance = null;

	private static readonly object padlock = new object();
}
