/*
 * Unity UI controllers for a shop game's panels: a recipe picker that stores the chosen recipe in
 * a tag on a machine item, a scanner panel that shows an item's liquid mix, effects and label
 * status and redraws itself every second while open, a customer forecast panel built from showcase
 * predictions, a token shop that mirrors stock and prices from store data, and a debug overlay
 * that flips ownership of the item under the cursor. The four panel managers each keep a static
 * Instance set in Awake, and a duplicate removes its own component. Each panel is shown by
 * activating a GameObject and refilling TextMeshPro fields from helper classes. The scanner's
 * refresh loop ends on its own once its panel is inactive.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using TMPro;
using UnityEngine.UI;







/// <summary>
/// Lists every chemistry recipe as a clickable row and writes the picked recipe into the machine
/// item that opened the panel.
/// </summary>
public class ChemFinisherUIManager : MonoBehaviour {
	public static ChemFinisherUIManager Instance { get; private set; }

	public GameObject UIPanel;
	public GameObject LayoutGroup;
	public GameObject ChemFinishElementPrefab;

	/// <summary>
	/// OnChemRecipeSelected writes into whichever item was passed to the most recent OpenUI call.
	/// </summary>
	public GameItem currentItem;


	/// <summary>
	/// A duplicate destroys only this component, not its GameObject, so the first registered
	/// manager stays the one reached through Instance.
	/// </summary>
	private void Awake() {
		if (Instance != null && Instance != this) {
			Destroy(this);
			return;
		}
		Instance = this;
	}

	private void Start() {

	}

	private void Update() {

	}

	public void OpenUI(GameItem chemFinisherMachine) {

		UIPanel.gameObject.SetActive(true);
		EmporiumAudioPlayer.Instance.audioButton1.Play();
		currentItem = chemFinisherMachine;

		// Clears rows left from the previous opening so each recipe appears once. Unity's Destroy
		// takes effect at the end of the frame, so the index walk still sees every child.
		for (int i = LayoutGroup.transform.childCount - 1; i >= 0; i--) {
			Destroy(LayoutGroup.transform.GetChild(i).gameObject);
		}
		foreach (var chemFinisherRecipe in ChemFinisherRecipe.chemFinisherRecipes) {
			GameObject instance = Instantiate(ChemFinishElementPrefab, LayoutGroup.transform);
			ChemFinishElement element = instance.GetComponent<ChemFinishElement>();
			element.identifier = chemFinisherRecipe.identifier;
			element.displayTMP.text = chemFinisherRecipe.displayName;
			// The stored volume is divided by 1000 and printed with two decimals, so 2500 shows as
			// 2.50.
			element.volumeTMP.text = LocHelper.GetLocalizedMechanic("mech_chem_required_volume", (chemFinisherRecipe.requiredVolume / 1000f).ToString("F2"));
			// Recipes that don't need a dry input leave this line empty rather than hiding the
			// field.
			element.dryTMP.text = chemFinisherRecipe.isRequireDry ? LocHelper.GetLocalizedMechanic("mech_chem_no_wet") : "";
		}

		// Scroll is reset only when the layout group really is the ScrollRect content; stopping
		// motion first keeps leftover inertia from moving the list after the position is set.
		ScrollRect scrollRect = LayoutGroup.GetComponentInParent<ScrollRect>(true);
		if(scrollRect != null && scrollRect.content == LayoutGroup.transform) {
			scrollRect.StopMovement();
			RectTransform rect = (RectTransform)LayoutGroup.transform;
			rect.anchoredPosition = new Vector2(rect.anchoredPosition.x, 0);
		}
	}

	public void HideUI() {
		UIPanel.gameObject.SetActive(false);
		EmporiumAudioPlayer.Instance.audioButton1.Play();
	}

	public void OnChemRecipeSelected(string identifier) {
		Debug.Log("Selected Chem Recipe: " + identifier);
		// The recipe identifier is stored as a string in SELECTED_CHEM_ID_TAG, which is enabled at
		// the same time.
		currentItem.ModifyTag("SELECTED_CHEM_ID_TAG", delegate (TagState state)
		{
			state.Enable().SetString(identifier);
		}, false);

	}

}





/// <summary>
/// Shows a scanned item's liquid breakdown, detected effects and tested versus labeled state, and
/// offers Confront and Match actions through separate water and chemical paths.
/// </summary>
public class ChemScannerUIManager : MonoBehaviour {

	public static ChemScannerUIManager Instance { get; private set; }

	public Button confrontButton;
	public Button matchButton;
	public GameObject panel;
	public TextMeshProUGUI productNameTMP;

	public TextMeshProUGUI testedTMP;
	public TextMeshProUGUI labelTMP;
	public TextMeshProUGUI contaminantTMP;
	public TextMeshProUGUI totalVolumeTMP;

	/// <summary>
	/// Set by Open and cleared by Close; RefreshUI blanks every field while it is null.
	/// </summary>
	public GameItem currentScannedItem;

	/// <summary>
	/// Handle of the running refresh loop, kept so Close can stop it.
	/// </summary>
	public Coroutine coroutine;

	public ChemScannerEffect euphoriaEffect;
	public ChemScannerEffect toxicityEffect;
	public ChemScannerEffect synaprestEffect;
	public ChemScannerEffect birthControlEffect;



	private void Awake() {
		if (Instance != null && Instance != this) {
			Destroy(this);
			return;
		}
		Instance = this;
	}

	private void Start() {

	}

	private void Update() {

	}

	/// <summary>
	/// The panel state is checked again after each one-second wait, so the loop ends within a
	/// second of the panel being hidden by any code, not only by Close.
	/// </summary>
	private IEnumerator CallFunctionWhileCondition() {
		while (ConditionMet()) {
			RefreshUI();
			yield return new WaitForSeconds(1f);
		}
	}



	private bool ConditionMet() {
		return panel.activeSelf;
	}

	/// <summary>
	/// A null item leaves the panel untouched. RefreshUI runs once before the loop starts so the
	/// panel isn't blank for the first second.
	/// </summary>
	public void Open(GameItem scanner, GameItem water) {
		if (water != null) {
			panel.SetActive(true);
			PaperPanelFocusStamp.BumpPanel(panel);
			currentScannedItem = water;

			RefreshUI();
			coroutine = StartCoroutine(CallFunctionWhileCondition());

			EmporiumAudioPlayer.Instance.audioButton2.Play();
		}
	}


	public void RefreshUI() {

		if (currentScannedItem == null) {
			testedTMP.text = "";
			labelTMP.text = "";
			contaminantTMP.text = "";
			totalVolumeTMP.text = "";
			matchButton.gameObject.SetActive(false);
			matchButton.gameObject.SetActive(false);
			euphoriaEffect.gameObject.SetActive(false);
			toxicityEffect.gameObject.SetActive(false);
			synaprestEffect.gameObject.SetActive(false);
			birthControlEffect.gameObject.SetActive(false);
			return;
		}

		// All effect rows are hidden first and only those that apply are shown again, so rows from
		// a previously scanned item don't linger.
		productNameTMP.text = currentScannedItem.name;
		euphoriaEffect.gameObject.SetActive(false);
		toxicityEffect.gameObject.SetActive(false);
		synaprestEffect.gameObject.SetActive(false);
		birthControlEffect.gameObject.SetActive(false);

		// The CHEM_ITEM_TAG decides which rules set the buttons and the tested and labeled texts.
		if (currentScannedItem.IsTag("CHEM_ITEM_TAG")) {
			RefreshChemMode();
		}
		else {
			RefreshWaterMode();
		}

		// The sum of every liquid's amount gives the total. With 300 of one liquid and 100 of
		// another, the lines read 75.00% and 25.00%.
		int sum = 0;
		foreach (var liquid in Liquid.Liquids) {
			sum += currentScannedItem.GetTagReadonly(liquid.currentPart).GetInt();
		}
		contaminantTMP.text = "";
		for (int i = 0; i < Liquid.Liquids.Count; i++) {
			int value = currentScannedItem.GetTagReadonly(Liquid.Liquids[i].currentPart).GetInt();
			// Only amounts above zero are listed, which also means sum is positive whenever a
			// percentage is computed.
			if (value > 0) {
				string name = Liquid.Liquids[i].displayName;
				float percentage = (float)value / sum * 100f;
				contaminantTMP.text += $"{name}: {WaterScannerUIManager.FormatAmount(value)} ({percentage:F2}%)\n";
			}
		}
		// The total line stays empty for an item holding no liquid.
		totalVolumeTMP.text = sum > 0 ? LocHelper.GetLocalizedMechanic("mech_scanner_total_volume", WaterScannerUIManager.FormatAmount(sum)) : "";

		//effect
		if (ChemicalFeedbackHelper.IsLethal(currentScannedItem)) {
			toxicityEffect.gameObject.SetActive(true);
			toxicityEffect.effectTMP.text = LocHelper.GetLocalizedMechanic("mech_scanner_toxicity_lethal") + " (x" + ChemicalFeedbackHelper.GetLethalDose(currentScannedItem) + ")";
		}else if(ChemicalFeedbackHelper.IsToxic(currentScannedItem)) { 
			toxicityEffect.gameObject.SetActive(true);
			toxicityEffect.effectTMP.text = LocHelper.GetLocalizedMechanic("mech_scanner_toxicity_toxic");
		}

		if (ChemicalFeedbackHelper.IsNarcotic(currentScannedItem)) {
			// Levels 1 to 4 pick the weak, mild, strong or extreme text; any other level leaves
			// the euphoria row hidden.
			int strength = ChemicalFeedbackHelper.GetEuphoriaLevel(currentScannedItem);
			if (strength == 1) {
				euphoriaEffect.gameObject.SetActive(true);
				euphoriaEffect.effectTMP.text = LocHelper.GetLocalizedMechanic("mech_scanner_euphoria_weak");
			} else if (strength == 2) {
				euphoriaEffect.gameObject.SetActive(true);
				euphoriaEffect.effectTMP.text = LocHelper.GetLocalizedMechanic("mech_scanner_euphoria_mild");
			} else if (strength == 3) {
				euphoriaEffect.gameObject.SetActive(true);
				euphoriaEffect.effectTMP.text = LocHelper.GetLocalizedMechanic("mech_scanner_euphoria_strong");
			} else if (strength == 4) {
				euphoriaEffect.gameObject.SetActive(true);
				euphoriaEffect.effectTMP.text = LocHelper.GetLocalizedMechanic("mech_scanner_euphoria_extreme");
			}
		}

		if (ChemicalFeedbackHelper.IsSynaprest(currentScannedItem)) {
			synaprestEffect.gameObject.SetActive(true);
			synaprestEffect.effectTMP.text = LocHelper.GetLocalizedMechanic("mech_scanner_anti_addiction");
		}

		if(ChemicalFeedbackHelper.IsBirthControl(currentScannedItem)) {
			birthControlEffect.gameObject.SetActive(true);
			birthControlEffect.effectTMP.text = LocHelper.GetLocalizedMechanic("mech_scanner_contraceptive");
		}

	}
	/// <summary>
	/// Buttons follow CanConfrontChem and CanMatchChem; tested and labeled texts are filled only
	/// for items carrying CHEMICAL_PRODUCT_TAG.
	/// </summary>
	public void RefreshChemMode() {

		if (CanConfrontChem(currentScannedItem)) {
			confrontButton.gameObject.SetActive(true);
		} else {
			confrontButton.gameObject.SetActive(false);
		}

		if (CanMatchChem(currentScannedItem)) {
			matchButton.gameObject.SetActive(true);
		} else {
			matchButton.gameObject.SetActive(false);
		}

		if (currentScannedItem.IsTag("CHEMICAL_PRODUCT_TAG")) {
			double purity = currentScannedItem.GetTagReadonly("CHEMICAL_PRODUCT_PURITY_TAG").GetDouble();
			// The tested text shows the real purity and the real condition of the purity feature,
			// while the label text shows its fake condition, so a mismatch is visible side by
			// side.
			testedTMP.text = LocHelper.GetLocalizedMechanic("mech_tooltip_tested") + "\n" + WaterFeatureHelper.FormatPurityPercentageFromDouble(purity) + "\n" + currentScannedItem.FindItemFeatureByCategory("CATEGORY_CHEMICAL_PURITY").realCondition.display;
			labelTMP.text = LocHelper.GetLocalizedMechanic("mech_tooltip_labeled") + "\n" + currentScannedItem.FindItemFeatureByCategory("CATEGORY_CHEMICAL_PURITY").fakeCondition.display;
		} else {
			testedTMP.text = "";
			labelTMP.text = "";
		}

	}

	/// <summary>
	/// Texts are filled from the water helpers first and then blanked for an empty container, which
	/// also hides Match while leaving Confront as CanConfront set it.
	/// </summary>
	public void RefreshWaterMode() {

		if (WaterScannerUIManager.CanConfront(currentScannedItem)) {
			confrontButton.gameObject.SetActive(true);
		} else {
			confrontButton.gameObject.SetActive(false);
		}

		if (WaterScannerUIManager.CanMatch(currentScannedItem)) {
			matchButton.gameObject.SetActive(true);
		} else {
			matchButton.gameObject.SetActive(false);
		}

		testedTMP.text = WaterScannerUIManager.GetTestedString(currentScannedItem);
		labelTMP.text = WaterScannerUIManager.GetLabeledString(currentScannedItem);

		if (WaterHelper.IsEmpty(currentScannedItem)) {
			testedTMP.text = "";
			labelTMP.text = "";
			contaminantTMP.text = "";
			matchButton.gameObject.SetActive(false);
			return;
		}
	}

	public void OnConfront() {
		if (currentScannedItem == null) return;

		if (InspectionUIManager.IsConfrontLocked()) {
			return;
		}

		// Water needs both the container tag and a fresh CanConfront check; the chemical path
		// relies on the button's visibility, set by CanConfrontChem during refresh.
		if (currentScannedItem.IsTag("LIQUID_CONTAINER_TAG") && WaterScannerUIManager.CanConfront(currentScannedItem)) {
			WaterScannerUIManager.ConfrontWater(currentScannedItem, confrontButton);
		}else if (currentScannedItem.IsTag("CHEM_ITEM_TAG")) {
			ConFrontChem(currentScannedItem, confrontButton);
		}
	}

	/// <summary>
	/// The item is marked as confronted only when the expose dialogue actually starts; if
	/// StartDialogue refuses, the button stays and nothing changes.
	/// </summary>
	public static void ConFrontChem(GameItem associatedItem, Button confrontButton) {
		ItemFeature chemicalFeature = ChemicalProductHelper.GetChemicalFeature(associatedItem);

		if(!DialogUIManager.Instance.StartDialogue(chemicalFeature.GetExposeDialog(), false)) { 
			return;
		}

		InspectableHelper.OnConfrontSuccess(associatedItem);

		confrontButton.gameObject.SetActive(false);
	}

	/// <summary>
	/// Confront is offered only when a chemical feature exists, confronting isn't locked, the
	/// feature can be exposed, the player doesn't own the item, and it is neither already exposed
	/// nor already matching.
	/// </summary>
	public static bool CanConfrontChem(GameItem associatedItem) {
		ItemFeature chemicalFeature = ChemicalProductHelper.GetChemicalFeature(associatedItem);
		if (chemicalFeature == null) {
			return false;
		}

		if (InspectionUIManager.IsConfrontLocked()) {
			return false;
		}

		if (!chemicalFeature.CanExposeFeature()) {
			return false;
		}

		if (GeneralHelper.IsItemOwned(associatedItem)) {
			return false;
		}

		if (chemicalFeature.IsExposed()) {
			return false;
		}

		if (chemicalFeature.IsFeatureMatch()) {
			return false;
		}

		return true;
	}



	/// <summary>
	/// Match is offered only when the real and fake condition identifiers differ, that is, when the
	/// label disagrees with the contents.
	/// </summary>
	public bool CanMatchChem(GameItem chemItem) {

		ItemFeature chemicalFeature = ChemicalProductHelper.GetChemicalFeature(chemItem);
		if (chemicalFeature == null) {
			return false;
		}

		if (chemicalFeature.realCondition.identifier.Equals(chemicalFeature.fakeCondition.identifier)) {
			return false;
		}
		
		return true;
	}



	public void OnMatch() {
		if (currentScannedItem == null) return;

		if (currentScannedItem.IsTag("LIQUID_CONTAINER_TAG") && WaterScannerUIManager.CanMatch(currentScannedItem)) {
			WaterScannerUIManager.MatchWaterLabel(currentScannedItem, matchButton, labelTMP, testedTMP);
        } else if (currentScannedItem.IsTag("CHEM_ITEM_TAG")) {
			MatchChemLabel(currentScannedItem, matchButton, labelTMP, testedTMP);
		}
	}


	/// <summary>
	/// Clearing the item after stopping the loop leaves RefreshUI with nothing to show until the
	/// next Open.
	/// </summary>
	public void Close() {
		panel.SetActive(false);
		EmporiumAudioPlayer.Instance.audioButton4.Play();
		StopCoroutine(coroutine);
		currentScannedItem = null;
	}

	/// <summary>
	/// Exposes the chemical feature, grades the product, then copies the tested text into the label
	/// field.
	/// </summary>
	public static void MatchChemLabel(GameItem chemContainer, Button matchButton, TextMeshProUGUI labelTMP, TextMeshProUGUI testedTMP) {

		ChemicalProductHelper.GetChemicalFeature(chemContainer).ExposeFeature(true, false);

		//grade:
		ChemicalProductHelper.GradeProduct(chemContainer);

		matchButton.gameObject.SetActive(false);
		//labelTMP label
		labelTMP.text = testedTMP.text;
		// Every bracketed segment, such as [abc], is replaced with the localized labeled heading,
		// so the copied text reads as a label rather than a test result.
		labelTMP.text = Regex.Replace(labelTMP.text, @"\[[^\]]*\]", LocHelper.GetLocalizedMechanic("mech_tooltip_labeled"));

		EmporiumAudioPlayer.Instance.audioLabeler.Play();
	}

}





/// <summary>
/// Builds a forecast of upcoming customers: merchandise buyers from display case types and the
/// discerning shopper, then normal customers from showcase predictions.
/// </summary>
public class ClienteleUIManager : MonoBehaviour {

	public static ClienteleUIManager Instance { get; private set; }

	public GameObject panel;
	public TextMeshProUGUI merchandiseCustomerTMP;
	public TextMeshProUGUI normalCustomerTitleTMP;
	public TextMeshProUGUI normalCustomerTMP;

	private void Awake() {
		if (Instance != null && Instance != this) {
			Destroy(this);
			return;
		}
		Instance = this;
	}

	private void Start() {

	}

	private void Update() {

	}

	public void ToggleUI() {
		if (panel.activeSelf) {
			CloseUI();
		}
		else {
			OpenUI();
		}
	}

	public void OpenUI() {
		panel.SetActive(true);
		EmporiumAudioPlayer.Instance.audioButton1.Play();
		RefreshUI();

		// The tutorial is notified on every opening, not only the first.
		TutorialUIManager.Instance.OnClienteleUIOpened();
	}

	public void CloseUI() {
		panel.SetActive(false);
		EmporiumAudioPlayer.Instance.audioButton1.Play();
	}

	public void RefreshUI() {
		// Returns early while hidden, so other code can call this at any time without cost.
		if (!panel.activeSelf) {
			return;
		}

		StringBuilder merchandiseCustomerSB = new StringBuilder();
		List<string> displayCaseTypes = ShowcaseHelper.GetDisplayCaseType();
		int discerningShopperChance = ShowcaseHelper.GetDiscerningShopperChance();
		int discerningShopperCooldown = ShowcaseHelper.GetDiscerningShopperCooldownOpenings();

		// The placeholder shows only when there are no case types and both the shopper chance and
		// cooldown are zero.
		if (displayCaseTypes.Count == 0 && discerningShopperChance == 0 && discerningShopperCooldown == 0) {
			merchandiseCustomerTMP.text = LocHelper.GetLocalizedUI("ui_clientele_no_merch_detected");
		} else {
			foreach (string type in displayCaseTypes) {
				merchandiseCustomerSB.Append($"- {LocHelper.GetLocalizedUI("ui_clientele_buyer") + " (" + TypeHelper.GetTypeDisplayName(type) + ")"}").Append('\n');
			}

			string discerningShopperDisplayName = $"{StoreClientListDict.GetClientDisplayName("ulDiscerningShopper") + " (" + TypeHelper.GetTypeDisplayName("LUXURY_ITEM") + ")"}";
			// A cooldown outranks the chance, so the shopper line shows either the remaining
			// openings or the percentage, never both, and nothing when both are zero.
			if (discerningShopperCooldown > 0) {
				merchandiseCustomerSB.Append("- ").Append(LocHelper.GetLocalizedMechanic("mech_service_cooldown", discerningShopperDisplayName, discerningShopperCooldown)).Append('\n');
			} else if (discerningShopperChance > 0) {
				merchandiseCustomerSB.Append("- ").Append($"{discerningShopperDisplayName} ({discerningShopperChance}%)").Append('\n');
			}
			merchandiseCustomerTMP.text = merchandiseCustomerSB.ToString();
		}

		// The appended link tag with an info sprite lets the title carry a tooltip.
		normalCustomerTitleTMP.text = LocHelper.GetLocalizedUI("ui_clientele_random", PlayerStore.Instance.storeClientManager.GetNormalCustomerCount()) + " <link=\"ui_clientele_normal_tooltip\"><sprite name=\"info\" tint=1></link>";


		StringBuilder normalCustomerSB = new StringBuilder();
		List<(string, int, string)> displayPredictions = ShowcaseHelper.GetDisplayCasePrediction();
		// Without predictions, one generic line is written per normal customer, so a count of 3
		// gives three lines.
		if (displayPredictions.Count == 0) {
			int normalCustomerCount = PlayerStore.Instance.storeClientManager.GetNormalCustomerCount();
			for (int i = 0; i < normalCustomerCount; i++) {
				normalCustomerSB.Append("- ").Append(LocHelper.GetLocalizedUI("ui_clientele_random_customer")).Append('\n');
			}
		} else {
			List<GameItem> showcaseItems = EmporiumEntry.Instance.showcaseElement.childItems;
			foreach ((string normalType, int percentage, string itemId) in displayPredictions) {

				// Each prediction is tied to the first showcase item whose identifier equals the
				// predicted id.
				GameItem displayCaseItem = showcaseItems.Find(item => item.identifier.Equals(itemId));

				// Three forms: a bare client type when no showcase item matches, item plus client
				// type for ordinary items, and item plus the type being sought for special seller
				// items.
				if (displayCaseItem == null) {
					normalCustomerSB.Append("- ").Append($"{StoreClientListDict.GetClientDisplayName(normalType)}").Append($" ({percentage}%{ShowcaseHelper.GetChanceSuffix(normalType)})").Append('\n');
				} else if (!displayCaseItem.IsTag("SHOWCASE_SPECIAL_ITEM_TAG")) {
					normalCustomerSB.Append("- ").Append($"{GeneralHelper.GetDisplayNameFromID(itemId) + ": " + StoreClientListDict.GetClientDisplayName(normalType)}").Append($" ({percentage}%{ShowcaseHelper.GetChanceSuffix(normalType)})").Append('\n');
				} else {
					string seekingType = displayCaseItem.GetTagReadonly("SHOWCASE_SPECIAL_ITEM_TAG").GetString();
					normalCustomerSB.Append("- ").Append($"{GeneralHelper.GetDisplayNameFromID(itemId) + ": " + LocHelper.GetLocalizedUI("ui_clientele_seller") + " (" + TypeHelper.GetTypeDisplayName(seekingType) + ")"}").Append($" ({percentage}%{ShowcaseHelper.GetChanceSuffix(normalType)})").Append('\n');
				}
			}
		}

		normalCustomerTMP.text = normalCustomerSB.ToString();
	}
}




/// <summary>
/// Token shop panel that shows stock and prices per registered element, the redeemed credit
/// balance, and offers bulk redemption of stamps and winning lottery items.
/// </summary>
public class CommissaryUIManager : MonoBehaviour {

	public static CommissaryUIManager Instance { get; private set; }

	public TextMeshProUGUI redeemedCredit;
	public GameObject panel;

	/// <summary>
	/// Created in Start and filled by RegisterElement; RefreshUI writes stock and price into each
	/// entry.
	/// </summary>
	private List<CommissaryElement> commissaryElements;
	public GameObject elementParent;

	private void Awake() {
		if (Instance != null && Instance != this) {
			Destroy(this);
			return;
		}
		Instance = this;
	}

	private void Start() {
		commissaryElements = new List<CommissaryElement>();
	}

	private void Update() {

	}

	public void RegisterElement(CommissaryElement element) {
		commissaryElements.Add(element);
		RefreshUI();
	}

	public void OpenUI() {
		panel.SetActive(true);
		RefreshUI();
		EmporiumAudioPlayer.Instance.audioButton1.Play();
	}


	public void CloseUI() {
		panel.SetActive(false);
		EmporiumAudioPlayer.Instance.audioButton2.Play();
	}

	public void RefreshUI() {

		//sync commissary elements
		foreach (var element in commissaryElements) {
			element.stock.text = LocHelper.GetLocalizedMechanic("mech_commissary_in_stock", PlayerStore.Instance.commissaryData.GetStock(element.id));
			element.price.text = LocHelper.GetLocalizedMechanic("mech_commissary_token", PlayerStore.Instance.commissaryData.GetItemData(element.id).price);
		}

		redeemedCredit.text = LocHelper.GetLocalizedMechanic("mech_commissary_token", PlayerStore.Instance.commissaryData.redeemedCredit);

	}

	/// <summary>
	/// Buying needs credit at least equal to the price and stock above zero; with 5 credit and a
	/// price of 5 the credit check passes.
	/// </summary>
	public static bool CanBuy(string id) {
		if (PlayerStore.Instance.commissaryData.redeemedCredit < CommissaryData.GetItemDataStatic(id).price) {
			return false;
		}
		if(CommissaryData.GetItemDataStatic(id).StockCount <= 0) {
			return false;
		}
		return true;
	}

	public void OnRedeemAllButtonClick() {

		CommissaryData.RedeemAllStampInInventory();
		RefreshUI();

	}

	public void OnRedeemAllLottery() {
		int credit = 0;
		// ToList takes a snapshot first, so destroying items inside the loop doesn't change the
		// sequence being walked.
		EmporiumEntry.Instance.GetAllOwnedItems(false, true).ToList().ForEach(item =>
		{
			if (item.IsTag("LOTTERY_IS_WINNING_TAG")) {
				// The value is truncated to int per item, so 12.9 adds 12. The winnings go to cash
				// through ModCash, not to commissary credit.
				credit += (int)item.unitValue;
				item.Destroy();
			}
		});
		PlayerStore.Instance.ModCash(credit, true);
		// The notice is shown even when nothing was redeemed, reporting 0.
		ReputationUIManager.Instance.Notify(LocHelper.GetLocalizedMechanic("mech_commissary_lottery_redeemed", credit), "default");
	}
}







/// <summary>
/// Debug overlay that follows the cursor, shows whether the hovered item is owned, flips ownership
/// on left-click and shuts itself down on right-click.
/// </summary>
public class DebugOwnershipToggleMode : MonoBehaviour {
	private const string LABEL_TEXT = "Toggle Item Ownership";
	private const float CURSOR_OFFSET_X = 18f;

	public static DebugOwnershipToggleMode Instance { get; private set; }

	private TextMeshProUGUI label;
	private RectTransform labelRect;
	private Canvas canvas;

	/// <summary>
	/// Only one overlay may exist; its own screen-space canvas with sorting order 950 draws above
	/// canvases with a lower order.
	/// </summary>
	public static void Activate(TMP_FontAsset font) {
		if (Instance != null) {
			return;
		}

		GameObject go = new GameObject("DebugOwnershipToggleMode", typeof(RectTransform));
		Canvas canvas = go.AddComponent<Canvas>();
		canvas.renderMode = RenderMode.ScreenSpaceOverlay;
		canvas.sortingOrder = 950;

		CustomUIManager.AddScreenScaler(go);

		DebugOwnershipToggleMode modeInstance = go.AddComponent<DebugOwnershipToggleMode>();
		modeInstance.canvas = canvas;
		modeInstance.BuildLabel(font);
		Instance = modeInstance;

		Debug.Log("[Debug] Toggle Item Ownership mode ON: left-click an item to flip ownership, right-click to exit.");
	}

	public static void Deactivate() {
		if (Instance == null) {
			return;
		}

		Destroy(Instance.gameObject);
		Instance = null;

		Debug.Log("[Debug] Toggle Item Ownership mode OFF.");
	}

	/// <summary>
	/// The label blocks no raycasts and isn't interactable, so it never catches clicks or hides the
	/// item under the cursor from the raycast. A left-middle pivot makes the text start beside the
	/// cursor.
	/// </summary>
	private void BuildLabel(TMP_FontAsset font) {
		GameObject labelGO = new GameObject("label", typeof(RectTransform));
		labelGO.transform.SetParent(transform, false);

		labelRect = (RectTransform)labelGO.transform;
		labelRect.pivot = new Vector2(0f, 0.5f);
		labelRect.sizeDelta = new Vector2(320f, 60f);

		CanvasGroup labelCanvasGroup = labelGO.AddComponent<CanvasGroup>();
		labelCanvasGroup.blocksRaycasts = false;
		labelCanvasGroup.interactable = false;

		label = labelGO.AddComponent<TextMeshProUGUI>();
		if (font != null) {
			label.font = font;
		}
		label.fontSize = 16f;
		label.fontStyle = FontStyles.Bold;
		label.color = Color.yellow;
		label.alignment = TextAlignmentOptions.MidlineLeft;
		label.enableWordWrapping = false;
		label.raycastTarget = false;
		label.text = LABEL_TEXT;
	}

	private void Update() {
		// Right-click exits before anything else, so the same frame's left-click is ignored.
		if (Input.GetMouseButtonDown(1)) {
			Deactivate();
			return;
		}

		GameItem hovered = HoveredItem();

		UpdateLabel(hovered);

		if(Input.GetMouseButtonDown(0) && hovered != null){
			bool newState = !GeneralHelper.IsItemOwned(hovered);
			GeneralHelper.SetItemOwned(hovered, newState);
			Debug.Log($"[Debug] {hovered.name} ({hovered.identifier}) -> {(newState ? "OWNED" : "NOT OWNED")}");
		}
	}

	/// <summary>
	/// Returns null while the pointer is over the store UI, while an item is being dragged, or when
	/// the hit item belongs to the debug menu, so those never get toggled.
	/// </summary>
	private static GameItem HoveredItem() {
		if (StoreUIManager.Instance != null && StoreUIManager.Instance.hoveringStoreUI) {
			return null;
		}
		if (ItemMouseDragHandler.current != null && ItemMouseDragHandler.current.IsDraggingItem) {
			return null;
		}

		GameItem item = RenderHandler.RaycastElement<GameItem>(Input.mousePosition, null);
		if (item == null || item.isDebugMenu) {
			return null;
		}
		return item;
	}

	private void UpdateLabel(GameItem hovered) {
		if(hovered == null){
			this.label.text = LABEL_TEXT;
		} else {
			string status = GeneralHelper.IsItemOwned(hovered)
				? "<color=#8FE38F>Owned</color>"
				: "<color=#FF7A7A>Not owned</color>";
			this.label.text = $"{LABEL_TEXT}\n{hovered.name}: {status}";
		}

		// The offset is scaled by the canvas scale factor, so 18 at a scale of 1.5 becomes 27
		// screen pixels; z is kept so only x and y follow the mouse.
		float scale = canvas != null ? canvas.scaleFactor : 1f;
		Vector3 screenPos = Input.mousePosition + new Vector3(CURSOR_OFFSET_X * scale, 0f, 0f);
		screenPos.z = labelRect.position.z;
		labelRect.position = screenPos;
	}

	/// <summary>
	/// Clears Instance when the object is destroyed by other means, so Activate can build a new
	/// overlay later.
	/// </summary>
	private void OnDestroy() {
		if (Instance == this) {
			Instance = null;
		}
	}
}
