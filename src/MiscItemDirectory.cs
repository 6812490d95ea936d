/*
 * Registers a catalog of miscellaneous game items under string keys and supplies the builder
 * methods that create them: energy cells, guides and paper documents, ID cards, keycards, permits,
 * furniture containers, cassettes, lottery tickets and a few tools. InitDirectory maps each key to
 * a lambda, and most builders start from an empty GameItem, then set a sprite, localized text, an
 * item type, tags and a value. Behaviour is attached as delegates that the inventory system calls
 * later: activation predicates and handlers, item-on-item targeting, cycle-end hooks, load hooks
 * and inner-inventory add and remove hooks. Many delegates capture the item or inner inventory
 * built in the same call, which ties each handler to that one instance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Item directory for items with no more specific home; its only override is InitDirectory, and the
/// remaining methods are the builders it refers to, a few of them public so other code can call
/// them with arguments.
/// </summary>
public class MiscItemDirectory : ItemDirectory
{
	/// <summary>
	/// Tag that marks sheets allowed into the tutorial book; TutorialPage enables it and
	/// TutorialBook's filter admits it, both as literal strings, so the three spellings must stay
	/// identical.
	/// </summary>
	public const string TUTORIAL_PAPER_TAG = "TUTORIAL_PAPER_TAG";

	/// <summary>
	/// Tag enabled on the guide sheets and books below (lottery info, cigarette, hand, fuel,
	/// ribwich, water, hydroponic, chemistry, aug ID, injector, stamp, logo checker and wine
	/// guides), also written as a literal at each use.
	/// </summary>
	public const string GUIDE_PAPER_TAG = "GUIDE_PAPER_TAG";

	/// <summary>
	/// Condition suffixes for cassette names; the cassette entries in InitDirectory build their
	/// names from the localized pristine, damaged and corrupted keys, paired with MusicCassette
	/// states 0, 1 and 2.
	/// </summary>
	public const string PRISTINE = " (Pristine)";

	public const string DAMAGED = " (Damaged)";

	public const string CORRUPTED = " (Corrupted)";

	/// <summary>
	/// Fills the directory by pairing each key with a lambda; a lambda is not executed on this
	/// line, so the builder runs each time the directory invokes the lambda, and each run yields a
	/// fresh GameItem with its own captured closures.
	/// </summary>
	protected override void InitDirectory()
	{
		// The energy cells differ only in the arguments their builders pass to PowerHelper, in
		// their sprites and values, and in the breeder's recharge hook.
		Add("energy_credit", () => EnergyCredit());
		Add("energy_credit_breeder", () => EnergyCreditBreeder());
		Add("energy_credit_ext", () => EnergyCreditExtended());
		Add("energy_credit_dis", () => DisposableBattery());
		Add("current_converter", () => CurrentConverter());
		Add("energy_credit_hyp", () => EnergyCreditHypertech());
		Add("glass_shard", () => GlassShard());
		Add("intel_sec", () => IntelSec());
		Add("flashlight", () => Flashlight());
		Add("newspaper", () => Newspaper());
		// The tutorial page is registered through its default arguments, so items from this key
		// carry the default title; the text shown on activation comes from the page's
		// TUTORIAL_PAGE_* tags.
		Add("tutorial_book", () => TutorialBook());
		Add("tutorial_page", () => TutorialPage());
		Add("cigarette_guide", () => CigaretteGuide());
		Add("cigarette_color", () => CigaretteColor());
		Add("hand_guide", () => HandGuide());
		Add("fuel_guide", () => FuelGuide());
		Add("ribwich_guide", () => RibwichGuide());
		Add("stamp_guide", () => StampGuide());
		Add("injector_guide", () => InjectorGuide());
		Add("water_guide", () => WaterGuide());
		Add("lottery_info", () => LotteryInfo());
		Add("hydroponic_guide", () => HydroponicGuide());
		Add("chemistry_guide", () => ChemistryGuide());
		// Deed and MentorContract also take title, body and signature parameters; the keyed
		// entries use the defaults.
		Add("deed", () => Deed());
		Add("ingot_book", () => IngotGuide());
		Add("wine_book", () => WineGuide());
		Add("aug_id_guide", () => AugIdGuide());
		// These two entries, the codeword and the debris piles delegate fully to helper classes,
		// so their setup lives outside this directory.
		Add("lou_old_orders", () => LouToyBoxHelper.CreateOldOrders());
		Add("republic_transmitter", () => LouOperativeHelper.CreateTransmitter());
		Add("logo_checker", () => LogoChecker());
		Add("mentor_contract", () => MentorContract());
		Add("business_permit", () => BusinessPermit());
		Add("procurement_slip", () => ProcurementSlip());
		Add("slip", () => Slip());
		Add("handnote", () => Handnote());
		Add("scav_token", () => ScavToken());
		Add("black_lamp", () => BlackLamp());
		Add("dossier", () => Dossier());
		Add("trashcan", () => Trashcan());
		Add("drain", () => Drain());
		Add("faucet", () => Faucet());
		// Each keycard builder wires the same targeting logic and differs in the lock ID it passes
		// to LockHelper.TryOpenLock, its contraband level and its value; the blank keycard has no
		// targeting at all.
		Add("cmd_keycard", () => CommandKeycard());
		Add("sec_keycard", () => SecKeycard());
		Add("sci_keycard", () => SciKeycard());
		Add("med_keycard", () => MedicalKeycard());
		Add("eng_keycard", () => EngineerKeycard());
		Add("sup_keycard", () => SupplyKeycard());
		Add("ser_keycard", () => ServiceKeycard());
		Add("blank_keycard", () => BlankKeycard());
		// ID cards open read-only panels through PaperUIManager; each gets carton-card audio and
		// IMPORTANT_TAG.
		Add("joe_card", () => JoeWildCard());
		Add("card_brewer", () => CardBrewer());
		Add("card_mining", () => CardMining());
		Add("card_pharma", () => CardPharma());
		Add("card_chem", () => CardChem());
		Add("card_rev", () => CardRev());
		// The three gun permits share the FIREARM and AMMUNITION chain and differ in the level, 1
		// to 3, passed to PermitHelper.InitPermitItem.
		Add("permit_gun_1", () => GunPermit1());
		Add("permit_gun_2", () => GunPermit2());
		Add("permit_gun_3", () => GunPermit3());
		Add("canister_mbs", () => CanisterMBS());
		Add("sec_slip", () => SecSlip());
		Add("wanted_paper", () => WantedPaper());
		Add("rev_codeword", () => RevCodeword());
		Add("food_stamp", () => FoodStamp());
		// Three debris keys, each mapped to its own DebrisHelper factory.
		Add("debris_pile1", () => DebrisHelper.CreateRestPile());
		Add("debris_pile2", () => DebrisHelper.CreateToolPile());
		Add("debris_pile3", () => DebrisHelper.CreateServicePile());
		Add("hand", () => Hand());
		// Certificate keys are one-based and ranks zero-based: "cert1" builds rank 0 and "cert4"
		// builds rank 3.
		Add("cert1", () => AppraisalCertificate(0));
		Add("cert2", () => AppraisalCertificate(1));
		Add("cert3", () => AppraisalCertificate(2));
		Add("cert4", () => AppraisalCertificate(3));
		Add("postit", () => Note());
		Add("exchange_directive", () => ExchangeDirective());
		// Pristine cassettes: state is left at its default of 0, so MusicCassette prices them at
		// 150 and types them LUXURY_ITEM. The track ID, sprite name and composer identifier are
		// passed as given; for example "cassette6" uses track6 with the "cassette3" sprite.
		Add("cassette1", () => MusicCassette("track1", LocHelper.GetLocalizedItem("item_cassette_track_perseverance") + LocHelper.GetLocalizedItem("item_cassette_pristine"), "cassette5", "marisol"));
		Add("cassette2", () => MusicCassette("track2", LocHelper.GetLocalizedItem("item_cassette_track_datasphere") + LocHelper.GetLocalizedItem("item_cassette_pristine"), "cassette8", "marisol"));
		Add("cassette3", () => MusicCassette("track3", LocHelper.GetLocalizedItem("item_cassette_track_high_stakes") + LocHelper.GetLocalizedItem("item_cassette_pristine"), "cassette6", "marisol"));
		Add("cassette4", () => MusicCassette("track4", LocHelper.GetLocalizedItem("item_cassette_track_stardust") + LocHelper.GetLocalizedItem("item_cassette_pristine"), "cassette9", "marisol"));
		Add("cassette5", () => MusicCassette("track5", LocHelper.GetLocalizedItem("item_cassette_track_afterglow") + LocHelper.GetLocalizedItem("item_cassette_pristine"), "cassette10", "marisol"));
		Add("cassette6", () => MusicCassette("track6", LocHelper.GetLocalizedItem("item_cassette_track_spaceflight") + LocHelper.GetLocalizedItem("item_cassette_pristine"), "cassette3", "marisol"));
		Add("cassette7", () => MusicCassette("track7", LocHelper.GetLocalizedItem("item_cassette_track_dark_matter") + LocHelper.GetLocalizedItem("item_cassette_pristine"), "cassette4", "marisol"));
		// Keys ending in "l" pass the damaged suffix and state 1, with track IDs ending in "l".
		// Example: "cassette3l" uses track3l, sprite "cassette6" and state 1, so its value becomes
		// 70 while its type stays ART.
		Add("cassette1l", () => MusicCassette("track1l", LocHelper.GetLocalizedItem("item_cassette_track_perseverance") + LocHelper.GetLocalizedItem("item_cassette_damaged"), "cassette5", "marisol", 1));
		Add("cassette2l", () => MusicCassette("track2l", LocHelper.GetLocalizedItem("item_cassette_track_datasphere") + LocHelper.GetLocalizedItem("item_cassette_damaged"), "cassette8", "marisol", 1));
		Add("cassette3l", () => MusicCassette("track3l", LocHelper.GetLocalizedItem("item_cassette_track_high_stakes") + LocHelper.GetLocalizedItem("item_cassette_damaged"), "cassette6", "marisol", 1));
		Add("cassette4l", () => MusicCassette("track4l", LocHelper.GetLocalizedItem("item_cassette_track_stardust") + LocHelper.GetLocalizedItem("item_cassette_damaged"), "cassette9", "marisol", 1));
		Add("cassette5l", () => MusicCassette("track5l", LocHelper.GetLocalizedItem("item_cassette_track_afterglow") + LocHelper.GetLocalizedItem("item_cassette_damaged"), "cassette10", "marisol", 1));
		Add("cassette6l", () => MusicCassette("track6l", LocHelper.GetLocalizedItem("item_cassette_track_spaceflight") + LocHelper.GetLocalizedItem("item_cassette_damaged"), "cassette3", "marisol", 1));
		Add("cassette7l", () => MusicCassette("track7l", LocHelper.GetLocalizedItem("item_cassette_track_dark_matter") + LocHelper.GetLocalizedItem("item_cassette_damaged"), "cassette4", "marisol", 1));
		// Keys ending in "d" pass the corrupted suffix and state 2. MusicCassette has no branch
		// for 2, so these keep the base value of 35 and the ART type.
		Add("cassette1d", () => MusicCassette("track1d", LocHelper.GetLocalizedItem("item_cassette_track_perseverance") + LocHelper.GetLocalizedItem("item_cassette_corrupted"), "cassette5", "marisol", 2));
		Add("cassette2d", () => MusicCassette("track2d", LocHelper.GetLocalizedItem("item_cassette_track_datasphere") + LocHelper.GetLocalizedItem("item_cassette_corrupted"), "cassette8", "marisol", 2));
		Add("cassette3d", () => MusicCassette("track3d", LocHelper.GetLocalizedItem("item_cassette_track_high_stakes") + LocHelper.GetLocalizedItem("item_cassette_corrupted"), "cassette6", "marisol", 2));
		Add("cassette4d", () => MusicCassette("track4d", LocHelper.GetLocalizedItem("item_cassette_track_stardust") + LocHelper.GetLocalizedItem("item_cassette_corrupted"), "cassette9", "marisol", 2));
		Add("cassette5d", () => MusicCassette("track5d", LocHelper.GetLocalizedItem("item_cassette_track_afterglow") + LocHelper.GetLocalizedItem("item_cassette_corrupted"), "cassette10", "marisol", 2));
		Add("cassette6d", () => MusicCassette("track6d", LocHelper.GetLocalizedItem("item_cassette_track_spaceflight") + LocHelper.GetLocalizedItem("item_cassette_corrupted"), "cassette3", "marisol", 2));
		Add("cassette7d", () => MusicCassette("track7d", LocHelper.GetLocalizedItem("item_cassette_track_dark_matter") + LocHelper.GetLocalizedItem("item_cassette_corrupted"), "cassette4", "marisol", 2));
		// Cassettes 8 to 14 read their titles with GetLocalizedOrDefault, which takes an English
		// title as the third argument, use the "b" sprite variants and a second composer
		// identifier; states follow the same 0, 1 and 2 pattern as above.
		Add("cassette8", () => MusicCassette("track8", LocHelper.GetLocalizedOrDefault("Item", "item_cassette_track_a_bao_a_qu", "A Bao A Qu") + LocHelper.GetLocalizedItem("item_cassette_pristine"), "cassette8b", "dorian_vale"));
		Add("cassette9", () => MusicCassette("track9", LocHelper.GetLocalizedOrDefault("Item", "item_cassette_track_the_wailing", "The Wailing") + LocHelper.GetLocalizedItem("item_cassette_pristine"), "cassette9b", "dorian_vale"));
		Add("cassette10", () => MusicCassette("track10", LocHelper.GetLocalizedOrDefault("Item", "item_cassette_track_long_star_river", "Long Star River") + LocHelper.GetLocalizedItem("item_cassette_pristine"), "cassette10b", "dorian_vale"));
		Add("cassette11", () => MusicCassette("track11", LocHelper.GetLocalizedOrDefault("Item", "item_cassette_track_deluge", "Deluge") + LocHelper.GetLocalizedItem("item_cassette_pristine"), "cassette11b", "dorian_vale"));
		Add("cassette12", () => MusicCassette("track12", LocHelper.GetLocalizedOrDefault("Item", "item_cassette_track_spellsinger", "Spellsinger Radio Edition") + LocHelper.GetLocalizedItem("item_cassette_pristine"), "cassette12b", "dorian_vale"));
		Add("cassette13", () => MusicCassette("track13", LocHelper.GetLocalizedOrDefault("Item", "item_cassette_track_golden_lotus", "Golden Lotus") + LocHelper.GetLocalizedItem("item_cassette_pristine"), "cassette13b", "dorian_vale"));
		Add("cassette14", () => MusicCassette("track14", LocHelper.GetLocalizedOrDefault("Item", "item_cassette_track_junkyard_jockey", "Junkyard Jockey") + LocHelper.GetLocalizedItem("item_cassette_pristine"), "cassette14b", "dorian_vale"));
		Add("cassette8l", () => MusicCassette("track8l", LocHelper.GetLocalizedOrDefault("Item", "item_cassette_track_a_bao_a_qu", "A Bao A Qu") + LocHelper.GetLocalizedItem("item_cassette_damaged"), "cassette8b", "dorian_vale", 1));
		Add("cassette9l", () => MusicCassette("track9l", LocHelper.GetLocalizedOrDefault("Item", "item_cassette_track_the_wailing", "The Wailing") + LocHelper.GetLocalizedItem("item_cassette_damaged"), "cassette9b", "dorian_vale", 1));
		Add("cassette10l", () => MusicCassette("track10l", LocHelper.GetLocalizedOrDefault("Item", "item_cassette_track_long_star_river", "Long Star River") + LocHelper.GetLocalizedItem("item_cassette_damaged"), "cassette10b", "dorian_vale", 1));
		Add("cassette11l", () => MusicCassette("track11l", LocHelper.GetLocalizedOrDefault("Item", "item_cassette_track_deluge", "Deluge") + LocHelper.GetLocalizedItem("item_cassette_damaged"), "cassette11b", "dorian_vale", 1));
		Add("cassette12l", () => MusicCassette("track12l", LocHelper.GetLocalizedOrDefault("Item", "item_cassette_track_spellsinger", "Spellsinger Radio Edition") + LocHelper.GetLocalizedItem("item_cassette_damaged"), "cassette12b", "dorian_vale", 1));
		Add("cassette13l", () => MusicCassette("track13l", LocHelper.GetLocalizedOrDefault("Item", "item_cassette_track_golden_lotus", "Golden Lotus") + LocHelper.GetLocalizedItem("item_cassette_damaged"), "cassette13b", "dorian_vale", 1));
		Add("cassette14l", () => MusicCassette("track14l", LocHelper.GetLocalizedOrDefault("Item", "item_cassette_track_junkyard_jockey", "Junkyard Jockey") + LocHelper.GetLocalizedItem("item_cassette_damaged"), "cassette14b", "dorian_vale", 1));
		Add("cassette8d", () => MusicCassette("track8d", LocHelper.GetLocalizedOrDefault("Item", "item_cassette_track_a_bao_a_qu", "A Bao A Qu") + LocHelper.GetLocalizedItem("item_cassette_corrupted"), "cassette8b", "dorian_vale", 2));
		Add("cassette9d", () => MusicCassette("track9d", LocHelper.GetLocalizedOrDefault("Item", "item_cassette_track_the_wailing", "The Wailing") + LocHelper.GetLocalizedItem("item_cassette_corrupted"), "cassette9b", "dorian_vale", 2));
		Add("cassette10d", () => MusicCassette("track10d", LocHelper.GetLocalizedOrDefault("Item", "item_cassette_track_long_star_river", "Long Star River") + LocHelper.GetLocalizedItem("item_cassette_corrupted"), "cassette10b", "dorian_vale", 2));
		Add("cassette11d", () => MusicCassette("track11d", LocHelper.GetLocalizedOrDefault("Item", "item_cassette_track_deluge", "Deluge") + LocHelper.GetLocalizedItem("item_cassette_corrupted"), "cassette11b", "dorian_vale", 2));
		Add("cassette12d", () => MusicCassette("track12d", LocHelper.GetLocalizedOrDefault("Item", "item_cassette_track_spellsinger", "Spellsinger Radio Edition") + LocHelper.GetLocalizedItem("item_cassette_corrupted"), "cassette12b", "dorian_vale", 2));
		Add("cassette13d", () => MusicCassette("track13d", LocHelper.GetLocalizedOrDefault("Item", "item_cassette_track_golden_lotus", "Golden Lotus") + LocHelper.GetLocalizedItem("item_cassette_corrupted"), "cassette13b", "dorian_vale", 2));
		Add("cassette14d", () => MusicCassette("track14d", LocHelper.GetLocalizedOrDefault("Item", "item_cassette_track_junkyard_jockey", "Junkyard Jockey") + LocHelper.GetLocalizedItem("item_cassette_corrupted"), "cassette14b", "dorian_vale", 2));
		Add("expedition_log", () => ExpeditionLog());
		Add("ribwich", () => Ribwich());
		// ScratcherTicketStack passes the literal key "scratcher" to ItemSpawner.Spawn, matching
		// this entry, so renaming this key affects the stack's output.
		Add("scratcher", () => ScratcherTicket());
		Add("gamblers_coin", () => GamblersCoin());
		Add("scratcher_stack", () => ScratcherTicketStack());
		Add("plasma_fuel", () => PlasmaFuel());
		Add("plastic_bag", () => PlasticBag());
		// The chip and bag builders set only a sprite, a literal name and a zero value.
		Add("aug_chip", () => AugChip());
		Add("aug_scanner", () => AugScanner());
	}

	/// <summary>
	/// Standard rechargeable cell; the pair 100 and 10 passed to InitPowerSourceItem is what sets
	/// it apart from the extended cell (250 and 10) and the breeder (100 and 4).
	/// </summary>
	private GameItem EnergyCredit()
	{
		GameItem energyCredit = GameItem.Empty().SetSpriteAndShape("Items/items_tool", "battery100");
		energyCredit.name = LocHelper.GetLocalizedItem("item_energy_credit_name");
		energyCredit.EnableManufacturer("eminence");
		energyCredit.flavorText = LocHelper.GetLocalizedItem("item_energy_credit_flavor");
		energyCredit.shortDescription = LocHelper.GetLocalizedItem("item_energy_credit_desc");
		PowerHelper.InitPowerSourceItem(energyCredit, 100, 10);
		// Energy cells set unitBaseValue, while most other items here set unitValue; the two
		// fields are kept distinct.
		energyCredit.unitBaseValue = 10L;
		return energyCredit;
	}

	/// <summary>
	/// Same setup as the standard cell with 250 as the first power argument, a different sprite and
	/// a base value of 30.
	/// </summary>
	private GameItem EnergyCreditExtended()
	{
		GameItem energyCredit = GameItem.Empty().SetSpriteAndShape("Items/items_tool", "battery_ext100");
		energyCredit.name = LocHelper.GetLocalizedItem("item_energy_credit_ext_name");
		energyCredit.EnableManufacturer("eminence");
		energyCredit.flavorText = LocHelper.GetLocalizedItem("item_energy_credit_ext_flavor");
		energyCredit.shortDescription = LocHelper.GetLocalizedItem("item_energy_credit_ext_desc");
		PowerHelper.InitPowerSourceItem(energyCredit, 250, 10);
		energyCredit.unitBaseValue = 30L;
		return energyCredit;
	}

	/// <summary>
	/// Cell that regains charge on its own: beyond the usual power setup, it adds an early
	/// cycle-end hook that raises stored energy by 4, capped at the maximum.
	/// </summary>
	private GameItem EnergyCreditBreeder()
	{
		GameItem energyCredit = GameItem.Empty().SetSpriteAndShape("Items/items_tool2", "sbattery100");
		energyCredit.name = LocHelper.GetLocalizedItem("item_energy_credit_breeder_name");
		energyCredit.shortDescription = LocHelper.GetLocalizedItem("item_energy_credit_breeder_desc");
		energyCredit.EnableManufacturer("eminence");
		PowerHelper.InitPowerSourceItem(energyCredit, 100, 4);
		// Recharge setup uses the same step of 4 that the cycle-end hook below adds.
		PowerHelper.InitRecharge(energyCredit, 4);
		// Assigning, not combining, this delegate replaces any earlier onCycleEndEarlySlotItemFunc
		// on the item.
		energyCredit.onCycleEndEarlySlotItemFunc = delegate(GameItem gameItem, GameInventory _, SlotMarker _)
		{
			// Current and maximum energy come from the power_source_item_energy and
			// power_source_item_max_energy tags written by the power-source setup.
			int valueInt = energyCredit.GetTagReadonly("power_source_item_energy").GetInt();
			int valueInt2 = energyCredit.GetTagReadonly("power_source_item_max_energy").GetInt();
			// Clamp to the maximum: energy 98 with maximum 100 gives 102, which is cut back to
			// 100; energy 50 becomes 54.
			int val = valueInt + 4;
			if (valueInt2 < val)
			{
				val = valueInt2;
			}
			// The new charge is written through ModifyTag on the item the hook receives.
			gameItem.ModifyTag("power_source_item_energy", delegate(TagState state)
			{
				state.SetInt(val);
			});
			// The sprite is refreshed after the tag change so the icon reflects the new charge.
			PowerHelper.UpdateEnergyCreditSprite(gameItem);
		};
		energyCredit.unitBaseValue = 400L;
		return energyCredit;
	}

	/// <summary>
	/// Single-use cell: large capacity (1000), disposable setup, charge set to 33 percent of
	/// capacity, contraband level 1 and a base value of 1.
	/// </summary>
	private GameItem DisposableBattery()
	{
		GameItem disposableBattery = GameItem.Empty().SetSpriteAndShape("Items/items_tool", "battery_dis100");
		// Text comes from GetLocalizedOrDefault, which also takes the English string passed as its
		// third argument.
		disposableBattery.name = LocHelper.GetLocalizedOrDefault("Item", "item_energy_credit_dis_name", "Disposable Battery");
		disposableBattery.shortDescription = LocHelper.GetLocalizedOrDefault("Item", "item_energy_credit_dis_desc", "A high capacity single-use energy cell. Cannot be recharged.");
		disposableBattery.flavorText = LocHelper.GetLocalizedOrDefault("Item", "item_energy_credit_dis_flavor", "Favored in the Upper Levels for its convenience.");
		disposableBattery.EnableManufacturer("eminence");
		PowerHelper.InitPowerSourceItem(disposableBattery, 1000, 10);
		// InitDisposable and the percentage call both follow InitPowerSourceItem, so they act on a
		// cell whose power tags are already set up.
		PowerHelper.InitDisposable(disposableBattery);
		PowerHelper.SetPowerSourceValuePercent(disposableBattery, 33);
		ContrabandHelper.InitContrabandItem(disposableBattery, 1);
		disposableBattery.unitBaseValue = 1L;
		return disposableBattery;
	}

	/// <summary>
	/// Converter item; the 1.5f factor is handed to CurrentConverterHelper, which holds its
	/// behaviour.
	/// </summary>
	private GameItem CurrentConverter()
	{
		GameItem currentConverter = GameItem.Empty().SetSpriteAndShape("Items/items_tool2", "current_converter");
		currentConverter.name = LocHelper.GetLocalizedItem("item_current_converter_name");
		currentConverter.shortDescription = LocHelper.GetLocalizedItem("item_current_converter_desc");
		currentConverter.EnableManufacturer("eminence");
		currentConverter.unitValue = 300L;
		currentConverter.EnableTag("IMPORTANT_TAG", delete_not_set: false);
		CurrentConverterHelper.InitCurrentConverter(currentConverter, 1.5f);
		return currentConverter;
	}

	/// <summary>
	/// Hypertech cell valued at 2500; its power behaviour is set by HypertechBatteryHelper with the
	/// argument 12 instead of the generic InitPowerSourceItem.
	/// </summary>
	private GameItem EnergyCreditHypertech()
	{
		GameItem energyCreditHyp = GameItem.Empty().SetSpriteAndShape("Items/items_tool2", "battery_hyp");
		energyCreditHyp.name = LocHelper.GetLocalizedItem("item_hypertech_power_cell_name");
		energyCreditHyp.shortDescription = LocHelper.GetLocalizedItem("item_hypertech_power_cell_desc");
		energyCreditHyp.EnableManufacturer("eminence");
		energyCreditHyp.unitValue = 2500L;
		HypertechBatteryHelper.InitHypertechBattery(energyCreditHyp, 12);
		return energyCreditHyp;
	}

	/// <summary>
	/// Junk item that turns into a shiv when a wrap item is used on it.
	/// </summary>
	private GameItem GlassShard()
	{
		GameItem glassShard = GameItem.Empty().SetSpriteAndShape("Items/items_weapons_melee", "glass_shard");
		glassShard.name = LocHelper.GetLocalizedItem("item_glass_shard_name");
		glassShard.unitValue = 2L;
		glassShard.SetGameItemType("JUNK");
		// The JUNK type is set again in onLoaded so an item restored from a save is re-typed;
		// Delegate.Combine appends this handler to any existing onLoaded handlers instead of
		// replacing them.
		glassShard.onLoaded = (Action<GameItem>)Delegate.Combine(glassShard.onLoaded, delegate(GameItem loaded)
		{
			loaded.SetGameItemType("JUNK");
		});
		glassShard.shortDescription = LocHelper.GetLocalizedOrDefault("Item", "item_glass_shard_desc", "Use a bandage on it to wrap a Glass Shiv. The bandage is not used up.");
		// Both targeting predicates accept a source only if IsShivWrap approves it; the shard
		// itself is not inspected.
		glassShard.mayItemTargetThisFunc = (GameItem source, GameItem shard) => IsShivWrap(source);
		glassShard.canItemTargetThisFunc = (GameItem source, GameItem shard) => IsShivWrap(source);
		glassShard.onItemTargetThisFunc = delegate(GameItem source, GameItem shard)
		{
			if (IsShivWrap(source))
			{
				// The parent inventory is read before the shard is destroyed so the new shiv is
				// added where the shard was.
				GameInventory parentInventory = shard.parentInventory;
				// Only the shard is in the destroy list; the wrap item used as source is left as
				// it is.
				GraphUtils.TryDestroyAll(new List<GameItem> { shard });
				// The result is looked up from the directory by the key "glass_shard_shiv" and
				// added with EmporiumTryAdd.
				GraphUtils.EmporiumTryAdd(parentInventory, DirectoryMaster.Item("glass_shard_shiv"));
				AudioManager.Instance.Play3("textile_drop");
			}
		};
		return glassShard;
	}

	/// <summary>
	/// Decides which items can wrap a glass shard: null gives false, the three bandage IDs and the
	/// tilapia skin graft give true, and any other item gives false.
	/// </summary>
	private static bool IsShivWrap(GameItem item)
	{
		if (item == null)
		{
			return false;
		}
		if (item.IsID("bandage_item") || item.IsID("hemostatic_bandage_item") || item.IsID("topical_bandage_item"))
		{
			return true;
		}
		if (item.IsID("tilapia_skin_graft"))
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Security intel sheet; unlike most readable documents, its activation is not gated by
	/// HealthData.CanRead, and it opens the record UI.
	/// </summary>
	private GameItem IntelSec()
	{
		GameItem intelSec = GameItem.Empty().SetSpriteAndShape("Items/items_misc", "intel_sec");
		intelSec.name = LocHelper.GetLocalizedItem("item_intel_sec_name");
		intelSec.flavorText = LocHelper.GetLocalizedItem("item_intel_sec_flavor");
		intelSec.shortDescription = LocHelper.GetLocalizedItem("item_intel_sec_desc");
		intelSec.unitValue = 0L;
		intelSec.EnableTag("IMPORTANT_TAG", delete_not_set: false);
		intelSec.canActivateSlotItemFunc = (GameItem _, GameInventory _, SlotMarker _) => true;
		intelSec.mayActivateSlotItemFunc = (GameItem _, GameInventory _, SlotMarker _) => true;
		intelSec.SetGameItemType("DOCUMENT");
		intelSec.onActivateSlotItemFunc = delegate
		{
			RecordUIManager.Instance.OpenUI();
		};
		return intelSec;
	}

	/// <summary>
	/// Plain tool with a name, description and value of 40; it has no behaviour delegates.
	/// </summary>
	private GameItem Flashlight()
	{
		GameItem gameItem = GameItem.Empty().SetSpriteAndShape("Items/items_misc", "flashlight3");
		gameItem.SetGameItemType("TOOL");
		gameItem.name = LocHelper.GetLocalizedItem("item_flashlight_name");
		gameItem.shortDescription = LocHelper.GetLocalizedItem("item_flashlight_desc");
		gameItem.unitValue = 40L;
		return gameItem;
	}

	/// <summary>
	/// Readable newspaper that toggles the news UI and is removed at cycle end.
	/// </summary>
	private GameItem Newspaper()
	{
		GameItem newspaper = GameItem.Empty().SetSpriteAndShape("Items/itematlas", "newspaper");
		newspaper.name = LocHelper.GetLocalizedItem("item_newspaper_name");
		newspaper.shortDescription = LocHelper.GetLocalizedItem("item_newspaper_desc");
		newspaper.EnableTag("DOCUMENT", delete_not_set: false);
		newspaper.SetGameItemType("DOCUMENT");
		newspaper.EnableTag("IMPORTANT_TAG", delete_not_set: false);
		newspaper.unitValue = 0L;
		// Activation is allowed only while HealthData.CanRead returns true; the can and may
		// predicates are separate delegates and the documents in this file set both identically.
		newspaper.canActivateSlotItemFunc = (GameItem _, GameInventory _, SlotMarker _) => HealthData.CanRead();
		newspaper.mayActivateSlotItemFunc = (GameItem _, GameInventory _, SlotMarker _) => HealthData.CanRead();
		newspaper.onActivateSlotItemFunc = delegate
		{
			NewsUIManager.Instance.ToggleUI();
		};
		// Whenever the cycle-end slot hook runs for a newspaper, it destroys it, so a newspaper
		// does not carry over past that point.
		newspaper.onCycleEndSlotItemFunc = delegate(GameItem curItem, GameInventory _, SlotMarker _)
		{
			curItem.Destroy();
		};
		return newspaper;
	}

	/// <summary>
	/// Tutorial binder: a book window whose grid inventory accepts only tutorial pages and whose
	/// sprite switches between empty and full.
	/// </summary>
	private GameItem TutorialBook()
	{
		var (pixelWindow, gameGridInventory) = DirectoryUtils.CreateBookWindow();
		GameItem tutorialBook = GameItem.Empty().SetSpriteAndShape("Items/itematlas", "tutorial_book").SetContentWindow(pixelWindow);
		tutorialBook.name = LocHelper.GetLocalizedItem("item_tutorial_book_name");
		tutorialBook.shortDescription = LocHelper.GetLocalizedItem("item_tutorial_book_desc");
		tutorialBook.EnableTag("DOCUMENT", delete_not_set: false);
		tutorialBook.SetGameItemType("DOCUMENT");
		tutorialBook.EnableTag("IMPORTANT_TAG", delete_not_set: false);
		tutorialBook.EnableTag("CONTAINER_TAG", delete_not_set: false);
		tutorialBook.unitValue = 0L;
		// On each add the tutorial manager is notified and the full sprite is set; the captured
		// tutorialBook is the item that changes, not the one passed to the hook.
		gameGridInventory.onSlotAddItemFunc = delegate(GameItem _, GameInventory inv, SlotMarker _)
		{
			TutorialUIManager.Instance.OnDrag();
			tutorialBook.SetSpriteAndShape("Items/itematlas", "tutorial_book_full");
		};
		gameGridInventory.onSlotRemoveItemEndFunc = delegate(GameItem _, GameInventory inv, SlotMarker _)
		{
			// The sprite returns to empty only when the last page leaves: with two pages, removing
			// one leaves Count at 1 and the full sprite stays.
			if (inv.childItems.Count == 0)
			{
				tutorialBook.SetSpriteAndShape("Items/itematlas", "tutorial_book");
			}
		};
		// Only items carrying TUTORIAL_PAPER_TAG, such as those from TutorialPage, may enter the
		// binder.
		ContainerHelper.AllowOnlyTaggedItem(gameGridInventory, "TUTORIAL_PAPER_TAG");
		return tutorialBook;
	}

	/// <summary>
	/// Builds a tutorial sheet; its name ends up as the title argument, while the text shown on
	/// activation comes from the item's TUTORIAL_PAGE_TITLE, TUTORIAL_PAGE_BODY and
	/// TUTORIAL_PAGE_SIGNATURE tags.
	/// </summary>
	public GameItem TutorialPage(string title = "Title", string body = "Body", string signature = "")
	{
		GameItem gameItem = GameItem.Empty().SetSpriteAndShape("Items/itematlas", "tutorial_page");
		gameItem.name = "Mentor's Note";
		gameItem.shortDescription = "";
		gameItem.EnableTag("DOCUMENT", delete_not_set: false);
		gameItem.SetGameItemType("DOCUMENT");
		gameItem.EnableTag("IMPORTANT_TAG", delete_not_set: false);
		gameItem.name = title;
		// Enables the tag the tutorial binder filters on, which lets this page go into the binder.
		gameItem.EnableTag("TUTORIAL_PAPER_TAG");
		gameItem.unitValue = 0L;
		BookHelper.InitPaperGuide(gameItem);
		gameItem.canActivateSlotItemFunc = (GameItem _, GameInventory _, SlotMarker _) => HealthData.CanRead();
		gameItem.mayActivateSlotItemFunc = (GameItem _, GameInventory _, SlotMarker _) => HealthData.CanRead();
		gameItem.onActivateSlotItemFunc = delegate(GameItem curItem, GameInventory _, SlotMarker _)
		{
			// The three strings are read from tags at activation time, so whatever later code
			// writes into those tags is what the paper UI shows.
			string @string = curItem.GetTagReadonly("TUTORIAL_PAGE_TITLE").GetString();
			string string2 = curItem.GetTagReadonly("TUTORIAL_PAGE_BODY").GetString();
			string string3 = curItem.GetTagReadonly("TUTORIAL_PAGE_SIGNATURE").GetString();
			// The tutorial manager is told about both the double-click and the page read before
			// the paper UI opens with the tag strings and the value 1.
			TutorialUIManager.Instance.OnDoubleClick();
			TutorialUIManager.Instance.OnPageRead();
			PaperUIManager.Instance.OpenUI(@string, string2, string3, 1);
		};
		return gameItem;
	}

	/// <summary>
	/// Lottery information sheet valued at 1, opened through PaperUIManager.OpenLotteryInfo and
	/// given paper-sheet audio.
	/// </summary>
	public GameItem LotteryInfo()
	{
		GameItem lotteryInfo = GameItem.Empty().SetSpriteAndShape("Items/items_misc", "guide0");
		lotteryInfo.name = LocHelper.GetLocalizedItem("item_lottery_info_name");
		lotteryInfo.EnableTag("DOCUMENT", delete_not_set: false);
		lotteryInfo.SetGameItemType("DOCUMENT");
		lotteryInfo.EnableTag("IMPORTANT_TAG", delete_not_set: false);
		lotteryInfo.EnableTag("GUIDE_PAPER_TAG");
		BookHelper.InitPaperGuide(lotteryInfo);
		lotteryInfo.unitValue = 1L;
		lotteryInfo.canActivateSlotItemFunc = (GameItem _, GameInventory _, SlotMarker _) => HealthData.CanRead();
		lotteryInfo.mayActivateSlotItemFunc = (GameItem _, GameInventory _, SlotMarker _) => HealthData.CanRead();
		lotteryInfo.onActivateSlotItemFunc = delegate
		{
			PaperUIManager.Instance.OpenLotteryInfo();
		};
		AudioHelper.InitPaperSheet(lotteryInfo);
		return lotteryInfo;
	}

	/// <summary>
	/// Guide sheets in this group share the same shape: DOCUMENT tag and type, IMPORTANT_TAG,
	/// GUIDE_PAPER_TAG, the paper-guide setup and a CanRead gate, and each opens its own
	/// PaperUIManager or MultiPageUIManager view.
	/// </summary>
	public GameItem CigaretteGuide()
	{
		GameItem cigaretteGuide = GameItem.Empty().SetSpriteAndShape("Items/items_misc", "guide1");
		cigaretteGuide.name = LocHelper.GetLocalizedItem("item_cigarette_guide_name");
		cigaretteGuide.shortDescription = LocHelper.GetLocalizedItem("item_cigarette_guide_desc");
		cigaretteGuide.EnableTag("DOCUMENT", delete_not_set: false);
		cigaretteGuide.SetGameItemType("DOCUMENT");
		cigaretteGuide.EnableTag("IMPORTANT_TAG", delete_not_set: false);
		cigaretteGuide.EnableTag("GUIDE_PAPER_TAG");
		BookHelper.InitPaperGuide(cigaretteGuide);
		cigaretteGuide.unitValue = 50L;
		cigaretteGuide.canActivateSlotItemFunc = (GameItem _, GameInventory _, SlotMarker _) => HealthData.CanRead();
		cigaretteGuide.mayActivateSlotItemFunc = (GameItem _, GameInventory _, SlotMarker _) => HealthData.CanRead();
		cigaretteGuide.onActivateSlotItemFunc = delegate
		{
			PaperUIManager.Instance.OpenCigaretteGuide();
		};
		return cigaretteGuide;
	}

	/// <summary>
	/// The name comes from the UI table via GetLocalizedUI rather than the item table used for the
	/// description.
	/// </summary>
	public GameItem HandGuide()
	{
		GameItem handGuide = GameItem.Empty().SetSpriteAndShape("Items/items_misc", "manual5");
		handGuide.name = LocHelper.GetLocalizedUI("book_hand_name");
		handGuide.shortDescription = LocHelper.GetLocalizedItem("item_hand_guide_desc");
		handGuide.EnableTag("DOCUMENT", delete_not_set: false);
		handGuide.SetGameItemType("DOCUMENT");
		handGuide.EnableTag("IMPORTANT_TAG", delete_not_set: false);
		handGuide.EnableTag("GUIDE_PAPER_TAG");
		BookHelper.InitPaperGuide(handGuide);
		handGuide.unitValue = 50L;
		handGuide.canActivateSlotItemFunc = (GameItem _, GameInventory _, SlotMarker _) => HealthData.CanRead();
		handGuide.mayActivateSlotItemFunc = (GameItem _, GameInventory _, SlotMarker _) => HealthData.CanRead();
		handGuide.onActivateSlotItemFunc = delegate
		{
			// MultiPageUIManager is opened by index; the indices used in this file are fuel 0,
			// water 1, hydroponic 2, chemistry 3, ribwich 4, ingot 5, hand 6 and wine 7, and each
			// guide relies on its number.
			MultiPageUIManager.Instance.OpenUI(6);
		};
		return handGuide;
	}

	/// <summary>
	/// Fuel guide, opened as multi-page index 0.
	/// </summary>
	public GameItem FuelGuide()
	{
		GameItem fuelGuide = GameItem.Empty().SetSpriteAndShape("Items/items_misc", "manual1");
		fuelGuide.name = LocHelper.GetLocalizedItem("item_fuel_guide_name");
		fuelGuide.shortDescription = LocHelper.GetLocalizedItem("item_fuel_guide_desc");
		fuelGuide.EnableTag("DOCUMENT", delete_not_set: false);
		fuelGuide.SetGameItemType("DOCUMENT");
		fuelGuide.EnableTag("IMPORTANT_TAG", delete_not_set: false);
		fuelGuide.EnableTag("GUIDE_PAPER_TAG");
		BookHelper.InitPaperGuide(fuelGuide);
		fuelGuide.unitValue = 50L;
		fuelGuide.canActivateSlotItemFunc = (GameItem _, GameInventory _, SlotMarker _) => HealthData.CanRead();
		fuelGuide.mayActivateSlotItemFunc = (GameItem _, GameInventory _, SlotMarker _) => HealthData.CanRead();
		fuelGuide.onActivateSlotItemFunc = delegate
		{
			MultiPageUIManager.Instance.OpenUI(0);
		};
		return fuelGuide;
	}

	/// <summary>
	/// Ribwich guide, opened as multi-page index 4.
	/// </summary>
	public GameItem RibwichGuide()
	{
		GameItem ribwichGuide = GameItem.Empty().SetSpriteAndShape("Items/items_misc", "manual4");
		ribwichGuide.name = LocHelper.GetLocalizedItem("item_ribwich_guide_name");
		ribwichGuide.shortDescription = LocHelper.GetLocalizedItem("item_ribwich_guide_desc");
		ribwichGuide.EnableTag("DOCUMENT", delete_not_set: false);
		ribwichGuide.SetGameItemType("DOCUMENT");
		ribwichGuide.EnableTag("IMPORTANT_TAG", delete_not_set: false);
		ribwichGuide.EnableTag("GUIDE_PAPER_TAG");
		BookHelper.InitPaperGuide(ribwichGuide);
		ribwichGuide.unitValue = 50L;
		ribwichGuide.canActivateSlotItemFunc = (GameItem _, GameInventory _, SlotMarker _) => HealthData.CanRead();
		ribwichGuide.mayActivateSlotItemFunc = (GameItem _, GameInventory _, SlotMarker _) => HealthData.CanRead();
		ribwichGuide.onActivateSlotItemFunc = delegate
		{
			MultiPageUIManager.Instance.OpenUI(4);
		};
		return ribwichGuide;
	}

	/// <summary>
	/// Books (water, hydroponic, chemistry, wine, ingot) use BookHelper.InitGuide, while the single
	/// sheets use InitPaperGuide.
	/// </summary>
	public GameItem WaterGuide()
	{
		GameItem waterGuide = GameItem.Empty().SetSpriteAndShape("Items/items_misc", "book1");
		waterGuide.name = LocHelper.GetLocalizedItem("item_water_guide_name");
		waterGuide.shortDescription = LocHelper.GetLocalizedItem("item_water_guide_desc");
		waterGuide.EnableTag("DOCUMENT", delete_not_set: false);
		waterGuide.SetGameItemType("DOCUMENT");
		waterGuide.EnableTag("IMPORTANT_TAG", delete_not_set: false);
		waterGuide.EnableTag("GUIDE_PAPER_TAG");
		BookHelper.InitGuide(waterGuide);
		waterGuide.unitValue = 25L;
		waterGuide.canActivateSlotItemFunc = (GameItem _, GameInventory _, SlotMarker _) => HealthData.CanRead();
		waterGuide.mayActivateSlotItemFunc = (GameItem _, GameInventory _, SlotMarker _) => HealthData.CanRead();
		waterGuide.onActivateSlotItemFunc = delegate
		{
			MultiPageUIManager.Instance.OpenUI(1);
		};
		return waterGuide;
	}

	/// <summary>
	/// Hydroponic guide book valued at 25, opened as multi-page index 2.
	/// </summary>
	public GameItem HydroponicGuide()
	{
		GameItem hydroponicGuide = GameItem.Empty().SetSpriteAndShape("Items/items_misc", "book3");
		hydroponicGuide.name = LocHelper.GetLocalizedItem("item_hydroponic_guide_name");
		hydroponicGuide.shortDescription = LocHelper.GetLocalizedItem("item_hydroponic_guide_desc");
		hydroponicGuide.EnableTag("DOCUMENT", delete_not_set: false);
		hydroponicGuide.SetGameItemType("DOCUMENT");
		hydroponicGuide.EnableTag("IMPORTANT_TAG", delete_not_set: false);
		hydroponicGuide.EnableTag("GUIDE_PAPER_TAG");
		BookHelper.InitGuide(hydroponicGuide);
		hydroponicGuide.unitValue = 25L;
		hydroponicGuide.canActivateSlotItemFunc = (GameItem _, GameInventory _, SlotMarker _) => HealthData.CanRead();
		hydroponicGuide.mayActivateSlotItemFunc = (GameItem _, GameInventory _, SlotMarker _) => HealthData.CanRead();
		hydroponicGuide.onActivateSlotItemFunc = delegate
		{
			MultiPageUIManager.Instance.OpenUI(2);
		};
		return hydroponicGuide;
	}

	/// <summary>
	/// Chemistry guide book valued at 50, opened as multi-page index 3.
	/// </summary>
	public GameItem ChemistryGuide()
	{
		GameItem chemistryGuide = GameItem.Empty().SetSpriteAndShape("Items/items_misc", "book2");
		chemistryGuide.name = LocHelper.GetLocalizedItem("item_chemistry_guide_name");
		chemistryGuide.shortDescription = LocHelper.GetLocalizedItem("item_chemistry_guide_desc");
		chemistryGuide.EnableTag("DOCUMENT", delete_not_set: false);
		chemistryGuide.SetGameItemType("DOCUMENT");
		chemistryGuide.EnableTag("IMPORTANT_TAG", delete_not_set: false);
		chemistryGuide.EnableTag("GUIDE_PAPER_TAG");
		BookHelper.InitGuide(chemistryGuide);
		chemistryGuide.unitValue = 50L;
		chemistryGuide.canActivateSlotItemFunc = (GameItem _, GameInventory _, SlotMarker _) => HealthData.CanRead();
		chemistryGuide.mayActivateSlotItemFunc = (GameItem _, GameInventory _, SlotMarker _) => HealthData.CanRead();
		chemistryGuide.onActivateSlotItemFunc = delegate
		{
			MultiPageUIManager.Instance.OpenUI(3);
		};
		return chemistryGuide;
	}

	/// <summary>
	/// Aug ID guide sheet; the name comes from the UI table and activation opens
	/// PaperUIManager.OpenAugIdGuide.
	/// </summary>
	public GameItem AugIdGuide()
	{
		GameItem augIDGuide = GameItem.Empty().SetSpriteAndShape("Items/items_misc", "aug_id_guide");
		augIDGuide.name = LocHelper.GetLocalizedUI("ui_aug_guide_name");
		augIDGuide.EnableTag("DOCUMENT", delete_not_set: false);
		augIDGuide.SetGameItemType("DOCUMENT");
		augIDGuide.EnableTag("IMPORTANT_TAG", delete_not_set: false);
		augIDGuide.EnableTag("GUIDE_PAPER_TAG");
		augIDGuide.unitValue = 50L;
		augIDGuide.canActivateSlotItemFunc = (GameItem _, GameInventory _, SlotMarker _) => HealthData.CanRead();
		augIDGuide.mayActivateSlotItemFunc = (GameItem _, GameInventory _, SlotMarker _) => HealthData.CanRead();
		augIDGuide.onActivateSlotItemFunc = delegate
		{
			PaperUIManager.Instance.OpenAugIdGuide();
		};
		return augIDGuide;
	}

	/// <summary>
	/// Injector guide sheet opened through PaperUIManager.OpenInjectorGuide.
	/// </summary>
	public GameItem InjectorGuide()
	{
		GameItem injectorGuide = GameItem.Empty().SetSpriteAndShape("Items/items_misc", "guide5");
		injectorGuide.name = LocHelper.GetLocalizedItem("item_injector_guide_name");
		injectorGuide.shortDescription = LocHelper.GetLocalizedItem("item_injector_guide_desc");
		injectorGuide.EnableTag("DOCUMENT", delete_not_set: false);
		injectorGuide.SetGameItemType("DOCUMENT");
		injectorGuide.EnableTag("IMPORTANT_TAG", delete_not_set: false);
		injectorGuide.EnableTag("GUIDE_PAPER_TAG");
		BookHelper.InitPaperGuide(injectorGuide);
		injectorGuide.unitValue = 50L;
		injectorGuide.canActivateSlotItemFunc = (GameItem _, GameInventory _, SlotMarker _) => HealthData.CanRead();
		injectorGuide.mayActivateSlotItemFunc = (GameItem _, GameInventory _, SlotMarker _) => HealthData.CanRead();
		injectorGuide.onActivateSlotItemFunc = delegate
		{
			PaperUIManager.Instance.OpenInjectorGuide();
		};
		return injectorGuide;
	}

	/// <summary>
	/// Stamp guide sheet opened through PaperUIManager.OpenStampGuide.
	/// </summary>
	public GameItem StampGuide()
	{
		GameItem stampGuide = GameItem.Empty().SetSpriteAndShape("Items/items_misc", "guide3");
		stampGuide.name = LocHelper.GetLocalizedItem("item_stamp_guide_name");
		stampGuide.shortDescription = LocHelper.GetLocalizedItem("item_stamp_guide_desc");
		stampGuide.EnableTag("DOCUMENT", delete_not_set: false);
		stampGuide.SetGameItemType("DOCUMENT");
		stampGuide.EnableTag("IMPORTANT_TAG", delete_not_set: false);
		stampGuide.EnableTag("GUIDE_PAPER_TAG");
		BookHelper.InitPaperGuide(stampGuide);
		stampGuide.unitValue = 50L;
		stampGuide.canActivateSlotItemFunc = (GameItem _, GameInventory _, SlotMarker _) => HealthData.CanRead();
		stampGuide.mayActivateSlotItemFunc = (GameItem _, GameInventory _, SlotMarker _) => HealthData.CanRead();
		stampGuide.onActivateSlotItemFunc = delegate
		{
			PaperUIManager.Instance.OpenStampGuide();
		};
		return stampGuide;
	}

	/// <summary>
	/// Logo checker: tagged like a guide, but both predicates return true, so it opens the logo
	/// panel without a CanRead check.
	/// </summary>
	public GameItem LogoChecker()
	{
		GameItem logoChecker = GameItem.Empty().SetSpriteAndShape("Items/items_misc", "republic_logo_checker");
		logoChecker.name = LocHelper.GetLocalizedItem("item_logo_checker_name");
		logoChecker.shortDescription = LocHelper.GetLocalizedItem("item_logo_checker_desc");
		logoChecker.EnableTag("DOCUMENT", delete_not_set: false);
		logoChecker.SetGameItemType("DOCUMENT");
		logoChecker.EnableTag("IMPORTANT_TAG", delete_not_set: false);
		logoChecker.EnableTag("GUIDE_PAPER_TAG");
		logoChecker.unitValue = 50L;
		logoChecker.canActivateSlotItemFunc = (GameItem _, GameInventory _, SlotMarker _) => true;
		logoChecker.mayActivateSlotItemFunc = (GameItem _, GameInventory _, SlotMarker _) => true;
		logoChecker.onActivateSlotItemFunc = delegate
		{
			RepublicLogoUIManager.Instance.OpenPanel();
		};
		return logoChecker;
	}

	/// <summary>
	/// Cigarette color sheet; it has no GUIDE_PAPER_TAG and, like the logo checker, is not gated by
	/// CanRead.
	/// </summary>
	public GameItem CigaretteColor()
	{
		GameItem cigaretteColor = GameItem.Empty().SetSpriteAndShape("Items/itematlas", "cigarette_color_guide");
		cigaretteColor.name = LocHelper.GetLocalizedItem("item_cigarette_color_name");
		cigaretteColor.shortDescription = LocHelper.GetLocalizedItem("item_cigarette_color_desc");
		cigaretteColor.EnableTag("DOCUMENT", delete_not_set: false);
		cigaretteColor.SetGameItemType("DOCUMENT");
		cigaretteColor.EnableTag("IMPORTANT_TAG", delete_not_set: false);
		cigaretteColor.unitValue = 50L;
		cigaretteColor.canActivateSlotItemFunc = (GameItem _, GameInventory _, SlotMarker _) => true;
		cigaretteColor.mayActivateSlotItemFunc = (GameItem _, GameInventory _, SlotMarker _) => true;
		cigaretteColor.onActivateSlotItemFunc = delegate
		{
			PaperUIManager.Instance.OpenCigaretteColor();
		};
		return cigaretteColor;
	}

	/// <summary>
	/// Contract document on the deed sprite; activation under the CanRead gate opens
	/// PaperUIManager.OpenContract.
	/// </summary>
	public GameItem MentorContract(string title = "Title", string body = "Body", string signature = "")
	{
		GameItem mentorContract = GameItem.Empty().SetSpriteAndShape("Items/items_misc", "deed");
		mentorContract.name = LocHelper.GetLocalizedItem("item_mentor_contract_name");
		mentorContract.shortDescription = LocHelper.GetLocalizedItem("item_mentor_contract_desc");
		mentorContract.EnableTag("DOCUMENT", delete_not_set: false);
		mentorContract.SetGameItemType("DOCUMENT");
		mentorContract.EnableTag("IMPORTANT_TAG", delete_not_set: false);
		BookHelper.InitPaperGuide(mentorContract);
		mentorContract.unitValue = 0L;
		mentorContract.canActivateSlotItemFunc = (GameItem _, GameInventory _, SlotMarker _) => HealthData.CanRead();
		mentorContract.mayActivateSlotItemFunc = (GameItem _, GameInventory _, SlotMarker _) => HealthData.CanRead();
		mentorContract.onActivateSlotItemFunc = delegate
		{
			PaperUIManager.Instance.OpenContract();
		};
		return mentorContract;
	}

	/// <summary>
	/// Deed document; same setup as the mentor contract except the texts and the OpenDeed panel.
	/// </summary>
	public GameItem Deed(string title = "Title", string body = "Body", string signature = "")
	{
		GameItem deed = GameItem.Empty().SetSpriteAndShape("Items/items_misc", "deed");
		deed.name = LocHelper.GetLocalizedItem("item_deed_name");
		deed.shortDescription = LocHelper.GetLocalizedItem("item_deed_desc");
		deed.EnableTag("DOCUMENT", delete_not_set: false);
		deed.SetGameItemType("DOCUMENT");
		deed.EnableTag("IMPORTANT_TAG", delete_not_set: false);
		BookHelper.InitPaperGuide(deed);
		deed.unitValue = 0L;
		deed.canActivateSlotItemFunc = (GameItem _, GameInventory _, SlotMarker _) => HealthData.CanRead();
		deed.mayActivateSlotItemFunc = (GameItem _, GameInventory _, SlotMarker _) => HealthData.CanRead();
		deed.onActivateSlotItemFunc = delegate
		{
			PaperUIManager.Instance.OpenDeed();
		};
		return deed;
	}

	/// <summary>
	/// Permit document with the same tags and paper-guide setup as the deed but no activation
	/// delegates in this builder.
	/// </summary>
	public GameItem BusinessPermit()
	{
		GameItem businessPermit = GameItem.Empty().SetSpriteAndShape("Items/items_misc", "deed");
		businessPermit.name = LocHelper.GetLocalizedItem("item_business_permit_name");
		businessPermit.shortDescription = LocHelper.GetLocalizedItem("item_business_permit_desc");
		businessPermit.EnableTag("DOCUMENT", delete_not_set: false);
		businessPermit.SetGameItemType("DOCUMENT");
		businessPermit.EnableTag("IMPORTANT_TAG", delete_not_set: false);
		BookHelper.InitPaperGuide(businessPermit);
		businessPermit.unitValue = 0L;
		return businessPermit;
	}

	/// <summary>
	/// Procurement slip that counts down a day tag at each cycle end and disappears after the
	/// countdown runs out.
	/// </summary>
	public GameItem ProcurementSlip()
	{
		GameItem procurement = GameItem.Empty().SetSpriteAndShape("Items/itematlas", "slip");
		procurement.name = LocHelper.GetLocalizedItem("item_procurement_slip_name");
		procurement.EnableTag("DOCUMENT", delete_not_set: false);
		procurement.SetGameItemType("DOCUMENT");
		procurement.unitValue = 0L;
		procurement.canActivateSlotItemFunc = (GameItem _, GameInventory _, SlotMarker _) => true;
		procurement.mayActivateSlotItemFunc = (GameItem _, GameInventory _, SlotMarker _) => true;
		procurement.onActivateSlotItemFunc = delegate(GameItem curItem, GameInventory _, SlotMarker _)
		{
			// The slip item itself is passed to the UI so it can show this slip's own data.
			PaperUIManager.Instance.OpenSlipUI(curItem);
		};
		procurement.onCycleEndSlotItemFunc = delegate(GameItem curItem, GameInventory _, SlotMarker _)
		{
			// Countdown trace: PROCUREMENT_DAY 2 becomes 1, then 0; at the next cycle end 0 - 1 =
			// -1 is negative and the slip is destroyed, so a slip starting at N survives N cycle
			// ends.
			int num = curItem.GetTagReadonly("PROCUREMENT_DAY").GetInt() - 1;
			if (num < 0)
			{
				curItem.Destroy();
			}
			else
			{
				curItem.ModifyTag("PROCUREMENT_DAY", delegate(TagState state)
				{
					// Enable() is applied before SetInt so the tag is active whenever a new day
					// count is stored.
					state.Enable().SetInt(num);
				});
			}
		};
		return procurement;
	}

	/// <summary>
	/// General slip document that is always activatable and hands the item itself to the general
	/// slip UI.
	/// </summary>
	public GameItem Slip()
	{
		GameItem slip = GameItem.Empty().SetSpriteAndShape("Items/items_misc", "slip");
		slip.name = LocHelper.GetLocalizedItem("item_slip_name");
		slip.SetGameItemType("DOCUMENT");
		slip.unitValue = 0L;
		slip.canActivateSlotItemFunc = (GameItem _, GameInventory _, SlotMarker _) => true;
		slip.mayActivateSlotItemFunc = (GameItem _, GameInventory _, SlotMarker _) => true;
		slip.onActivateSlotItemFunc = delegate(GameItem curItem, GameInventory _, SlotMarker _)
		{
			PaperUIManager.Instance.OpenGeneralSlipUI(curItem);
		};
		return slip;
	}

	/// <summary>
	/// Handwritten note whose content is stored entirely in tags.
	/// </summary>
	public GameItem Handnote()
	{
		GameItem handnote = GameItem.Empty().SetSpriteAndShape("Items/items_misc", "handnote");
		handnote.name = LocHelper.GetLocalizedItem("item_handnote_name");
		handnote.shortDescription = LocHelper.GetLocalizedItem("item_handnote_desc");
		// Title, body and signature start as empty strings and the font as 1; each tag is enabled
		// so it exists on every new note.
		handnote.ModifyTag("HANDNOTE_TITLE", delegate(TagState state)
		{
			state.Enable().SetString("");
		});
		handnote.ModifyTag("HANDNOTE_BODY", delegate(TagState state)
		{
			state.Enable().SetString("");
		});
		handnote.ModifyTag("HANDNOTE_SIGN", delegate(TagState state)
		{
			state.Enable().SetString("");
		});
		handnote.ModifyTag("HANDNOTE_FONT", delegate(TagState state)
		{
			state.Enable().SetInt(1);
		});
		handnote.SetGameItemType("DOCUMENT");
		handnote.EnableTag("IMPORTANT_TAG", delete_not_set: false);
		handnote.unitValue = 0L;
		handnote.canActivateSlotItemFunc = (GameItem _, GameInventory _, SlotMarker _) => true;
		handnote.mayActivateSlotItemFunc = (GameItem _, GameInventory _, SlotMarker _) => true;
		// The panel receives the note itself, so each note carries its own HANDNOTE_* values
		// rather than sharing text.
		handnote.onActivateSlotItemFunc = delegate(GameItem curItem, GameInventory _, SlotMarker _)
		{
			HandnoteUIManager.Instance.OpenPanel(curItem);
		};
		return handnote;
	}

	/// <summary>
	/// ID cards are DOCUMENT-typed, always activatable, valued at 0 and flagged IMPORTANT_TAG; only
	/// the sprite, texts and opened panel vary.
	/// </summary>
	public GameItem JoeWildCard()
	{
		GameItem joeCard = GameItem.Empty().SetSpriteAndShape("Items/items_misc", "card_wild");
		joeCard.name = LocHelper.GetLocalizedItem("item_joe_card_name");
		joeCard.flavorText = LocHelper.GetLocalizedItem("item_joe_card_flavor");
		joeCard.unitValue = 0L;
		joeCard.canActivateSlotItemFunc = (GameItem _, GameInventory _, SlotMarker _) => true;
		joeCard.mayActivateSlotItemFunc = (GameItem _, GameInventory _, SlotMarker _) => true;
		joeCard.SetGameItemType("DOCUMENT");
		joeCard.EnableTag("IMPORTANT_TAG", delete_not_set: false);
		AudioHelper.InitCartonCard(joeCard);
		joeCard.onActivateSlotItemFunc = delegate
		{
			// The wild card toggles its panel, while the other cards call Open methods.
			PaperUIManager.Instance.ToggleJoeCard();
		};
		return joeCard;
	}

	/// <summary>
	/// Brewer card; activation opens PaperUIManager.OpenBrewerCard.
	/// </summary>
	public GameItem CardBrewer()
	{
		GameItem brewerCard = GameItem.Empty().SetSpriteAndShape("Items/items_misc", "card_brewer");
		brewerCard.name = LocHelper.GetLocalizedItem("item_card_brewer_name");
		brewerCard.flavorText = LocHelper.GetLocalizedItem("item_card_brewer_flavor");
		brewerCard.unitValue = 0L;
		brewerCard.canActivateSlotItemFunc = (GameItem _, GameInventory _, SlotMarker _) => true;
		brewerCard.mayActivateSlotItemFunc = (GameItem _, GameInventory _, SlotMarker _) => true;
		brewerCard.SetGameItemType("DOCUMENT");
		brewerCard.EnableTag("IMPORTANT_TAG", delete_not_set: false);
		AudioHelper.InitCartonCard(brewerCard);
		brewerCard.onActivateSlotItemFunc = delegate
		{
			PaperUIManager.Instance.OpenBrewerCard();
		};
		return brewerCard;
	}

	/// <summary>
	/// Mining card; activation opens PaperUIManager.OpenMiningCard.
	/// </summary>
	public GameItem CardMining()
	{
		GameItem miningCard = GameItem.Empty().SetSpriteAndShape("Items/items_misc", "card_mining");
		miningCard.name = LocHelper.GetLocalizedItem("item_card_mining_name");
		miningCard.flavorText = LocHelper.GetLocalizedItem("item_card_mining_flavor");
		miningCard.unitValue = 0L;
		miningCard.canActivateSlotItemFunc = (GameItem _, GameInventory _, SlotMarker _) => true;
		miningCard.mayActivateSlotItemFunc = (GameItem _, GameInventory _, SlotMarker _) => true;
		miningCard.SetGameItemType("DOCUMENT");
		AudioHelper.InitCartonCard(miningCard);
		miningCard.EnableTag("IMPORTANT_TAG", delete_not_set: false);
		miningCard.onActivateSlotItemFunc = delegate
		{
			PaperUIManager.Instance.OpenMiningCard();
		};
		return miningCard;
	}

	/// <summary>
	/// Pharma card; activation opens PaperUIManager.OpenPharmaCard.
	/// </summary>
	public GameItem CardPharma()
	{
		GameItem pharmaCard = GameItem.Empty().SetSpriteAndShape("Items/items_misc", "card_pharma");
		pharmaCard.name = LocHelper.GetLocalizedItem("item_card_pharma_name");
		pharmaCard.flavorText = LocHelper.GetLocalizedItem("item_card_pharma_flavor");
		pharmaCard.unitValue = 0L;
		pharmaCard.canActivateSlotItemFunc = (GameItem _, GameInventory _, SlotMarker _) => true;
		pharmaCard.mayActivateSlotItemFunc = (GameItem _, GameInventory _, SlotMarker _) => true;
		pharmaCard.SetGameItemType("DOCUMENT");
		AudioHelper.InitCartonCard(pharmaCard);
		pharmaCard.EnableTag("IMPORTANT_TAG", delete_not_set: false);
		pharmaCard.onActivateSlotItemFunc = delegate
		{
			PaperUIManager.Instance.OpenPharmaCard();
		};
		return pharmaCard;
	}

	/// <summary>
	/// Chem card; activation opens PaperUIManager.OpenChemCard.
	/// </summary>
	public GameItem CardChem()
	{
		GameItem chemCard = GameItem.Empty().SetSpriteAndShape("Items/items_misc", "card_chem");
		chemCard.name = LocHelper.GetLocalizedItem("item_card_chem_name");
		chemCard.flavorText = LocHelper.GetLocalizedItem("item_card_chem_flavor");
		chemCard.unitValue = 0L;
		chemCard.canActivateSlotItemFunc = (GameItem _, GameInventory _, SlotMarker _) => true;
		chemCard.mayActivateSlotItemFunc = (GameItem _, GameInventory _, SlotMarker _) => true;
		chemCard.SetGameItemType("DOCUMENT");
		AudioHelper.InitCartonCard(chemCard);
		chemCard.EnableTag("IMPORTANT_TAG", delete_not_set: false);
		chemCard.onActivateSlotItemFunc = delegate
		{
			PaperUIManager.Instance.OpenChemCard();
		};
		return chemCard;
	}

	public GameItem CardRev()
	{
		GameItem revCard = GameItem.Empty().SetSpriteAndShape("Items/items_misc", "card_rev");
		revCard.name = LocHelper.GetLocalizedItem("item_card_rev_name");
		revCard.flavorText = LocHelper.GetLocalizedItem("item_card_rev_flavor");
		revCard.unitValue = 0L;
		revCard.canActivateSlotItemFunc = (GameItem _, GameInventory _, SlotMarker _) => true;
		revCard.mayActivateSlotItemFunc = (GameItem _, GameInventory _, SlotMarker _) => true;
		revCard.SetGameItemType("DOCUMENT");
		AudioHelper.InitCartonCard(revCard);
		revCard.EnableTag("IMPORTANT_TAG", delete_not_set: false);
		revCard.onActivateSlotItemFunc = delegate
		{
			// Uses the generic OpenCard with the key "card_rev" and a null item, whereas the
			// security slip passes its own item to the same method.
			PaperUIManager.Instance.OpenCard("card_rev", null);
		};
		return revCard;
	}

	public GameItem GunPermit1()
	{
		GameItem gunPermit1 = GameItem.Empty().SetSpriteAndShape("Items/items_misc", "permit_gun_1");
		gunPermit1.name = LocHelper.GetLocalizedItem("item_permit_gun_1_name");
		gunPermit1.shortDescription = LocHelper.GetLocalizedItem("item_permit_gun_1_desc");
		gunPermit1.flavorText = LocHelper.GetLocalizedItem("item_permit_gun_1_flavor");
		gunPermit1.unitValue = 0L;
		gunPermit1.SetGameItemType("DOCUMENT");
		gunPermit1.EnableTag("IMPORTANT_TAG", delete_not_set: false);
		// A new chain list is built per permit, so the three permits never share one mutable list.
		List<string> chain = new List<string> { "FIREARM", "AMMUNITION" };
		// Level 1; GunPermit2 and GunPermit3 pass 2 and 3 with an identical chain.
		PermitHelper.InitPermitItem(gunPermit1, 1, chain);
		return gunPermit1;
	}

	public GameItem GunPermit2()
	{
		GameItem gunPermit2 = GameItem.Empty().SetSpriteAndShape("Items/items_misc", "permit_gun_2");
		gunPermit2.name = LocHelper.GetLocalizedItem("item_permit_gun_2_name");
		gunPermit2.shortDescription = LocHelper.GetLocalizedItem("item_permit_gun_2_desc");
		gunPermit2.flavorText = LocHelper.GetLocalizedItem("item_permit_gun_2_flavor");
		gunPermit2.unitValue = 0L;
		gunPermit2.SetGameItemType("DOCUMENT");
		gunPermit2.EnableTag("IMPORTANT_TAG", delete_not_set: false);
		List<string> chain = new List<string> { "FIREARM", "AMMUNITION" };
		PermitHelper.InitPermitItem(gunPermit2, 2, chain);
		return gunPermit2;
	}

	public GameItem GunPermit3()
	{
		GameItem gunPermit3 = GameItem.Empty().SetSpriteAndShape("Items/items_misc", "permit_gun_3");
		gunPermit3.name = LocHelper.GetLocalizedItem("item_permit_gun_3_name");
		gunPermit3.shortDescription = LocHelper.GetLocalizedItem("item_permit_gun_3_desc");
		gunPermit3.flavorText = LocHelper.GetLocalizedItem("item_permit_gun_3_flavor");
		gunPermit3.unitValue = 0L;
		gunPermit3.SetGameItemType("DOCUMENT");
		gunPermit3.EnableTag("IMPORTANT_TAG", delete_not_set: false);
		List<string> chain = new List<string> { "FIREARM", "AMMUNITION" };
		PermitHelper.InitPermitItem(gunPermit3, 3, chain);
		return gunPermit3;
	}

	/// <summary>
	/// Security slip: always activatable, opens the card view with its own item so the view gets
	/// this slip's data, and uses paper-sheet audio.
	/// </summary>
	public GameItem SecSlip()
	{
		GameItem secSlip = GameItem.Empty().SetSpriteAndShape("Items/items_misc", "sec_slip");
		secSlip.name = LocHelper.GetLocalizedItem("item_sec_slip_name");
		secSlip.shortDescription = LocHelper.GetLocalizedItem("item_sec_slip_desc");
		secSlip.unitValue = 0L;
		secSlip.canActivateSlotItemFunc = (GameItem _, GameInventory _, SlotMarker _) => true;
		secSlip.mayActivateSlotItemFunc = (GameItem _, GameInventory _, SlotMarker _) => true;
		secSlip.SetGameItemType("DOCUMENT");
		secSlip.onActivateSlotItemFunc = delegate(GameItem curItem, GameInventory _, SlotMarker _)
		{
			PaperUIManager.Instance.OpenCard("sec_slip", curItem);
		};
		AudioHelper.InitPaperSheet(secSlip);
		return secSlip;
	}

	/// <summary>
	/// Wanted poster that is always activatable and opens the wanted paper view.
	/// </summary>
	public GameItem WantedPaper()
	{
		GameItem wantedPaper = GameItem.Empty().SetSpriteAndShape("Items/itematlas", "paper_wanted");
		wantedPaper.name = LocHelper.GetLocalizedItem("item_wanted_paper_name");
		wantedPaper.unitValue = 0L;
		wantedPaper.EnableTag("IMPORTANT_TAG", delete_not_set: false);
		wantedPaper.canActivateSlotItemFunc = (GameItem _, GameInventory _, SlotMarker _) => true;
		wantedPaper.mayActivateSlotItemFunc = (GameItem _, GameInventory _, SlotMarker _) => true;
		wantedPaper.SetGameItemType("DOCUMENT");
		wantedPaper.onActivateSlotItemFunc = delegate
		{
			PaperUIManager.Instance.OpenWantedPaper();
		};
		AudioHelper.InitPaperSheet(wantedPaper);
		return wantedPaper;
	}

	/// <summary>
	/// The codeword item is built entirely by IntelHelper.
	/// </summary>
	public GameItem RevCodeword()
	{
		return IntelHelper.CreateRevCodeword();
	}

	/// <summary>
	/// Dossier folder: a 10x10 grid container that cannot be taken out of its inventory, accepts a
	/// fixed set of tags, and updates its sprite to match its contents.
	/// </summary>
	public GameItem Dossier()
	{
		var (window, gameGridInventory) = DirectoryUtils.CreateGridWindow(10, 10);
		GameItem dossier = GameItem.Empty().SetSpriteAndShape("Items/dossier", "dossier_0").SetContentWindow(window);
		dossier.name = LocHelper.GetLocalizedItem("item_dossier_name");
		dossier.shortDescription = LocHelper.GetLocalizedItem("item_dossier_desc");
		ContainerHelper.InitContainerItemTagOnly(dossier);
		dossier.EnableTag("IMPORTANT_TAG", delete_not_set: false);
		// Returning false here blocks removing the dossier itself from its inventory; drain,
		// faucet and trashcan use the same lock-in.
		dossier.mayInventoryRemoveItemFunc = (GameItem _, GameInventory _) => false;
		// The tutorial hook runs on each insertion, while sprite updates run in the End hooks,
		// after the add or removal has completed.
		gameGridInventory.onSlotAddItemFunc = delegate(GameItem curItem, GameInventory _, SlotMarker _)
		{
			TutorialUIManager.Instance.OnDossierInserted();
		};
		gameGridInventory.onSlotAddItemEndFunc = delegate(GameItem curItem, GameInventory _, SlotMarker _)
		{
			SpriteHelper.UpdateDossierSprite(gameGridInventory, dossier);
		};
		gameGridInventory.onSlotRemoveItemEndFunc = delegate(GameItem curItem, GameInventory _, SlotMarker _)
		{
			SpriteHelper.UpdateDossierSprite(gameGridInventory, dossier);
		};
		// Items get in only if they carry one of these tags; SCAV_TOKEN_TAG and GAMBLERS_COIN_TAG
		// are the tags enabled by ScavToken and GamblersCoin below, which is how those items fit.
		ContainerHelper.AllowOnlyTaggedItemsOr(gameGridInventory, new string[] { "DOCUMENT", "LOTTERY_PAPER_TAG", "MAGNIFYING_GLASS", "LABELER", "LABELER_BLUE", "SHOWCASE_SPECIAL_ITEM_TAG", "MARKING_PEN_TAG", "SCAV_TOKEN_TAG", "GAMBLERS_COIN_TAG" }, true);
		// When the dossier unloads a child, the child is added to the shared back inventory on
		// EmporiumEntry instead of being dropped.
		dossier.onUnloadChildItemFunc = delegate(GameItem _, GameItem child)
		{
			GraphUtils.EmporiumTryAdd(EmporiumEntry.Instance.backInvinvElement, child);
		};
		dossier.unitValue = 0L;
		AudioHelper.InitDossier(dossier);
		return dossier;
	}

	/// <summary>
	/// Trashcan container with the same grid, lock-in and unload handling as the dossier, plus a
	/// global reference to its grid.
	/// </summary>
	public GameItem Trashcan()
	{
		var (window, gridInv) = DirectoryUtils.CreateGridWindow(10, 10);
		GameItem trashCan = GameItem.Empty().SetSpriteAndShape("Items/items_furniture", "trashcan0").SetContentWindow(window);
		trashCan.name = LocHelper.GetLocalizedItem("item_trashcan_name");
		trashCan.shortDescription = LocHelper.GetLocalizedItem("item_trashcan_desc");
		ContainerHelper.InitContainerItemTagOnly(trashCan);
		AudioHelper.InitTrashcan(trashCan);
		trashCan.EnableTag("IMPORTANT_TAG", delete_not_set: false);
		trashCan.mayInventoryRemoveItemFunc = (GameItem _, GameInventory _) => false;
		// The grid is stored on the EmporiumEntry singleton; that field holds one reference, so
		// building another trashcan overwrites it with the newer grid.
		EmporiumEntry.Instance.trashcanInvElement = gridInv;
		gridInv.onSlotAddItemEndFunc = delegate(GameItem curItem, GameInventory _, SlotMarker _)
		{
			SpriteHelper.UpdateTrashcanSprite(gridInv, trashCan);
		};
		gridInv.onSlotRemoveItemEndFunc = delegate(GameItem curItem, GameInventory _, SlotMarker _)
		{
			SpriteHelper.UpdateTrashcanSprite(gridInv, trashCan);
		};
		// The filter is keyed on IS_OWNED_TAG; the two false arguments configure the helper's
		// filter mode.
		ContainerHelper.AllowOnlyTaggedItem(gridInv, "IS_OWNED_TAG", false, false);
		trashCan.onUnloadChildItemFunc = delegate(GameItem _, GameItem child)
		{
			GraphUtils.EmporiumTryAdd(EmporiumEntry.Instance.backInvinvElement, child);
		};
		trashCan.unitValue = 0L;
		return trashCan;
	}

	/// <summary>
	/// Fixed furniture piece: named, valued at 0 and blocked from removal, with no other behaviour
	/// here.
	/// </summary>
	public GameItem Drain()
	{
		GameItem drainItem = GameItem.Empty().SetSpriteAndShape("Items/items_furniture", "drain");
		drainItem.name = LocHelper.GetLocalizedItem("item_drain_name");
		drainItem.shortDescription = LocHelper.GetLocalizedItem("item_drain_desc");
		drainItem.unitValue = 0L;
		drainItem.EnableTag("IMPORTANT_TAG", delete_not_set: false);
		drainItem.mayInventoryRemoveItemFunc = (GameItem _, GameInventory _) => false;
		return drainItem;
	}

	/// <summary>
	/// Like the drain, plus IS_TOOLTIP_DISABLED_TAG to suppress its tooltip.
	/// </summary>
	public GameItem Faucet()
	{
		GameItem faucetItem = GameItem.Empty().SetSpriteAndShape("Items/items_furniture", "faucet");
		faucetItem.name = LocHelper.GetLocalizedItem("item_faucet_name");
		faucetItem.shortDescription = LocHelper.GetLocalizedItem("item_faucet_desc");
		faucetItem.unitValue = 0L;
		faucetItem.EnableTag("IMPORTANT_TAG", delete_not_set: false);
		faucetItem.mayInventoryRemoveItemFunc = (GameItem _, GameInventory _) => false;
		faucetItem.EnableTag("IS_TOOLTIP_DISABLED_TAG", delete_not_set: false);
		return faucetItem;
	}

	/// <summary>
	/// Ingot guide book; BookHelper.InitBookItem registers it under "INGOT_BOOK" before the guide
	/// setup, and activation opens multi-page index 5.
	/// </summary>
	public GameItem IngotGuide()
	{
		GameItem item = GameItem.Empty().SetSpriteAndShape("Items/items_misc", "book4");
		item.name = LocHelper.GetLocalizedItem("item_ingot_book_name");
		BookHelper.InitBookItem(item, "INGOT_BOOK");
		item.SetGameItemType("DOCUMENT");
		item.EnableTag("IMPORTANT_TAG", delete_not_set: false);
		BookHelper.InitGuide(item);
		item.unitValue = 25L;
		item.canActivateSlotItemFunc = (GameItem _, GameInventory _, SlotMarker _) => HealthData.CanRead();
		item.mayActivateSlotItemFunc = (GameItem _, GameInventory _, SlotMarker _) => HealthData.CanRead();
		item.onActivateSlotItemFunc = delegate
		{
			MultiPageUIManager.Instance.OpenUI(5);
		};
		return item;
	}

	/// <summary>
	/// Wine guide book valued at 25; activation opens multi-page index 7.
	/// </summary>
	public GameItem WineGuide()
	{
		GameItem guide = GameItem.Empty().SetSpriteAndShape("Items/items_misc", "book5");
		guide.name = LocHelper.GetLocalizedItem("item_wine_book_name");
		guide.EnableTag("DOCUMENT", delete_not_set: false);
		guide.SetGameItemType("DOCUMENT");
		guide.EnableTag("IMPORTANT_TAG", delete_not_set: false);
		guide.EnableTag("GUIDE_PAPER_TAG");
		BookHelper.InitGuide(guide);
		guide.unitValue = 25L;
		guide.canActivateSlotItemFunc = (GameItem _, GameInventory _, SlotMarker _) => HealthData.CanRead();
		guide.mayActivateSlotItemFunc = (GameItem _, GameInventory _, SlotMarker _) => HealthData.CanRead();
		guide.onActivateSlotItemFunc = delegate
		{
			MultiPageUIManager.Instance.OpenUI(7);
		};
		return guide;
	}

	/// <summary>
	/// Keycards can always be selected; using one on another item requires the card and the target
	/// to be owned and the target to be a locked container.
	/// </summary>
	public GameItem SecKeycard()
	{
		GameItem secKeycard = GameItem.Empty().SetSpriteAndShape("Items/items_misc", "sec_keycard");
		secKeycard.name = LocHelper.GetLocalizedItem("item_sec_keycard_name");
		secKeycard.flavorText = LocHelper.GetLocalizedItem("item_sec_keycard_flavor");
		secKeycard.shortDescription = LocHelper.GetLocalizedItem("item_sec_keycard_desc");
		ContrabandHelper.InitContrabandItem(secKeycard, 2);
		secKeycard.SetGameItemType("ACCESS_CARD");
		AudioHelper.InitPlasticCard(secKeycard);
		secKeycard.unitValue = 100L;
		secKeycard.maySelectSlotItemFunc = (GameItem _, GameInventory _, SlotMarker _) => true;
		secKeycard.canSelectSlotItemFunc = (GameItem item, GameInventory _, SlotMarker _) => true;
		// The may and can targeting predicates are identical, so the UI hint and the actual use
		// agree.
		secKeycard.mayItemTargetItemFunc = (GameItem s, GameItem t) => GeneralHelper.IsItemOwned(s) && GeneralHelper.IsItemOwned(t) && LockHelper.IsLockedContainer(t);
		secKeycard.canItemTargetItemFunc = (GameItem s, GameItem t) => GeneralHelper.IsItemOwned(s) && GeneralHelper.IsItemOwned(t) && LockHelper.IsLockedContainer(t);
		secKeycard.onItemTargetItemFunc = delegate(GameItem s, GameItem t)
		{
			// TryOpenLock gets the card, the target and this card's lock ID; whether the lock
			// opens is decided in LockHelper.
			LockHelper.TryOpenLock(s, t, "LOCK_ID_SEC");
		};
		return secKeycard;
	}

	/// <summary>
	/// Science keycard: contraband level 2, value 100, lock ID LOCK_ID_SCI.
	/// </summary>
	public GameItem SciKeycard()
	{
		GameItem sciKeycard = GameItem.Empty().SetSpriteAndShape("Items/items_misc", "sci_card");
		sciKeycard.name = LocHelper.GetLocalizedItem("item_sci_keycard_name");
		sciKeycard.flavorText = LocHelper.GetLocalizedItem("item_sci_keycard_flavor");
		sciKeycard.shortDescription = LocHelper.GetLocalizedItem("item_sci_keycard_desc");
		ContrabandHelper.InitContrabandItem(sciKeycard, 2);
		sciKeycard.SetGameItemType("ACCESS_CARD");
		sciKeycard.unitValue = 100L;
		AudioHelper.InitPlasticCard(sciKeycard);
		sciKeycard.maySelectSlotItemFunc = (GameItem _, GameInventory _, SlotMarker _) => true;
		sciKeycard.canSelectSlotItemFunc = (GameItem item, GameInventory _, SlotMarker _) => true;
		sciKeycard.mayItemTargetItemFunc = (GameItem s, GameItem t) => GeneralHelper.IsItemOwned(s) && GeneralHelper.IsItemOwned(t) && LockHelper.IsLockedContainer(t);
		sciKeycard.canItemTargetItemFunc = (GameItem s, GameItem t) => GeneralHelper.IsItemOwned(s) && GeneralHelper.IsItemOwned(t) && LockHelper.IsLockedContainer(t);
		sciKeycard.onItemTargetItemFunc = delegate(GameItem s, GameItem t)
		{
			LockHelper.TryOpenLock(s, t, "LOCK_ID_SCI");
		};
		return sciKeycard;
	}

	/// <summary>
	/// Command keycard: the highest contraband level in this group (3), value 125, lock ID
	/// LOCK_ID_COMMAND.
	/// </summary>
	public GameItem CommandKeycard()
	{
		GameItem cmdKeycard = GameItem.Empty().SetSpriteAndShape("Items/items_misc", "command_keycard");
		cmdKeycard.name = LocHelper.GetLocalizedItem("item_cmd_keycard_name");
		cmdKeycard.flavorText = LocHelper.GetLocalizedItem("item_cmd_keycard_flavor");
		cmdKeycard.shortDescription = LocHelper.GetLocalizedItem("item_cmd_keycard_desc");
		ContrabandHelper.InitContrabandItem(cmdKeycard, 3);
		cmdKeycard.SetGameItemType("ACCESS_CARD");
		AudioHelper.InitPlasticCard(cmdKeycard);
		cmdKeycard.unitValue = 125L;
		cmdKeycard.maySelectSlotItemFunc = (GameItem _, GameInventory _, SlotMarker _) => true;
		cmdKeycard.canSelectSlotItemFunc = (GameItem item, GameInventory _, SlotMarker _) => true;
		cmdKeycard.mayItemTargetItemFunc = (GameItem s, GameItem t) => GeneralHelper.IsItemOwned(s) && GeneralHelper.IsItemOwned(t) && LockHelper.IsLockedContainer(t);
		cmdKeycard.canItemTargetItemFunc = (GameItem s, GameItem t) => GeneralHelper.IsItemOwned(s) && GeneralHelper.IsItemOwned(t) && LockHelper.IsLockedContainer(t);
		cmdKeycard.onItemTargetItemFunc = delegate(GameItem s, GameItem t)
		{
			LockHelper.TryOpenLock(s, t, "LOCK_ID_COMMAND");
		};
		return cmdKeycard;
	}

	/// <summary>
	/// Medical keycard: contraband level 1, value 75, no description text, lock ID LOCK_ID_MED.
	/// </summary>
	public GameItem MedicalKeycard()
	{
		GameItem medKeycard = GameItem.Empty().SetSpriteAndShape("Items/items_misc", "med_card");
		medKeycard.name = LocHelper.GetLocalizedItem("item_med_keycard_name");
		medKeycard.flavorText = LocHelper.GetLocalizedItem("item_med_keycard_flavor");
		ContrabandHelper.InitContrabandItem(medKeycard, 1);
		medKeycard.SetGameItemType("ACCESS_CARD");
		AudioHelper.InitPlasticCard(medKeycard);
		medKeycard.unitValue = 75L;
		medKeycard.maySelectSlotItemFunc = (GameItem _, GameInventory _, SlotMarker _) => true;
		medKeycard.canSelectSlotItemFunc = (GameItem item, GameInventory _, SlotMarker _) => true;
		medKeycard.mayItemTargetItemFunc = (GameItem s, GameItem t) => GeneralHelper.IsItemOwned(s) && GeneralHelper.IsItemOwned(t) && LockHelper.IsLockedContainer(t);
		medKeycard.canItemTargetItemFunc = (GameItem s, GameItem t) => GeneralHelper.IsItemOwned(s) && GeneralHelper.IsItemOwned(t) && LockHelper.IsLockedContainer(t);
		medKeycard.onItemTargetItemFunc = delegate(GameItem s, GameItem t)
		{
			LockHelper.TryOpenLock(s, t, "LOCK_ID_MED");
		};
		return medKeycard;
	}

	/// <summary>
	/// Engineering keycard: contraband level 1, value 75, lock ID LOCK_ID_ENG.
	/// </summary>
	public GameItem EngineerKeycard()
	{
		GameItem engKeycard = GameItem.Empty().SetSpriteAndShape("Items/items_misc", "eng_card");
		engKeycard.name = LocHelper.GetLocalizedItem("item_eng_keycard_name");
		engKeycard.flavorText = LocHelper.GetLocalizedItem("item_eng_keycard_flavor");
		ContrabandHelper.InitContrabandItem(engKeycard, 1);
		engKeycard.SetGameItemType("ACCESS_CARD");
		AudioHelper.InitPlasticCard(engKeycard);
		engKeycard.unitValue = 75L;
		engKeycard.maySelectSlotItemFunc = (GameItem _, GameInventory _, SlotMarker _) => true;
		engKeycard.canSelectSlotItemFunc = (GameItem item, GameInventory _, SlotMarker _) => true;
		engKeycard.mayItemTargetItemFunc = (GameItem s, GameItem t) => GeneralHelper.IsItemOwned(s) && GeneralHelper.IsItemOwned(t) && LockHelper.IsLockedContainer(t);
		engKeycard.canItemTargetItemFunc = (GameItem s, GameItem t) => GeneralHelper.IsItemOwned(s) && GeneralHelper.IsItemOwned(t) && LockHelper.IsLockedContainer(t);
		engKeycard.onItemTargetItemFunc = delegate(GameItem s, GameItem t)
		{
			LockHelper.TryOpenLock(s, t, "LOCK_ID_ENG");
		};
		return engKeycard;
	}

	/// <summary>
	/// Service keycard: contraband level 1, value 40, lock ID LOCK_ID_SER.
	/// </summary>
	public GameItem ServiceKeycard()
	{
		GameItem serKeycard = GameItem.Empty().SetSpriteAndShape("Items/items_misc", "ser_card");
		serKeycard.name = LocHelper.GetLocalizedItem("item_ser_keycard_name");
		serKeycard.flavorText = LocHelper.GetLocalizedItem("item_ser_keycard_flavor");
		ContrabandHelper.InitContrabandItem(serKeycard, 1);
		serKeycard.SetGameItemType("ACCESS_CARD");
		AudioHelper.InitPlasticCard(serKeycard);
		serKeycard.unitValue = 40L;
		serKeycard.maySelectSlotItemFunc = (GameItem _, GameInventory _, SlotMarker _) => true;
		serKeycard.canSelectSlotItemFunc = (GameItem item, GameInventory _, SlotMarker _) => true;
		serKeycard.mayItemTargetItemFunc = (GameItem s, GameItem t) => GeneralHelper.IsItemOwned(s) && GeneralHelper.IsItemOwned(t) && LockHelper.IsLockedContainer(t);
		serKeycard.canItemTargetItemFunc = (GameItem s, GameItem t) => GeneralHelper.IsItemOwned(s) && GeneralHelper.IsItemOwned(t) && LockHelper.IsLockedContainer(t);
		serKeycard.onItemTargetItemFunc = delegate(GameItem s, GameItem t)
		{
			LockHelper.TryOpenLock(s, t, "LOCK_ID_SER");
		};
		return serKeycard;
	}

	/// <summary>
	/// Supply keycard: contraband level 1, value 40, lock ID LOCK_ID_SUP.
	/// </summary>
	public GameItem SupplyKeycard()
	{
		GameItem supKeycard = GameItem.Empty().SetSpriteAndShape("Items/items_misc", "sup_card");
		supKeycard.name = LocHelper.GetLocalizedItem("item_sup_keycard_name");
		supKeycard.flavorText = LocHelper.GetLocalizedItem("item_sup_keycard_flavor");
		ContrabandHelper.InitContrabandItem(supKeycard, 1);
		supKeycard.SetGameItemType("ACCESS_CARD");
		AudioHelper.InitPlasticCard(supKeycard);
		supKeycard.unitValue = 40L;
		supKeycard.maySelectSlotItemFunc = (GameItem _, GameInventory _, SlotMarker _) => true;
		supKeycard.canSelectSlotItemFunc = (GameItem item, GameInventory _, SlotMarker _) => true;
		supKeycard.mayItemTargetItemFunc = (GameItem s, GameItem t) => GeneralHelper.IsItemOwned(s) && GeneralHelper.IsItemOwned(t) && LockHelper.IsLockedContainer(t);
		supKeycard.canItemTargetItemFunc = (GameItem s, GameItem t) => GeneralHelper.IsItemOwned(s) && GeneralHelper.IsItemOwned(t) && LockHelper.IsLockedContainer(t);
		supKeycard.onItemTargetItemFunc = delegate(GameItem s, GameItem t)
		{
			LockHelper.TryOpenLock(s, t, "LOCK_ID_SUP");
		};
		return supKeycard;
	}

	/// <summary>
	/// Blank keycard: typed ACCESS_CARD with card audio, but it has no select or targeting
	/// delegates and no contraband level, so it opens nothing.
	/// </summary>
	public GameItem BlankKeycard()
	{
		GameItem blankKeycard = GameItem.Empty().SetSpriteAndShape("Items/items_misc", "blank_card");
		blankKeycard.name = LocHelper.GetLocalizedItem("item_blank_keycard_name");
		blankKeycard.flavorText = LocHelper.GetLocalizedItem("item_blank_keycard_flavor");
		blankKeycard.shortDescription = LocHelper.GetLocalizedItem("item_blank_keycard_desc");
		blankKeycard.SetGameItemType("ACCESS_CARD");
		AudioHelper.InitPlasticCard(blankKeycard);
		blankKeycard.unitValue = 15L;
		return blankKeycard;
	}

	/// <summary>
	/// Contraband canister at level 3, valued at 400 and typed WEAPON.
	/// </summary>
	public GameItem CanisterMBS()
	{
		GameItem gameItem = GameItem.Empty().SetSpriteAndShape("Items/items_sec", "canister_nerve");
		gameItem.name = LocHelper.GetLocalizedItem("item_canister_mbs_name");
		gameItem.flavorText = LocHelper.GetLocalizedItem("item_canister_mbs_flavor");
		gameItem.shortDescription = LocHelper.GetLocalizedItem("item_canister_mbs_desc");
		ContrabandHelper.InitContrabandItem(gameItem, 3);
		gameItem.unitValue = 400L;
		gameItem.SetGameItemType("WEAPON");
		return gameItem;
	}

	/// <summary>
	/// Food stamp that, once owned, can be redeemed for commissary credit if genuine, or is exposed
	/// and locked if not.
	/// </summary>
	public GameItem FoodStamp()
	{
		GameItem foodStamp = GameItem.Empty().SetSpriteAndShape("Items/items_misc", "food_stamp");
		foodStamp.name = LocHelper.GetLocalizedItem("item_food_stamp_name");
		foodStamp.shortDescription = LocHelper.GetLocalizedItem("item_food_stamp_desc");
		foodStamp.flavorText = LocHelper.GetLocalizedItem("item_food_stamp_flavor");
		foodStamp.unitValue = 30L;
		InsStampHelper.Init(foodStamp);
		// InsStampHelper sets up the stamp and then marks it genuine with the value 40; the
		// activation below reads the resulting feature and the STAMP_AMOUNT tag.
		InsStampHelper.SetGenuine(foodStamp, 40);
		// Activation needs IS_OWNED_TAG on the stamp itself, so an unowned stamp cannot be
		// redeemed.
		foodStamp.canActivateSlotItemFunc = (GameItem curItem, GameInventory _, SlotMarker _) => curItem.IsTag("IS_OWNED_TAG");
		foodStamp.mayActivateSlotItemFunc = (GameItem curItem, GameInventory _, SlotMarker _) => curItem.IsTag("IS_OWNED_TAG");
		foodStamp.onActivateSlotItemFunc = delegate(GameItem curItem, GameInventory curInv, SlotMarker marker)
		{
			Debug.Log(curItem.FindItemFeatureByCategory("CATEGORY_GENUINE_STAMP") == null);
			// A stamp counts as genuine when the real condition of its CATEGORY_GENUINE_STAMP
			// feature has the identifier "genuineStamp".
			if (curItem.FindItemFeatureByCategory("CATEGORY_GENUINE_STAMP").realCondition.identifier.Equals("genuineStamp"))
			{
				// Genuine path: STAMP_AMOUNT is added to the commissary's redeemedCredit, a
				// victory beat plays, and the stamp is expelled from the inventory it was
				// activated in.
				int valueInt = curItem.GetTagReadonly("STAMP_AMOUNT").valueInt;
				PlayerStore.Instance.commissaryData.redeemedCredit += valueInt;
				EmporiumAudioPlayer.Instance.PlayBeatVictory();
				curInv.Expel(foodStamp);
			}
			else if (!curItem.FindItemFeatureByCategory("CATEGORY_GENUINE_STAMP").IsExposed())
			{
				// Forged path, first time only: the feature is exposed quietly, the scam sound
				// plays, and both activation predicates are replaced with false so the stamp
				// cannot be activated again; an already exposed stamp does nothing.
				curItem.FindItemFeatureByCategory("CATEGORY_GENUINE_STAMP").ExposeFeature(lowkey: true, playBad: false);
				EmporiumAudioPlayer.Instance.audioExposeScam.Play();
				curItem.canActivateSlotItemFunc = (GameItem _, GameInventory _, SlotMarker _) => false;
				curItem.mayActivateSlotItemFunc = (GameItem _, GameInventory _, SlotMarker _) => false;
			}
		};
		return foodStamp;
	}

	/// <summary>
	/// Scavenger token valued at 100; its SCAV_TOKEN_TAG is on the dossier's allowed list.
	/// </summary>
	public GameItem ScavToken()
	{
		GameItem scavToken = GameItem.Empty().SetSpriteAndShape("Items/itematlas", "scav_medal");
		scavToken.name = LocHelper.GetLocalizedItem("item_scav_token_name");
		scavToken.flavorText = LocHelper.GetLocalizedItem("item_scav_token_flavor");
		scavToken.shortDescription = LocHelper.GetLocalizedItem("item_scav_token_desc");
		scavToken.EnableTag("IMPORTANT_TAG", delete_not_set: false);
		scavToken.EnableTag("SCAV_TOKEN_TAG");
		scavToken.unitValue = 100L;
		return scavToken;
	}

	/// <summary>
	/// Lamp item valued at 120; its behaviour is set up by BlackLampHelper.
	/// </summary>
	public GameItem BlackLamp()
	{
		GameItem blackLampItem = GameItem.Empty().SetSpriteAndShape("Items/items_sign", "black_lamp");
		blackLampItem.name = LocHelper.GetLocalizedItem("item_black_lamp_name");
		blackLampItem.shortDescription = LocHelper.GetLocalizedItem("item_black_lamp_desc");
		blackLampItem.EnableTag("IMPORTANT_TAG", delete_not_set: false);
		BlackLampHelper.InitBlackLamp(blackLampItem);
		blackLampItem.unitValue = 120L;
		return blackLampItem;
	}

	/// <summary>
	/// Certificate built from an empty item; AppraisalRankHelper supplies its sprite, text and
	/// value from the rank.
	/// </summary>
	public GameItem AppraisalCertificate(int rank)
	{
		GameItem cert = GameItem.Empty();
		AppraisalRankHelper.InitCertificate(cert, rank);
		return cert;
	}

	/// <summary>
	/// Sticky note with no behaviour beyond tags and type; being static, it is built with
	/// ItemDirectory.CreateEmptyItem and needs no directory instance.
	/// </summary>
	public static GameItem Note()
	{
		GameItem postIt = ItemDirectory.CreateEmptyItem().SetSpriteAndShape("Items/items_tool", "postit");
		postIt.name = LocHelper.GetLocalizedItem("item_postit_name");
		postIt.SetGameItemType("DOCUMENT");
		postIt.EnableTag("IMPORTANT_TAG", delete_not_set: false);
		postIt.unitValue = 0L;
		return postIt;
	}

	public GameItem ExchangeDirective()
	{
		GameItem exchangeDirective = GameItem.Empty().SetSpriteAndShape("Items/items_misc", "exchange_directive");
		exchangeDirective.name = LocHelper.GetLocalizedItem("item_exchange_directive_name");
		exchangeDirective.SetGameItemType("DOCUMENT");
		exchangeDirective.EnableTag("IMPORTANT_TAG", delete_not_set: false);
		exchangeDirective.unitValue = 0L;
		exchangeDirective.canActivateSlotItemFunc = (GameItem _, GameInventory _, SlotMarker _) => true;
		exchangeDirective.mayActivateSlotItemFunc = (GameItem _, GameInventory _, SlotMarker _) => true;
		exchangeDirective.onActivateSlotItemFunc = delegate(GameItem curItem, GameInventory curInv, SlotMarker marker)
		{
			// The panel receives exchangeDirective, the instance captured when this item was
			// built.
			ExchangeUIManager.Instance.OpenPanel(exchangeDirective);
		};
		AudioHelper.InitPaperSheet(exchangeDirective);
		return exchangeDirective;
	}

	/// <summary>
	/// Builds a cassette; the state argument sets value and type. The base is 35 and ART; state 0
	/// gives 150 and LUXURY_ITEM, state 1 gives 70 and stays ART, and any other state keeps the
	/// base.
	/// </summary>
	public static GameItem MusicCassette(string trackID, string name, string cassette_sprite = "cassette1", string composer = "marisol", int state = 0)
	{
		GameItem cassetteItem = ItemDirectory.CreateEmptyItem().SetSpriteAndShape("Items/items_amenities", cassette_sprite);
		// The final name is the localized cassette prefix followed by the name passed in, which
		// already carries the condition suffix.
		cassetteItem.name = LocHelper.GetLocalizedItem("item_cassette_prefix") + name;
		CassetteHelper.InitCassetteItem(cassetteItem, trackID);
		// The composer identifier goes through the manufacturer mechanism the energy cells use.
		cassetteItem.EnableManufacturer(composer);
		cassetteItem.unitValue = 35L;
		cassetteItem.SetGameItemType("ART");
		AudioHelper.InitCassette(cassetteItem);
		// Value and type are overridden after the base setup, so the state branches take
		// precedence. Example: state 1 leaves unitValue at 70 with type ART.
		if (state == 0)
		{
			cassetteItem.unitValue = 150L;
			cassetteItem.SetGameItemType("LUXURY_ITEM");
		}
		else if (state == 1)
		{
			cassetteItem.unitValue = 70L;
		}
		return cassetteItem;
	}

	/// <summary>
	/// Expedition log on the handnote sprite; activation toggles the log UI with this item.
	/// </summary>
	public GameItem ExpeditionLog()
	{
		GameItem handnote = GameItem.Empty().SetSpriteAndShape("Items/items_misc", "handnote");
		handnote.name = LocHelper.GetLocalizedItem("item_expedition_log_name");
		handnote.unitValue = 0L;
		handnote.EnableTag("IMPORTANT_TAG", delete_not_set: false);
		handnote.SetGameItemType("DOCUMENT");
		handnote.canActivateSlotItemFunc = (GameItem _, GameInventory _, SlotMarker _) => true;
		handnote.mayActivateSlotItemFunc = (GameItem _, GameInventory _, SlotMarker _) => true;
		handnote.onActivateSlotItemFunc = delegate(GameItem curItem, GameInventory _, SlotMarker _)
		{
			LogUIManager.Instance.Toggle(curItem);
		};
		return handnote;
	}

	/// <summary>
	/// Food item whose appraisal value, 150, matches its unit value.
	/// </summary>
	private GameItem Ribwich()
	{
		GameItem ribwich = GameItem.Empty().SetSpriteAndShape("Items/items_food", "ribwich");
		ribwich.name = LocHelper.GetLocalizedItem("item_ribwich_name");
		ribwich.shortDescription = LocHelper.GetLocalizedItem("item_ribwich_desc");
		ribwich.unitValue = 150L;
		AudioHelper.InitEdibleAudio(ribwich);
		AppraisalHelper.InitAppraisalItem(ribwich, 150);
		return ribwich;
	}

	/// <summary>
	/// Coin valued at 50 whose tags let it enter the dossier.
	/// </summary>
	private GameItem GamblersCoin()
	{
		GameItem coin = GameItem.Empty().SetSpriteAndShape("Items/items_misc", "the_coin");
		coin.name = LocHelper.GetLocalizedItem("item_gamblers_coin_name");
		coin.flavorText = LocHelper.GetLocalizedItem("item_gamblers_coin_flavor");
		coin.unitValue = 50L;
		coin.EnableTag("IMPORTANT_TAG", delete_not_set: false);
		coin.EnableTag("GAMBLERS_COIN_TAG");
		// The two tags are enabled again in onLoaded, appended through Delegate.Combine, so coins
		// restored from a save keep IMPORTANT_TAG and GAMBLERS_COIN_TAG.
		coin.onLoaded = (Action<GameItem>)Delegate.Combine(coin.onLoaded, delegate(GameItem loaded)
		{
			loaded.EnableTag("IMPORTANT_TAG", delete_not_set: false);
			loaded.EnableTag("GAMBLERS_COIN_TAG");
		});
		AudioHelper.InitTinyMetal(coin);
		return coin;
	}

	/// <summary>
	/// Scratch ticket: activation requires ownership, and ScratcherHelper.InitScratcherItem sets up
	/// the ticket's lottery data.
	/// </summary>
	private GameItem ScratcherTicket()
	{
		GameItem item = GameItem.Empty().SetSpriteAndShape("Items/items_misc", "scratch");
		item.name = LocHelper.GetLocalizedItem("item_scratcher_name");
		item.shortDescription = LocHelper.GetLocalizedItem("item_scratcher_desc");
		item.flavorText = LocHelper.GetLocalizedItem("item_scratcher_flavor");
		item.unitValue = 20L;
		ScratcherHelper.InitScratcherItem(item);
		item.SetGameItemType("DOCUMENT");
		item.canActivateSlotItemFunc = (GameItem item, GameInventory _, SlotMarker _) => GeneralHelper.IsItemOwned(item);
		item.mayActivateSlotItemFunc = (GameItem item, GameInventory _, SlotMarker _) => GeneralHelper.IsItemOwned(item);
		item.onActivateSlotItemFunc = delegate(GameItem curItem, GameInventory curInv, SlotMarker marker)
		{
			// Redeeming comes first; only when TryRedeemPrize returns false does the scratch UI
			// open for this ticket.
			if (!ScratcherHelper.TryRedeemPrize(curItem))
			{
				ScratcherUIManager.Instance.OpenUI(curItem);
			}
		};
		AudioHelper.InitPaperSheet(item);
		return item;
	}

	/// <summary>
	/// Ticket stack that, when an owned stack is activated, breaks into five scratch tickets placed
	/// in the stack's inventory.
	/// </summary>
	private GameItem ScratcherTicketStack()
	{
		GameItem item = GameItem.Empty().SetSpriteAndShape("Items/items_misc", "scratch_stack");
		item.name = LocHelper.GetLocalizedItem("item_scratcher_stack_name");
		item.shortDescription = LocHelper.GetLocalizedItem("item_scratcher_stack_desc");
		item.flavorText = LocHelper.GetLocalizedItem("item_scratcher_stack_flavor");
		item.unitValue = 100L;
		item.SetGameItemType("DOCUMENT");
		// Stamps spawn luck at build time; activation reads it back to pass on to the tickets.
		LotteryHelper.StampSpawnLuck(item);
		item.canActivateSlotItemFunc = (GameItem item, GameInventory _, SlotMarker _) => GeneralHelper.IsItemOwned(item);
		item.mayActivateSlotItemFunc = (GameItem item, GameInventory _, SlotMarker _) => GeneralHelper.IsItemOwned(item);
		item.onActivateSlotItemFunc = delegate(GameItem curItem, GameInventory curInv, SlotMarker marker)
		{
			PaperUIManager.Instance.audioSourcePickup.Play();
			// The parent inventory and luck values are read before Destroy, since they come from
			// the stack being removed.
			GameInventory parentInventory = curItem.parentInventory;
			bool flag = LotteryHelper.HasSpawnLuck(curItem);
			int spawnLuck = LotteryHelper.GetSpawnLuck(curItem);
			curItem.Destroy();
			// Five tickets are spawned each time; when the stack had spawn luck, each ticket gets
			// the same luck value and freshly randomized symbols before being added.
			for (int i = 0; i < 5; i++)
			{
				GameItem gameItem = ItemSpawner.Spawn("scratcher");
				if (flag)
				{
					LotteryHelper.SetSpawnLuck(gameItem, spawnLuck);
					ScratcherHelper.SetRandomSymbols(gameItem);
				}
				GraphUtils.EmporiumTryAdd(parentInventory, gameItem);
			}
		};
		return item;
	}

	/// <summary>
	/// Fuel cell whose appraisal value, 300, matches its unit value.
	/// </summary>
	private GameItem PlasmaFuel()
	{
		GameItem plasmaFuel = GameItem.Empty().SetSpriteAndShape("Items/items_ship", "plasma_fuel_cell");
		plasmaFuel.name = LocHelper.GetLocalizedItem("item_plasma_fuel_name");
		plasmaFuel.shortDescription = LocHelper.GetLocalizedItem("item_plasma_fuel_desc");
		plasmaFuel.unitValue = 300L;
		AppraisalHelper.InitAppraisalItem(plasmaFuel, 300);
		return plasmaFuel;
	}

	/// <summary>
	/// Inspectable hand valued at 100; AppHandHelper holds its behaviour.
	/// </summary>
	private GameItem Hand()
	{
		GameItem handItem = GameItem.Empty().SetSpriteAndShape("Items/items_inspectable", "hand_steel");
		handItem.name = LocHelper.GetLocalizedItem("item_hand");
		handItem.flavorText = LocHelper.GetLocalizedItem("item_hand_flavor");
		handItem.unitValue = 100L;
		AppHandHelper.InitAppHandItem(handItem);
		return handItem;
	}

	/// <summary>
	/// Bag with a literal name, a sprite and no value.
	/// </summary>
	private GameItem PlasticBag()
	{
		GameItem plasticBag = GameItem.Empty().SetSpriteAndShape("Items/items_container", "bag");
		plasticBag.name = "bag";
		plasticBag.unitValue = 0L;
		return plasticBag;
	}

	/// <summary>
	/// Chip with a literal name and no value; it has no behaviour here.
	/// </summary>
	private GameItem AugChip()
	{
		GameItem augChip = GameItem.Empty().SetSpriteAndShape("Items/items_module", "aug_chip");
		augChip.name = "Augmentation Chip";
		augChip.unitValue = 0L;
		return augChip;
	}

	/// <summary>
	/// Aug scanner: a window with one battery slot, activated on the current client to mark it
	/// scanned, spending 25 power per scan.
	/// </summary>
	private GameItem AugScanner()
	{
		// global:: is needed because this method is itself named AugScanner and would otherwise
		// hide the AugScanner type inside this class.
		var (window, batterySlot) = global::AugScanner.CreateWindow();
		GameItem results = GameItem.Empty().SetSpriteAndShape("Items/items_tool", "aug_scanner").SetContentWindow(window);
		results.name = LocHelper.GetLocalizedItem("item_aug_scanner_name");
		results.flavorText = LocHelper.GetLocalizedItem("item_aug_scanner_flavor");
		results.shortDescription = LocHelper.GetLocalizedItem("item_aug_scanner_desc");
		results.unitValue = 200L;
		results.EnableTag("AUG_SCANNER_TAG");
		results.EnableTag("CONTAINER_TAG");
		// The battery slot is linked to the scanner item here; the predicates and handler below
		// read its childItem.
		MachineHelper.SetupBatterySlot(batterySlot, results);
		results.canActivateSlotItemFunc = delegate(GameItem curItem, GameInventory _, SlotMarker _)
		{
			// Activation requires all of: the scanner owned, a current client, that client not yet
			// scanned, a battery in the slot, and a battery that can supply 25. The && order
			// checks for null before the calls that need the client or battery.
			return GeneralHelper.IsItemOwned(curItem) && PlayerStore.Instance.currentClientInstance != null && !PlayerStore.Instance.currentClientInstance.GetClientBlueprint().isAugScanned && batterySlot.childItem != null && PowerHelper.CanDrawPowerSource(batterySlot.childItem, 25);
		};
		results.mayActivateSlotItemFunc = delegate(GameItem curItem, GameInventory _, SlotMarker _)
		{
			return GeneralHelper.IsItemOwned(curItem) && PlayerStore.Instance.currentClientInstance != null && !PlayerStore.Instance.currentClientInstance.GetClientBlueprint().isAugScanned && batterySlot.childItem != null && PowerHelper.CanDrawPowerSource(batterySlot.childItem, 25);
		};
		results.onActivateSlotItemFunc = delegate(GameItem curItem, GameInventory curInv, SlotMarker marker)
		{
			// The 25 units drawn match the amount the predicates checked for.
			PowerHelper.DrawPowerSource(batterySlot.childItem, 25);
			StoreClient storeClient = PlayerStore.Instance.currentClientInstance.GetClientBlueprint();
			// Setting isAugScanned makes the predicates reject further scans of the same client,
			// so each client is scanned at most once.
			storeClient.isAugScanned = true;
			// An aug client triggers the alarm sound; any other client gets the sonar ping.
			if (storeClient.isAug)
			{
				EmporiumAudioPlayer.Instance.alarm2.Play();
			}
			else
			{
				AudioManager.Instance.Play("PING_SONAR");
			}
		};
		return results;
	}
}
