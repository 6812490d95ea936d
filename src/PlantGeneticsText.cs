/// <summary>
/// Turns plant-genetics and DNA-machine identifiers into display text by building localization keys
/// and handing them, with their arguments, to LocHelper. Trait names and descriptions build their
/// keys from a trait id and pass English text along through the private helper M. Item names and
/// descriptions go through GetLocalizedItem, and everything else goes through GetLocalizedMechanic.
/// A few methods, such as StatPercent, TraitWithRank and NamedWithTrait, only join
/// already-localized pieces with fixed punctuation. No state is kept, so calls can come in any
/// order.
/// </summary>
public static class PlantGeneticsText
{
	/// <summary>
	/// Routes through GetLocalizedMechanicOrDefault. It is the only lookup here that also receives
	/// an English string; every other method passes just a key and its arguments.
	/// </summary>
	private static string M(string key, string english, params object[] args)
	{
		return LocHelper.GetLocalizedMechanicOrDefault(key, english, args);
	}

	/// <summary>
	/// The key is plant_trait_, then the trait id, then _name, so trait id fast_grower gives
	/// plant_trait_fast_grower_name.
	/// </summary>
	public static string TraitName(string traitId, string english)
	{
		return M("plant_trait_" + traitId + "_name", english);
	}

	/// <summary>
	/// Uses the same key scheme as TraitName with a _desc suffix, so a trait's name and description
	/// entries must share one id.
	/// </summary>
	public static string TraitDescription(string traitId, string english)
	{
		return M("plant_trait_" + traitId + "_desc", english);
	}

	/// <summary>
	/// Builds the key plant_stat_ followed by the stat id, so statId SEED_YIELD gives
	/// plant_stat_SEED_YIELD.
	/// </summary>
	public static string StatName(string statId, string english)
	{
		return LocHelper.GetLocalizedMechanic("plant_stat_" + statId);
	}

	/// <summary>
	/// signedOffset arrives as text, so its sign and number format are set by the caller; this
	/// method only places it in the localized template.
	/// </summary>
	public static string EffectComplexity(string signedOffset)
	{
		return LocHelper.GetLocalizedMechanic("mech_dna_effect_complexity", signedOffset);
	}

	/// <summary>
	/// Plain concatenation with no lookup: statName Growth and signedPercent +10 give Growth +10%.
	/// The percent sign is appended here, so callers pass the number without it.
	/// </summary>
	public static string StatPercent(string statName, string signedPercent)
	{
		return statName + " " + signedPercent + "%";
	}

	public static string EffectSellPrice(string signedPercent)
	{
		return LocHelper.GetLocalizedMechanic("mech_dna_effect_sell_price", signedPercent);
	}

	public static string EffectActiveIngredients(string signedPercent)
	{
		return LocHelper.GetLocalizedMechanic("mech_dna_effect_active_ingredients", signedPercent);
	}

	/// <summary>
	/// Two values go to one template, the purifying percent first and its ceiling second.
	/// </summary>
	public static string EffectPurifying(string percent, string ceilingPercent)
	{
		return LocHelper.GetLocalizedMechanic("mech_dna_effect_purifying", percent, ceilingPercent);
	}

	public static string EffectPolluting(string percent)
	{
		return LocHelper.GetLocalizedMechanic("mech_dna_effect_polluting", percent);
	}

	/// <summary>
	/// ProductionName and ProductionDescription take the liquid's display name, so one key pair
	/// serves every production trait.
	/// </summary>
	public static string ProductionName(string liquidName)
	{
		return LocHelper.GetLocalizedMechanic("mech_dna_production_name", liquidName);
	}

	public static string ProductionDescription(string liquidName)
	{
		return LocHelper.GetLocalizedMechanic("mech_dna_production_desc", liquidName);
	}

	/// <summary>
	/// ml and liquidName are forwarded in that order; the contraband variant below takes the same
	/// pair under its own key.
	/// </summary>
	public static string EffectProduction(string ml, string liquidName)
	{
		return LocHelper.GetLocalizedMechanic("mech_dna_effect_production", ml, liquidName);
	}

	public static string EffectProductionContraband(string ml, string liquidName)
	{
		return LocHelper.GetLocalizedMechanic("mech_dna_effect_production_contraband", ml, liquidName);
	}

	/// <summary>
	/// complexity is passed as an int and boxed into the argument array, which leaves its
	/// formatting to LocHelper; ReadoutHeaderHeat adds heat as a second argument.
	/// </summary>
	public static string ReadoutHeader(int complexity)
	{
		return LocHelper.GetLocalizedMechanic("mech_dna_readout_header", complexity);
	}

	public static string ReadoutHeaderHeat(int complexity, int heat)
	{
		return LocHelper.GetLocalizedMechanic("mech_dna_readout_header_heat", complexity, heat);
	}

	public static string ReadoutNoTraits()
	{
		return LocHelper.GetLocalizedMechanic("mech_dna_readout_no_traits");
	}

	/// <summary>
	/// Joins label and effect with a colon and a space before bulleting, so Hardy II and +20%
	/// become the bullet text Hardy II: +20%.
	/// </summary>
	public static string ReadoutTraitLine(string traitLabel, string effect)
	{
		return LocHelper.BulletLine(traitLabel + ": " + effect);
	}

	/// <summary>
	/// Joins with one space, so Hardy and II give Hardy II. The rank must already be a roman
	/// numeral string, because no conversion happens here.
	/// </summary>
	public static string TraitWithRank(string traitName, string romanRank)
	{
		return traitName + " " + romanRank;
	}

	/// <summary>
	/// OriginLocked, OriginInnate and NoEffectSuffix each wrap a whole trait label, so they can
	/// take TraitWithRank output directly.
	/// </summary>
	public static string OriginLocked(string traitLabel)
	{
		return LocHelper.GetLocalizedMechanic("mech_dna_origin_locked", traitLabel);
	}

	public static string OriginInnate(string traitLabel)
	{
		return LocHelper.GetLocalizedMechanic("mech_dna_origin_innate", traitLabel);
	}

	public static string NoEffectSuffix(string traitLabel)
	{
		return LocHelper.GetLocalizedMechanic("mech_dna_no_effect_suffix", traitLabel);
	}

	public static string ReadoutInnateRemoved(string traitName)
	{
		return LocHelper.GetLocalizedMechanic("mech_dna_readout_innate_removed", traitName);
	}

	/// <summary>
	/// DiskName and DiskBlankDescription read the item table through GetLocalizedItem, unlike the
	/// mechanic keys around them.
	/// </summary>
	public static string DiskName()
	{
		return LocHelper.GetLocalizedItem("item_dna_disk_name");
	}

	public static string DiskBlankDescription()
	{
		return LocHelper.GetLocalizedItem("item_dna_disk_desc");
	}

	/// <summary>
	/// Parentheses are added here, so Disk and Hardy II give Disk (Hardy II).
	/// </summary>
	public static string NamedWithTrait(string name, string traitLabel)
	{
		return name + " (" + traitLabel + ")";
	}

	public static string DiskBlankTooltip()
	{
		return LocHelper.GetLocalizedMechanic("mech_dna_disk_blank_tooltip");
	}

	/// <summary>
	/// uses is an int passed unformatted to the lookup.
	/// </summary>
	public static string DiskUsesRemaining(int uses)
	{
		return LocHelper.GetLocalizedMechanic("mech_dna_disk_uses_remaining", uses);
	}

	public static string TraitComplexity(string signedComplexity)
	{
		return LocHelper.GetLocalizedMechanic("mech_dna_trait_complexity", signedComplexity);
	}

	public static string TraitStacksTo(string romanRank)
	{
		return LocHelper.GetLocalizedMechanic("mech_dna_trait_stacks_to", romanRank);
	}

	/// <summary>
	/// names and cropNames are single strings, so callers join several names into one string before
	/// calling.
	/// </summary>
	public static string TraitExclusiveWith(string names)
	{
		return LocHelper.GetLocalizedMechanic("mech_dna_trait_exclusive_with", names);
	}

	public static string TraitNoEffectOn(string cropNames)
	{
		return LocHelper.GetLocalizedMechanic("mech_dna_trait_no_effect_on", cropNames);
	}

	public static string None()
	{
		return LocHelper.GetLocalizedMechanic("mech_dna_none");
	}

	/// <summary>
	/// Each Block method maps one refusal case to one key and forwards any trait names as
	/// arguments; the returned text can feed DragRefused or CannotStart.
	/// </summary>
	public static string BlockNothingToApply()
	{
		return LocHelper.GetLocalizedMechanic("mech_dna_block_nothing_to_apply");
	}

	public static string BlockLockedApply(string traitName)
	{
		return LocHelper.GetLocalizedMechanic("mech_dna_block_locked_apply", traitName);
	}

	/// <summary>
	/// The argument order is traitName, then carriedTraitName. BlockExclusive below takes the
	/// blocking trait first, so swapping arguments at a call site puts the names in the wrong
	/// slots.
	/// </summary>
	public static string BlockIncompatible(string traitName, string carriedTraitName)
	{
		return LocHelper.GetLocalizedMechanic("mech_dna_block_incompatible", traitName, carriedTraitName);
	}

	public static string BlockMaxRank(string traitName)
	{
		return LocHelper.GetLocalizedMechanic("mech_dna_block_max_rank", traitName);
	}

	public static string BlockExclusive(string blockingTraitName, string traitName)
	{
		return LocHelper.GetLocalizedMechanic("mech_dna_block_exclusive", blockingTraitName, traitName);
	}

	public static string BlockNoEffectOnCrop(string traitName, string cropName)
	{
		return LocHelper.GetLocalizedMechanic("mech_dna_block_no_effect_on_crop", traitName, cropName);
	}

	public static string BlockNothingToActOn(string traitName)
	{
		return LocHelper.GetLocalizedMechanic("mech_dna_block_nothing_to_act_on", traitName);
	}

	public static string BlockLockedExtract(string traitName)
	{
		return LocHelper.GetLocalizedMechanic("mech_dna_block_locked_extract", traitName);
	}

	public static string BlockRefillMissing(string traitName)
	{
		return LocHelper.GetLocalizedMechanic("mech_dna_block_refill_missing", traitName);
	}

	public static string BlockPrecisionMissing(string traitName)
	{
		return LocHelper.GetLocalizedMechanic("mech_dna_block_precision_missing", traitName);
	}

	public static string BlockBothFilters()
	{
		return LocHelper.GetLocalizedMechanic("mech_dna_block_both_filters");
	}

	public static string BlockNoPositiveTrait()
	{
		return LocHelper.GetLocalizedMechanic("mech_dna_block_no_positive_trait");
	}

	public static string BlockNoNegativeTrait()
	{
		return LocHelper.GetLocalizedMechanic("mech_dna_block_no_negative_trait");
	}

	public static string BlockNoTrait()
	{
		return LocHelper.GetLocalizedMechanic("mech_dna_block_no_trait");
	}

	/// <summary>
	/// Takes an already-built reason string, such as a Block result, as its third argument after
	/// the two names.
	/// </summary>
	public static string DragRefused(string draggedName, string machineName, string reason)
	{
		return LocHelper.GetLocalizedMechanic("mech_dna_drag_refused", draggedName, machineName, reason);
	}

	public static string ManipulatorName()
	{
		return LocHelper.GetLocalizedItem("item_dna_manipulator_name");
	}

	public static string ManipulatorDescription()
	{
		return LocHelper.GetLocalizedItem("item_dna_manipulator_desc");
	}

	/// <summary>
	/// The three hydroponic labels read mech_hydroponic_ keys, while the labels after them read
	/// mech_dna_ keys.
	/// </summary>
	public static string LabelBattery()
	{
		return LocHelper.GetLocalizedMechanic("mech_hydroponic_label_battery");
	}

	public static string LabelModule()
	{
		return LocHelper.GetLocalizedMechanic("mech_hydroponic_label_module");
	}

	public static string LabelNote()
	{
		return LocHelper.GetLocalizedMechanic("mech_hydroponic_label_note");
	}

	public static string LabelTraitDisk()
	{
		return LocHelper.GetLocalizedMechanic("mech_dna_label_trait_disk");
	}

	public static string LabelTarget()
	{
		return LocHelper.GetLocalizedMechanic("mech_dna_label_target");
	}

	public static string LabelBlankDisk()
	{
		return LocHelper.GetLocalizedMechanic("mech_dna_label_blank_disk");
	}

	public static string LabelOutput()
	{
		return LocHelper.GetLocalizedMechanic("mech_dna_label_output");
	}

	/// <summary>
	/// EjectOn and EjectOff are separate keys for the two toggle states, and EjectHint does not
	/// depend on the state.
	/// </summary>
	public static string EjectOn()
	{
		return LocHelper.GetLocalizedMechanic("mech_dna_eject_on");
	}

	public static string EjectOff()
	{
		return LocHelper.GetLocalizedMechanic("mech_dna_eject_off");
	}

	public static string EjectHint()
	{
		return LocHelper.GetLocalizedMechanic("mech_dna_eject_hint");
	}

	public static string StatusApplying(string traitName)
	{
		return LocHelper.GetLocalizedMechanic("mech_dna_status_applying", traitName);
	}

	public static string StatusExtracting()
	{
		return LocHelper.GetLocalizedMechanic("mech_dna_status_extracting");
	}

	public static string StatusReady()
	{
		return LocHelper.GetLocalizedMechanic("mech_dna_status_ready");
	}

	/// <summary>
	/// reason is inserted as given, so it can be the text from any Block method.
	/// </summary>
	public static string CannotStart(string reason)
	{
		return LocHelper.GetLocalizedMechanic("mech_dna_cannot_start", reason);
	}

	/// <summary>
	/// NextApply and NextApplyStack differ only in their key; the caller chooses which one fits.
	/// </summary>
	public static string NextApply(string traitName)
	{
		return LocHelper.GetLocalizedMechanic("mech_dna_next_apply", traitName);
	}

	public static string NextApplyStack(string traitName)
	{
		return LocHelper.GetLocalizedMechanic("mech_dna_next_apply_stack", traitName);
	}

	public static string NextExtractRandom()
	{
		return LocHelper.GetLocalizedMechanic("mech_dna_next_extract_random");
	}

	public static string NextExtractTrait(string traitName)
	{
		return LocHelper.GetLocalizedMechanic("mech_dna_next_extract_trait", traitName);
	}

	public static string NextExtractRefill(string traitName)
	{
		return LocHelper.GetLocalizedMechanic("mech_dna_next_extract_refill", traitName);
	}

	public static string TargetKept()
	{
		return LocHelper.GetLocalizedMechanic("mech_dna_target_kept");
	}

	public static string TargetDestroyed()
	{
		return LocHelper.GetLocalizedMechanic("mech_dna_target_destroyed");
	}

	/// <summary>
	/// percent is an int, and any percent sign shown comes from the template.
	/// </summary>
	public static string SuccessChance(int percent)
	{
		return LocHelper.GetLocalizedMechanic("mech_dna_success_chance", percent);
	}

	/// <summary>
	/// InstructionText reads the key ending in _flavor, not one ending in _text.
	/// </summary>
	public static string InstructionName()
	{
		return LocHelper.GetLocalizedItem("item_dna_manipulator_instruction_name");
	}

	public static string InstructionShort()
	{
		return LocHelper.GetLocalizedItem("item_dna_manipulator_instruction_short");
	}

	public static string InstructionText()
	{
		return LocHelper.GetLocalizedItem("item_dna_manipulator_instruction_flavor");
	}

	/// <summary>
	/// Each module has a name, description and effect key under item_dna_module_ plus its id:
	/// stabilizer, positive_filter, negative_filter or precision.
	/// </summary>
	public static string StabilizerName()
	{
		return LocHelper.GetLocalizedItem("item_dna_module_stabilizer_name");
	}

	public static string StabilizerDescription()
	{
		return LocHelper.GetLocalizedItem("item_dna_module_stabilizer_desc");
	}

	public static string StabilizerEffect()
	{
		return LocHelper.GetLocalizedItem("item_dna_module_stabilizer_effect");
	}

	public static string PositiveFilterName()
	{
		return LocHelper.GetLocalizedItem("item_dna_module_positive_filter_name");
	}

	public static string PositiveFilterDescription()
	{
		return LocHelper.GetLocalizedItem("item_dna_module_positive_filter_desc");
	}

	public static string PositiveFilterEffect()
	{
		return LocHelper.GetLocalizedItem("item_dna_module_positive_filter_effect");
	}

	public static string NegativeFilterName()
	{
		return LocHelper.GetLocalizedItem("item_dna_module_negative_filter_name");
	}

	public static string NegativeFilterDescription()
	{
		return LocHelper.GetLocalizedItem("item_dna_module_negative_filter_desc");
	}

	public static string NegativeFilterEffect()
	{
		return LocHelper.GetLocalizedItem("item_dna_module_negative_filter_effect");
	}

	public static string PrecisionName()
	{
		return LocHelper.GetLocalizedItem("item_dna_module_precision_name");
	}

	public static string PrecisionDescription()
	{
		return LocHelper.GetLocalizedItem("item_dna_module_precision_desc");
	}

	public static string PrecisionEffect()
	{
		return LocHelper.GetLocalizedItem("item_dna_module_precision_effect");
	}
}
