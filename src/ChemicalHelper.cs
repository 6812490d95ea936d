using System;
using System.Collections.Generic;
using QFSW.QC;
using UnityEngine;

public class ChemicalHelper
{
    public const int   AMBIENT_TEMPERATURE      = 26;                       // °C room temperature
    public const int   HEATING_PLATE_LOW        = 100_000;                  // low-temp heating plate setting
    public const int   HEATING_PLATE_HIGH       = 400_000;                  // high-temp heating plate setting
    public const string CHEM_ITEM_TAG           = "CHEM_ITEM_TAG";          // marks item as a chemical container
    public const string BLENDABLE_TAG           = "BLENDABLE_TAG";          // can be poured/blended into other items
    public const string SOLUBLE_TAG             = "SOLUBLE_TAG";            // can dissolve into water containers
    public const string CONTAINER_TEMP_TAG      = "CONTAINER_TEMP_TAG";     // store chemical temperature
    public const string CHEMICAL_MACHINE_UPGRADE_COUNT = "CHEMICAL_MACHINE_UPGRADE_COUNT"; 
    public const string HEATING_TAG             = "HEATING_TAG";            // for heating

    /// <summary>
    /// Lower bound of HandleNomoreReaction's window; the bound itself reacts.
    /// </summary>
    public const double NOMORE_MIN_TEMP   = 45;  // Nomore's onset temperature, extract degrade but produce small amount of nomore
    /// <summary>
    /// Also serves as the 50°C onset for mush and nightmare extract degradation and for the coffee
    /// solvent path, so moving it shifts those too.
    /// </summary>
    public const double NOMORE_FAST_TEMP  = 50;  // Nomore's fast synthetic temperature, extract degrade fastly and produce large amount of nomore
    /// <summary>
    /// Above this the nomore reaction stops; 55°C itself still reacts at the fast rate.
    /// </summary>
    public const double NOMORE_MAX_TEMP   = 55;  // Nomore's final reaction temperature, continuing this temperature will stop the production of nomore

    /// <summary>
    /// Multiplies the chlorine consumed in a tick, not the chlorine present. HandleChlorine caps
    /// consumption at 15,000 per tick.
    /// </summary>
    public const double CHLORINE_POTENCY = 5.1; // Amount of item killed per unit of chlorine

    // Mushroom destruction parameters - mushroom plant matter substrate
    private const double killThreshold    = 70;   // Degradation onset temperature — above this, hyphae/spores are partially compromised
    /// <summary>
    /// killThreshold (70) and instantKill (100) bound the degradation bands of both caps and drive
    /// HandleMicrobeHeat and HandleOrganicWasteHeat, so changing either moves all of them.
    /// </summary>
    private const double instantKill      = 100;  // Instant kill inflection — above this, complete destruction
    /// <summary>
    /// Also used as the 20% per-tick fraction in chlorine self-decay and in stabilizing agent,
    /// protein and lipobond sedimentation; changing it changes all of those rates.
    /// </summary>
    private const double killRatePerSecond = 0.2; // Primary destruction rate per second at onset

    // Initialize a chemical item with its types
    public static void InitChemItem(GameItem item, bool isBlendable = false, bool isSoluble = false)
    {
        // Mark as a chemical item
        item.EnableTag(CHEM_ITEM_TAG, false);

        // Blendable items can be poured into other items
        if (isBlendable)
        {
            item.EnableTag(BLENDABLE_TAG, false);
        }

        // Soluble items can dissolve into water containers on contact
        if (isSoluble)
        {
            item.EnableTag(SOLUBLE_TAG, false);

            // These slot checks accept any pair; only the target checks below restrict dissolving.
            item.maySelectSlotItemFunc = (_, __, ___) => { return true; };
            item.canSelectSlotItemFunc = (f, _, __) => { return true; };

            // Targeting is allowed only onto a liquid container while both items are owned. The
            // action itself checks only the container tag.
            item.mayThisTargetItemFunc = (s, t) =>
            { 
                if (t.IsTag(WaterHelper.LIQUID_CONTAINER_TAG) && GeneralHelper.IsItemOwned(t) && GeneralHelper.IsItemOwned(s)) { return true; }
                return false;
            };
            item.canThisTargetItemFunc = (s, t) =>
            {
                if (t.IsTag(WaterHelper.LIQUID_CONTAINER_TAG) && GeneralHelper.IsItemOwned(t) && GeneralHelper.IsItemOwned(s)) { return true; }
                return false;
            };
            item.onItemTargetItemFunc  = (s, t) =>
            {
                if (t.IsTag(WaterHelper.LIQUID_CONTAINER_TAG))
                {
                    // Dissolves the item this delegate was built for; DissolveInto destroys it.
                    DissolveInto(item, t);
                }
            };
        }

        // Initialize all liquid tags to zero for this item
        foreach (var liquid in Liquid.Liquids)
        {
            // Every liquid part starts at 0, so later GetInt reads and the sums in GetTotalVolume
            // have a value for every liquid.
            item.ModifyTag(liquid.currentPart, state =>
            {
                state.Enable().SetInt(0);
            }, false);
        }
    }

    public static void SetChemContentML(GameItem item, string liquidID, double volume)
    {
        item.ModifyTag(Liquid.GetCurrentPartFromId(liquidID), state =>
        {
            // Millilitres are stored as thousandths and truncated: 2.5 ml becomes 2,500 and 0.0015
            // ml becomes 1. Values above about 2,147,483 ml do not fit in an int.
            state.Enable().SetInt((int)(volume * 1000));
        }, false);
    }

    public static void SetChemContentUL(GameItem item, string liquidID, int volume)
    {
        item.ModifyTag(Liquid.GetCurrentPartFromId(liquidID), state =>
        {
            state.Enable().SetInt(volume);
        }, false);
    }

    public static void AddChemContentUL(GameItem item, string liquidID, int volume)
    {
        item.ModifyTag(Liquid.GetCurrentPartFromId(liquidID), state =>
        {
            // Adds to the current amount; a negative volume subtracts, with no floor at zero.
            state.Enable().SetInt(state.GetInt() + volume);
        }, false);
    }

    // Blend chemical into a liquid container (transfers all liquid parts proportionally, then destroys the item)
    public static void BlendInto(GameItem chemicalItem, GameItem liquidContainer, int loss = 0)
    {
        int velocity = 10; // number of pour ticks
        // loss is a percentage clamped to 0–100; 25 keeps 75% of each part.
        double lossMultiplier = Math.Max(0, Math.Min(100, loss)) / 100.0;
        
        // Calculate amounts to transfer from the chemical, minus the loss
        Dictionary<Liquid, int> transferAmounts = new Dictionary<Liquid, int>();
        
        foreach (var liquid in Liquid.Liquids)
        {
            int chemicalAmount = chemicalItem.GetTagReadonly(liquid.currentPart).GetInt();
            
            // Rounded half away from zero: 1,003 at 25% loss keeps 752.25 → 752, and 2 at 25%
            // keeps 1.5 → 2.
            int totalAmount = (int)Math.Round(chemicalAmount * (1.0 - lossMultiplier), MidpointRounding.AwayFromZero);
            
            // Parts that round to nothing are dropped and never added.
            if (totalAmount > 0)
            {
                transferAmounts[liquid] = totalAmount;
            }
        }
        
        // Distribute transfer evenly over the ticks
        for (int tick = 0; tick < velocity; tick++)
        {
            foreach (var kvp in transferAmounts)
            {
                int amountToTransfer = kvp.Value / velocity;
                // Integer share plus one extra unit on the first (amount % 10) ticks, so the ticks
                // sum exactly to the amount. 752 gives 76 on ticks 0–1 and 75 on ticks 2–9.
                amountToTransfer += (tick < kvp.Value % velocity) ? 1 : 0;
                
                if (amountToTransfer > 0)
                {
                    WaterHelper.AddLiquid(liquidContainer, kvp.Key.identifier, amountToTransfer, true);
                }
            }
        }
        
        // Excess is trimmed once, after all ticks have been added.
        WaterHelper.RemoveExcessLiquid(liquidContainer);
        // The source item is destroyed even when loss or trimming discarded part of it.
        chemicalItem.Destroy();
    }

    // Dissolve chemical INTO a liquid container (adds chemical liquids to container)
    public static void DissolveInto(GameItem chemicalItem, GameItem liquidContainer)
    {
        // First, calculate how much free capacity the container has
        int freeCapacity = WaterHelper.GetFreeCapacity(liquidContainer);
        int totalChemicalVolume = GetTotalVolume(chemicalItem);

        // Both branches add the whole chemical. Only the else branch first removes the shortfall
        // (chemical volume minus free capacity) from the container.
        if (totalChemicalVolume <= freeCapacity)
        {
            // Container can fully accommodate the chemical
            foreach (var liquid in Liquid.Liquids)
            {
                int amount = chemicalItem.GetTagReadonly(liquid.currentPart).GetInt();
                int currentAmount = liquidContainer.GetTagReadonly(liquid.currentPart).GetInt();
                liquidContainer.ModifyTag(liquid.currentPart, state =>
                {
                    state.Enable().SetInt(currentAmount + amount);
                });
            }
        }
        else
        {
            // Container cannot fully accommodate, remove some liquid first
            int amountToRemove = totalChemicalVolume - freeCapacity;
            WaterHelper.Remove(liquidContainer, amountToRemove);

            // Now add the chemical
            foreach (var liquid in Liquid.Liquids)
            {
                int amount = chemicalItem.GetTagReadonly(liquid.currentPart).GetInt();
                int currentAmount = liquidContainer.GetTagReadonly(liquid.currentPart).GetInt();
                liquidContainer.ModifyTag(liquid.currentPart, state =>
                {
                    state.Enable().SetInt(currentAmount + amount);
                });
            }
        }

        chemicalItem.Destroy();
        WaterFeatureHelper.UpdateWaterFeature(liquidContainer, false);
        SpriteHelper.UpdateWaterContainerSprite(liquidContainer);
    }

    // Calculate cooled temperature using realistic thermodynamics
    // Uses exponential cooling with surface-to-volume ratio based on Newton's law of cooling
    // T(t) = T_ambient + (T_initial - T_ambient) * e^(-k*t)
    // where k = hA/(ρVc) - cooling rate constant
    // h = convective heat transfer coefficient (W/m²·K)
    // A = surface area (m²)
    // ρ = density (kg/m³)
    // V = volume (m³)
    // c = specific heat capacity (J/kg·K)
    private static double GetCooledTemp(double initialTemp, double ambientTemp, int volume, double timeSeconds, double coolingFactor = 0.05)
    {
        // Zero or negative volume leaves the temperature unchanged, which also keeps Math.Sqrt
        // away from negative input.
        if (volume <= 0) return initialTemp;

        // Cooling rate inversely proportional to volume (surface area/volume ratio)
        // Larger volumes cool slower, smaller volumes cool faster
        // This formula approximates the S/V relationship: cooling_rate ∝ 1/sqrt(volume)
        double surfaceVolumeRatio = coolingFactor / (Math.Sqrt(volume) + 1 + 10);

        // Exponential decay formula for Newton's law of cooling
        double cooledTemp = ambientTemp + (initialTemp - ambientTemp) * Math.Exp(-surfaceVolumeRatio * timeSeconds);

        // Worked example: volume 10,000 gives k = 0.05 / (100 + 11) ≈ 0.00045. Over 125 s the
        // excess over ambient shrinks by e^-0.0563 ≈ 0.945, so 80°C becomes about 77.0°C. The + 11
        // caps k at 0.05 / 12 for a volume of 1.
        return cooledTemp;
    }

    // Handle ambient temperature cooling for container (only when no heating plates active)
    // Applies gradual temperature decrease toward ambient room temperature
    public static void HandleAmbientTempDrop(GameItem container)
    {
        // Skip empty containers
        if (WaterHelper.IsEmpty(container))
        {
            // Empty containers keep their stored temperature; HandleEmptyContainerTemp is what
            // resets it.
            return;
        }

        // Check if heating plates are active - if so, DISABLE it and skip ambient cooling
        if (container.IsTag(HEATING_TAG))
        {
            // HEATING_TAG acts as a one-tick flag. It is cleared here, so cooling resumes on the
            // next tick unless the tag is set again before then.
            container.DisableTag(HEATING_TAG);
            return;
        }

        double currentTemp = container.GetTagReadonly(CONTAINER_TEMP_TAG).GetDouble();
        // Applies 125 s of cooling per call even though the call comes once per one-second tick.
        double newTemp = GetCooledTemp(currentTemp, AMBIENT_TEMPERATURE, WaterHelper.GetTotalVolume(container), 125);
        
        container.ModifyTag(CONTAINER_TEMP_TAG, state =>
        {
            state.Enable().SetDouble(newTemp);
        });
    }

    // Initialize container temperature handling
    public static void InitContainerTempFunction(GameItem container)
    {
        // Every container gets the same static delegate instance. RunNightlyChemicalSimulation
        // compares against that reference to recognise temperature containers.
        container.onOneSecondItemFunc = containerTempTick;
    }

    // Calculate total chemical volume (sum of all liquid parts). Returns 0 if not a chemical item.
    public static int GetTotalVolume(GameItem chemicalItem)
    {
        // Items without CHEM_ITEM_TAG count as 0, so RemoveVolume also does nothing for them.
        if (!chemicalItem.IsTag(CHEM_ITEM_TAG))
            return 0;
        
        int totalVolume = 0;
        foreach (var liquid in Liquid.Liquids)
        {
            totalVolume += chemicalItem.GetTagReadonly(liquid.currentPart).GetInt();
        }
        return totalVolume;
    }

    // Remove a percentage of chemical volume proportionally from all liquid parts
    // percentToRemove: integer percentage (0-100) of current total volume to remove
    // Returns: actual amount removed (in base units), or 0 if not a chemical item
    // Removes liquid proportionally to maintain composition ratio
    public static int RemoveVolume(GameItem chemicalItem, int percentToRemove)
    {
        // Safety check: ensure this is actually a chemical item
        if (!chemicalItem.IsTag(CHEM_ITEM_TAG))
            return 0;

        int totalVolume = GetTotalVolume(chemicalItem);
        // Multiplied in long so large volumes do not overflow before dividing. The percentage is
        // clamped to 0–100 and the result truncated: 50,000 at 30% gives 15,000, and 7 at 10%
        // gives 0.
        int volumeToRemove = (int)((long)totalVolume * Math.Max(0, Math.Min(100, percentToRemove)) / 100L);
        
        // A zero result returns before any part is touched, which also covers an empty item.
        if (volumeToRemove <= 0)
            return 0;
        if (totalVolume <= 0)
            return 0;

        // Calculate how much to remove from each liquid part (proportional to current ratios)
        int[] liquidParts = WaterHelper.GetLiquidParts(chemicalItem);
        // Indices of liquidParts and amountToRemove must follow the order of Liquid.Liquids, as
        // the loop below assumes.
        int[] amountToRemove = WaterHelper.SplitProportionally(liquidParts, volumeToRemove);

        for (int i = 0; i < Liquid.Liquids.Count; i++)
        {
            if (amountToRemove[i] > 0)
            {
                int newAmount = liquidParts[i] - amountToRemove[i];
                chemicalItem.ModifyTag(Liquid.Liquids[i].currentPart, state =>
                {
                    state.Enable().SetInt(newAmount);
                });
            }
        }

        // Returns the requested total, computed before the split.
        return volumeToRemove;
    }

    // primary function, merely dispatching reactions wrt container temperature, 
    // extracted from container temporary temperature
    // Called from containerTempTick - handles all temperature-dependent reactions
    public static void HandleTemperatureReaction(GameItem container)
    {
        // Skip empty containers
        if (WaterHelper.IsEmpty(container))
        {
            return;
        }

        // Join primary reaction results, determine if the sprite of the container should be updated.
        int sum = 0;
        sum += HandleMicrobeHeat(container);
        sum += HandleMicrobeAlcohol(container);
        sum += HandleOrganicWasteHeat(container);
        sum += HandleDreamCapMushReaction(container);
        sum += HandleNightmareCapMushReaction(container);
        sum += HandleCoffeeBeanExtractionSolvent(container);
        sum += HandleCoffeeBeanExtractionWater(container);
        sum += HandleNomoreReaction(container);
        sum += HandleDreamCapExtractDegradation(container);
        sum += HandleDreamCapMushDegradation(container);
        sum += HandleNightmareCapExtractDegradation(container);
        sum += HandleNightmareCapMushDegradation(container);
        sum += HandleOrganicWasteMineralization(container);
        sum += HandleAcidBaseMicrobeKill(container);
        sum += HandleStabilizingAgentSedimentation(container);
        sum += HandleProteinPrecipitation(container);
        sum += HandleLipobondAgentSedimentation(container);
        sum += HandleAcidBaseNeutralization(container);
        sum += HandleFantaHeat(container);
        sum += HandleMethylolHeatReaction(container);
        sum += HandleChlorine(container);
        sum += HandleBoilingReaction(container);

        // sum only acts as a change flag. Handlers return 1 or an amount destroyed, never a
        // negative. HandleBoilingReaction returns 1 for any non-empty container, so this branch
        // runs on every tick that gets this far.
        if (sum > 0)
        {
            ItemFeature currentFeature = WaterFeatureHelper.GetWaterFeature(container);
            WaterFeatureHelper.OnLiquidChanged(container, currentFeature.IsExposed());
        }
    }

    // Dream cap extract degradation at high temperatures
    public static int HandleDreamCapExtractDegradation(GameItem container)
    {
        if (WaterHelper.IsEmpty(container))
        {
            return 0;
        }

        double temp = container.GetTagReadonly(CONTAINER_TEMP_TAG).GetDouble();
        int dreamCapExtractPart = container.GetTagReadonly(Liquid.GetCurrentPartFromId("dream_cap_extract")).GetInt();

        if (dreamCapExtractPart <= 0)
        {
            return 0;
        }

        // Below 60°C: no degradation
        if (temp < 60)
        {
            return 0;
        }

        double destructionPercentage = 0;

        // 60-70°C: 0-10% destruction
        if (temp >= 60 && temp < killThreshold)
        {
            // Rises from 0 at 60°C toward 10% just below 70°C; 65°C destroys 5%.
            destructionPercentage = 0.1 * ((temp - 60) / 10);
        }
        // 70-100°C: 10-90% destruction
        else if (temp >= killThreshold && temp < instantKill)
        {
            // 85°C destroys 50%, and the band reaches 90% at 100°C.
            destructionPercentage = 0.1 + 0.8 * ((temp - 70) / 30);
        }
        // 100°C+: 90-100% destruction
        else if (temp >= instantKill)
        {
            // Reaches 100% at 120°C and stays there, so the whole part goes in one tick.
            destructionPercentage = 0.9 + 0.1 * Math.Min((temp - instantKill) / 20, 1);
        }

        // Applied to the current amount each tick and truncated, so a small part can survive: 5
        // units at 61°C gives 0.05 → 0.
        int destroyedAmount = (int)(dreamCapExtractPart * destructionPercentage);

        if (destroyedAmount > 0)
        {
            // Destroyed extract leaves the container; nothing is produced in its place.
            container.ModifyTag(Liquid.GetCurrentPartFromId("dream_cap_extract"), state =>
            {
                state.Enable().SetInt(dreamCapExtractPart - destroyedAmount);
            });
        }

        return destroyedAmount;
    }

    // Evaporative liquids boil off above their boiling point.
    public static int HandleBoilingReaction(GameItem container)
    {
        if (WaterHelper.IsEmpty(container))
        {
            return 0;
        }
        
        foreach (var liquid in Liquid.Liquids)
        {
            if (liquid.isEvaporative)
            {
                // Strictly above the boiling point; an equal temperature does not boil.
                if (container.GetTagReadonly(CONTAINER_TEMP_TAG).GetDouble() > liquid.boilingPoint)
                {
                    int amountToRemove = (int)(container.GetTagReadonly(liquid.currentPart).GetInt() * 0.02);
                    // 2% of the part, raised to at least 100 and capped at what is present: 3,000
                    // loses 100, 20,000 loses 400, and 50 loses all 50.
                    amountToRemove = Math.Max(amountToRemove, 100 );
                    int originalAmount = container.GetTagReadonly(liquid.currentPart).GetInt();
                    if (amountToRemove > originalAmount)
                    {
                        amountToRemove = originalAmount;
                    }
                    container.ModifyTag(Liquid.GetCurrentPartFromId(liquid.identifier), state =>
                    {
                        state.Enable().SetInt(originalAmount - amountToRemove);
                    });
                }
            }
        }
        // Returns 1 whenever the container is not empty, whether or not anything boiled.
        return 1;
    }

    // Dream cap mush degradation at high temperatures (concurrent with expansion)
    // Irreversible degradation with adjusted thresholds:
    // 50-70°C: 0-20% degradation
    // 70-100°C: 10-90% degradation
    // 100°C+: 90-100% instant degradation
    public static int HandleDreamCapMushDegradation(GameItem container)
    {
        if (WaterHelper.IsEmpty(container))
        {
            return 0;
        }

        double temp = container.GetTagReadonly(CONTAINER_TEMP_TAG).GetDouble();
        int dreamCapMushPart = container.GetTagReadonly(Liquid.GetCurrentPartFromId("dream_cap_mush")).GetInt();

        if (dreamCapMushPart <= 0)
        {
            return 0;
        }

        // Below 50°C: no degradation
        if (temp < NOMORE_FAST_TEMP)
        {
            return 0;
        }

        double degradationPercentage = 0;

        // 50-70°C: 0-20% degradation
        if (temp >= NOMORE_FAST_TEMP && temp < killThreshold)
        {
            // 55°C degrades 5% and 60°C 10% of the current mush.
            degradationPercentage = 0.1 * ((temp - NOMORE_FAST_TEMP) / 10);
        }
        // 70-100°C: 10-90% degradation
        else if (temp >= killThreshold && temp < instantKill)
        {
            degradationPercentage = 0.1 + 0.8 * ((temp - 70) / 30);
        }
        // 100°C+: 90-100% instant degradation
        else if (temp >= instantKill)
        {
            degradationPercentage = 0.9 + 0.1 * Math.Min((temp - instantKill) / 20, 1);
        }

        int degradedAmount = (int)(dreamCapMushPart * degradationPercentage);

        if (degradedAmount > 0)
        {
            container.ModifyTag(Liquid.GetCurrentPartFromId("dream_cap_mush"), state =>
            {
                state.Enable().SetInt(dreamCapMushPart - degradedAmount);
            });

            // Degraded mush becomes plant matter 1:1, so the total volume is unchanged.
            int currentPlantMatter = container.GetTagReadonly(Liquid.GetCurrentPartFromId("plant_matter")).GetInt();
            container.ModifyTag(Liquid.GetCurrentPartFromId("plant_matter"), state =>
            {
                state.Enable().SetInt(currentPlantMatter + degradedAmount);
            });
        }

        return degradedAmount;
    }
    
    // coffee bean extraction - solvent path
    public static int HandleCoffeeBeanExtractionSolvent(GameItem container)
    {
        // Skip empty containers
        if (WaterHelper.IsEmpty(container))
        {
            return 0;
        }
        
        // Skip if temperature is too low
        if (container.GetTagReadonly(CONTAINER_TEMP_TAG).GetDouble() < NOMORE_FAST_TEMP)
        {
            return 0;
        }
        
        int coffeePlantMatterPart = container.GetTagReadonly(Liquid.GetCurrentPartFromId("coffee_mush")).GetInt();
        int alcoholPart = container.GetTagReadonly(Liquid.GetCurrentPartFromId("alcohol")).GetInt();
        
        // Check if there's coffee plant matter to process
        if (coffeePlantMatterPart <= 0)
        {
            return 0;
        }
        
        // Check if there's alcohol available (required reagent)
        if (alcoholPart <= 0)
        {
            return 0;
        }
        
        // Calculate extraction effectiveness: Solvent = Alcohol / processed Coffee Plant Matter
        int mushToProcess = Math.Max(1, (int)Math.Round(coffeePlantMatterPart * 0.15));
        // 15% of the mush, at least 1; for any positive amount this never exceeds the mush
        // present. Effectiveness is alcohol per processed unit, unlike the cap extractions, which
        // divide by all the mush.
        double solventEffectiveness = (double)alcoholPart / mushToProcess;
        
        // Determine extraction rate based on solvent effectiveness:
        // - Base rate: 75% (from solvent path)
        // - Linear scaling: if effectiveness ≥ 5, use full rate; otherwise linear from 0
        double baseExtractionRate = 0.75;
        double extractionRate;
        
        if (solventEffectiveness < 5)
        {
            extractionRate = baseExtractionRate * (solventEffectiveness / 5);
            extractionRate = Math.Max(0, extractionRate);
        }
        else
        {
            extractionRate = baseExtractionRate;
        }
        
        // Calculate extract and plant matter amounts from the consumed mush
        int extractAmount = (int)Math.Round(mushToProcess * extractionRate);
        // Worked example: mush 10,000 gives 1,500 processed. With alcohol 6,000, effectiveness is
        // 4 and the rate is 0.75 × 0.8 = 0.6, giving 900 caffeine and 600 plant matter. Alcohol is
        // not consumed.
        int plantMatterAmount = mushToProcess - extractAmount;
        
        // Remove coffee plant matter (input material)
        container.ModifyTag(Liquid.GetCurrentPartFromId("coffee_mush"), state =>
        {
            state.Enable().SetInt(coffeePlantMatterPart - mushToProcess);
        });

        // Add coffee extract (caffeine) based on effectiveness rate
        int currentExtract = container.GetTagReadonly(Liquid.GetCurrentPartFromId("caffeine")).GetInt();
        container.ModifyTag(Liquid.GetCurrentPartFromId("caffeine"), state =>
        {
            state.Enable().SetInt(currentExtract + extractAmount);
        });
        
        // Add depleted plant matter
        int currentPlantMatter = container.GetTagReadonly(Liquid.GetCurrentPartFromId("plant_matter")).GetInt();
        container.ModifyTag(Liquid.GetCurrentPartFromId("plant_matter"), state =>
        {
            state.Enable().SetInt(currentPlantMatter + plantMatterAmount);
        });
        
        return 1;
    }   
    
    // coffee bean extraction - aqueous extraction path
    public static int HandleCoffeeBeanExtractionWater(GameItem container)
    {
        // Skip empty containers
        if (WaterHelper.IsEmpty(container))
        {
            return 0;
        }
        
        // Skip if temperature is too low
        if (container.GetTagReadonly(CONTAINER_TEMP_TAG).GetDouble() < 80)
        {
            return 0;
        }
        
        // At 80°C and above the solvent path runs first in the dispatcher, so this path sees mush
        // already reduced in the same tick.
        int coffeePlantMatterPart = container.GetTagReadonly(Liquid.GetCurrentPartFromId("coffee_mush")).GetInt();
        int waterPart = container.GetTagReadonly(Liquid.GetCurrentPartFromId("water")).GetInt();
        
        // Check if there's coffee plant matter to process
        if (coffeePlantMatterPart <= 0)
        {
            return 0;
        }
        
        // Check if there's water available (required reagent)
        if (waterPart <= 0)
        {
            return 0;
        }
        
        // Calculate extraction effectiveness: Solvent = Water / processed Coffee Plant Matter
        int mushToProcess = Math.Max(1, (int)Math.Round(coffeePlantMatterPart * 0.05));
        // 5% of the mush, at least 1; effectiveness is water per processed unit.
        double solventEffectiveness = (double)waterPart / mushToProcess;
        
        // Determine extraction rate based on solvent effectiveness:
        // - Base rate: 12.5%
        // - Linear scaling: if effectiveness ≥ 5, use full rate; otherwise linear from 0
        double baseExtractionRate = 0.125;
        double extractionRate;
        
        if (solventEffectiveness < 5)
        {
            extractionRate = baseExtractionRate * (solventEffectiveness / 5);
            extractionRate = Math.Max(0, extractionRate);
        }
        else
        {
            extractionRate = baseExtractionRate;
        }
        
        // Calculate extract and plant matter amounts from the consumed mush
        int extractAmount = (int)Math.Round(mushToProcess * extractionRate);
        // Worked example: mush 10,000 gives 500 processed. With water 2,000, effectiveness is 4
        // and the rate is 0.125 × 0.8 = 0.1, giving 50 caffeine and 450 plant matter. Water is not
        // consumed.
        int plantMatterAmount = mushToProcess - extractAmount;
        
        // Remove coffee plant matter (input material)
        container.ModifyTag(Liquid.GetCurrentPartFromId("coffee_mush"), state =>
        {
            state.Enable().SetInt(coffeePlantMatterPart - mushToProcess);
        });

        // Add coffee extract (caffeine) based on effectiveness rate
        int currentExtract = container.GetTagReadonly(Liquid.GetCurrentPartFromId("caffeine")).GetInt();
        container.ModifyTag(Liquid.GetCurrentPartFromId("caffeine"), state =>
        {
            state.Enable().SetInt(currentExtract + extractAmount);
        });
        
        // Add depleted plant matter
        int currentPlantMatter = container.GetTagReadonly(Liquid.GetCurrentPartFromId("plant_matter")).GetInt();
        container.ModifyTag(Liquid.GetCurrentPartFromId("plant_matter"), state =>
        {
            state.Enable().SetInt(currentPlantMatter + plantMatterAmount);
        });
        
        return 1;
    }   
    
    // Dream cap mush reaction (solvent extraction at 40°C and above)
    // Extraction rate: Solvent = Alcohol / Dream Cap Mush volume ratio
    // - 50% extraction when Solvent ≥ 5× (full effectiveness threshold)
    // - Scales from 0% to 50% linearly as Solvent increases from 0 to 5
    // - The rest of the processed mush becomes plant matter
    public static int HandleDreamCapMushReaction(GameItem container)
    {
        // Skip empty containers
        if (WaterHelper.IsEmpty(container))
        {
            return 0;
        }
        
        // Skip if temperature is too low
        double temperature = container.GetTagReadonly(CONTAINER_TEMP_TAG).GetDouble();
        if (temperature < 40)
        {
            return 0;
        }
        
        int dreamCapMushPart = container.GetTagReadonly(Liquid.GetCurrentPartFromId("dream_cap_mush")).GetInt();
        int alcoholPart = container.GetTagReadonly(Liquid.GetCurrentPartFromId("alcohol")).GetInt();
        
        // Check if there's dream cap mush to process
        if (dreamCapMushPart <= 0)
        {
            return 0;
        }
        
        // Check if there's alcohol available (required reagent)
        if (alcoholPart <= 0)
        {
            return 0;
        }
        
        // Calculate extraction effectiveness: Solvent = Alcohol / Dream Cap Mush volume ratio
        // Mush consumption: 10% of total mush per tick, at least 2000
        int mushToProcess = Math.Max(2000, (int)Math.Round(dreamCapMushPart * 0.1));
        // At least 2,000 per tick but never more than the mush present, so a small batch is used
        // up in one tick.
        mushToProcess = Math.Min(mushToProcess, dreamCapMushPart);
        // Effectiveness divides by all the mush, not the processed share. Mush 30,000 with alcohol
        // 60,000 gives 2, so the rate is 0.2, and the 3,000 processed yield 600 extract and 2,400
        // plant matter. Alcohol is not consumed.
        double solventEffectiveness = (double)alcoholPart / dreamCapMushPart;
        
        // Determine extraction rate based on solvent effectiveness
        // - Base rate: 50% (when Solvent ≥ 5× to dream cap mush)
        // - Linear scaling: if effectiveness ≥ 5, use full rate; otherwise linear from 0
        double baseExtractionRate = 0.5;
        double extractionRate = solventEffectiveness >= 5 ? baseExtractionRate : Math.Max(0, baseExtractionRate * (solventEffectiveness / 5));
        
        // Calculate extract and plant matter amounts from the consumed mush
        int extractAmount = (int)Math.Round(mushToProcess * extractionRate);
        int plantMatterAmount = mushToProcess - extractAmount;

        // Remove dream cap mush (input material)
        container.ModifyTag(Liquid.GetCurrentPartFromId("dream_cap_mush"), state =>
        {
            state.Enable().SetInt(dreamCapMushPart - mushToProcess);
        });
        
        // Add dream cap extract (optimal solvent extraction yields)
        int currentExtract = container.GetTagReadonly(Liquid.GetCurrentPartFromId("dream_cap_extract")).GetInt();
        container.ModifyTag(Liquid.GetCurrentPartFromId("dream_cap_extract"), state =>
        {
            state.Enable().SetInt(currentExtract + extractAmount);
        });
        
        // Add depleted mushroom plant matter
        int currentPlantMatter = container.GetTagReadonly(Liquid.GetCurrentPartFromId("plant_matter")).GetInt();
        container.ModifyTag(Liquid.GetCurrentPartFromId("plant_matter"), state =>
        {
            state.Enable().SetInt(currentPlantMatter + plantMatterAmount);
        });
        
        return 1;
    }   

    // Nightmare cap mush reaction (solvent extraction at 40°C and above)
    // Extraction rate: Solvent = Alcohol / Nightmare Cap Mush volume ratio
    // - 50% extraction when Solvent ≥ 5× (full effectiveness threshold, following dream extraction)
    // - Scales from 0% to 50% linearly as Solvent increases from 0 to 5 (following dream extraction)
    // - The rest of the processed mush becomes plant matter (following dream extraction)
    public static int HandleNightmareCapMushReaction(GameItem container)
    {
        // Skip empty containers
        if (WaterHelper.IsEmpty(container))
        {
            return 0;
        }
        
        // Skip if temperature is too low
        double temperature = container.GetTagReadonly(CONTAINER_TEMP_TAG).GetDouble();
        if (temperature < 40)
        {
            return 0;
        }
        
        int nightmareCapMushPart = container.GetTagReadonly(Liquid.GetCurrentPartFromId("nightmare_cap_mush")).GetInt();
        int alcoholPart = container.GetTagReadonly(Liquid.GetCurrentPartFromId("alcohol")).GetInt();
        
        // Check if there's nightmare cap mush to process
        if (nightmareCapMushPart <= 0)
        {
            return 0;
        }
        
        // Check if there's alcohol available (required reagent)
        if (alcoholPart <= 0)
        {
            return 0;
        }
        
        // Calculate extraction effectiveness: Solvent = Alcohol / Nightmare Cap Mush volume ratio
        // Mush consumption: 10% of total mush per tick, at least 2000
        int mushToProcess = Math.Max(2000, (int)Math.Round(nightmareCapMushPart * 0.1));
        // Same rule as the dream cap: a 2,000 floor, capped at the mush present, with
        // effectiveness over all the mush.
        mushToProcess = Math.Min(mushToProcess, nightmareCapMushPart);
        double solventEffectiveness = (double)alcoholPart / nightmareCapMushPart;
        
        // Determine extraction rate based on solvent effectiveness
        // - Base rate: 50% (when Solvent ≥ 5× to nightmare cap mush)
        // - Linear scaling: if effectiveness ≥ 5, use full rate; otherwise linear from 0
        double baseExtractionRate = 0.5;
        double extractionRate = solventEffectiveness >= 5 ? baseExtractionRate : Math.Max(0, baseExtractionRate * (solventEffectiveness / 5));
        
        // Calculate extract and plant matter amounts from the consumed mush
        // For nightmare cap, we use a standard yield based on the extraction rate
        int extractAmount = (int)Math.Round(mushToProcess * extractionRate);
        int plantMatterAmount = mushToProcess - extractAmount;

        // Remove nightmare cap mush (input material)
        container.ModifyTag(Liquid.GetCurrentPartFromId("nightmare_cap_mush"), state =>
        {
            state.Enable().SetInt(nightmareCapMushPart - mushToProcess);
        });
        
        // Add nightmare extract (optimal solvent extraction yields)
        int currentExtract = container.GetTagReadonly(Liquid.GetCurrentPartFromId("nightmare_extract")).GetInt();
        container.ModifyTag(Liquid.GetCurrentPartFromId("nightmare_extract"), state =>
        {
            state.Enable().SetInt(currentExtract + extractAmount);
        });
        
        // Add depleted mushroom plant matter
        int currentPlantMatter = container.GetTagReadonly(Liquid.GetCurrentPartFromId("plant_matter")).GetInt();
        container.ModifyTag(Liquid.GetCurrentPartFromId("plant_matter"), state =>
        {
            state.Enable().SetInt(currentPlantMatter + plantMatterAmount);
        });
        
        return 1;
    }   
    
    
    // Nomore synthesis (45-55°C: onset reaction, 50-55°C: fast reaction)
    // Dream cap extract and reducing agent react 1:1; lipobond agent acts as ligand
    // - 60% of the reacted amount becomes nomore, the rest debris
    public static int HandleNomoreReaction(GameItem container)
    {
        // Skip empty containers
        if (WaterHelper.IsEmpty(container))
        {
            return 0;
        }

        // Standard targeted temperature range for this reaction
        double temperature = container.GetTagReadonly(CONTAINER_TEMP_TAG).GetDouble();
        // Inclusive 45–55°C window. Dream cap extract degradation starts at 60°C, so it never
        // overlaps this window.
        if (temperature < NOMORE_MIN_TEMP || temperature > NOMORE_MAX_TEMP)
        {
            return 0;
        }
        
        int extractPart = container.GetTagReadonly(Liquid.GetCurrentPartFromId("dream_cap_extract")).GetInt();
        int reducingAgentPart = container.GetTagReadonly(Liquid.GetCurrentPartFromId("reducing_agent")).GetInt();
        int ligandPart = container.GetTagReadonly(Liquid.GetCurrentPartFromId("lipobond_agent")).GetInt();
        int alcoholPart = container.GetTagReadonly(Liquid.GetCurrentPartFromId("alcohol")).GetInt();
        int nomorePart = container.GetTagReadonly(Liquid.GetCurrentPartFromId("nomore")).GetInt();
        int debrisPart = container.GetTagReadonly(Liquid.GetCurrentPartFromId("debris")).GetInt();

        // Check if there's extract, ligated agent and reducing agent to process
        if (extractPart <= 0 || reducingAgentPart <= 0 || ligandPart <= 0 )
        {
            return 0;
        }

        // The alcohol cannot overcome 10% of the whole content
        if (alcoholPart * 10L > WaterHelper.GetTotalVolume(container))
        {
            // Reached when alcohol exceeds a tenth of the total; exactly 10% still reacts. The
            // long product keeps large volumes from overflowing.
            return 0;
        }
        
        // Reaction rate per tick:
        // - 10% when temperature is 50-55°C, 5% at 45-50°C
        double reactionRate = temperature >= NOMORE_FAST_TEMP ? 0.1 : 0.05;
        
        // Ligand potency scales the reaction, capped at 1 
        // once the ligand is at least a quarter of the extract.
        double ligandPotency = Math.Min(1, ligandPart * 4.0 / extractPart);

        // Worked example: extract 10,000 with lipobond 1,000 gives potency 0.4. With reducing
        // agent 8,000 at 52°C, 8,000 × 0.1 × 0.4 = 320 react, giving 192 nomore and 128 debris.
        int maxAmountToReact = Math.Min(extractPart, reducingAgentPart);
        int amountToReact = (int)Math.Round(maxAmountToReact * reactionRate * ligandPotency);
        // Produce some nomore even if the reaction amount is too low
        amountToReact = Math.Max(amountToReact, Math.Min(maxAmountToReact, 100));
        amountToReact = Math.Min(amountToReact, maxAmountToReact);

        // nomore plus debris always equals amountToReact, so volume is conserved. The lipobond
        // ligand is not consumed here.
        int nomoreProduced = (int)Math.Round(amountToReact * 0.6);
        int debrisProduced = amountToReact - nomoreProduced;

        // Consume extract and reducing agent
        container.ModifyTag(Liquid.GetCurrentPartFromId("dream_cap_extract"), state =>
        {
            // Extract and reducing agent fall by the same amount (1:1).
            state.Enable().SetInt(extractPart - amountToReact);
        });
        container.ModifyTag(Liquid.GetCurrentPartFromId("reducing_agent"), state =>
        {
            state.Enable().SetInt(reducingAgentPart - amountToReact);
        });
        // Produce nomore and debris
        container.ModifyTag(Liquid.GetCurrentPartFromId("nomore"), state =>
        {
            state.Enable().SetInt(nomorePart + nomoreProduced);
        });
        container.ModifyTag(Liquid.GetCurrentPartFromId("debris"), state =>
        {
            state.Enable().SetInt(debrisPart + debrisProduced);
        });
        
        return 1;
    }   
    
    // Nightmare extract degradation at high temperatures
    // Irreversible degradation with thresholds:
    // 50-70°C: rising degradation
    // 70-100°C: 10-90% degradation
    // 100°C+: 90-100% instant degradation
    public static int HandleNightmareCapExtractDegradation(GameItem container)
    {
        if (WaterHelper.IsEmpty(container))
        {
            return 0;
        }

        double temp = container.GetTagReadonly(CONTAINER_TEMP_TAG).GetDouble();
        int nightmareExtractPart = container.GetTagReadonly(Liquid.GetCurrentPartFromId("nightmare_extract")).GetInt();

        if (nightmareExtractPart <= 0)
        {
            return 0;
        }

        // Below 50°C: no degradation
        if (temp < NOMORE_FAST_TEMP)
        {
            return 0;
        }

        double destructionPercentage = 0;

        // 50-70°C: rising destruction
        if (temp >= NOMORE_FAST_TEMP && temp < killThreshold)
        {
            // Divides by 2, not 10: 52°C destroys 10% and 60°C 50% of the current amount each
            // tick.
            destructionPercentage = 0.1 * ((temp - NOMORE_FAST_TEMP) / 2);
        }
        // 70-100°C: 10-90% destruction
        else if (temp >= killThreshold && temp < instantKill)
        {
            destructionPercentage = 0.1 + 0.8 * ((temp - 70) / 30);
        }
        // 100°C+: 90-100% instant destruction
        else if (temp >= instantKill)
        {
            destructionPercentage = 0.9 + 0.1 * Math.Min((temp - instantKill) / 20, 1);
        }

        int destroyedAmount = (int)(nightmareExtractPart * destructionPercentage);

        if (destroyedAmount > 0)
        {
            // Destroyed extract leaves the container; nothing is produced in its place.
            container.ModifyTag(Liquid.GetCurrentPartFromId("nightmare_extract"), state =>
            {
                state.Enable().SetInt(nightmareExtractPart - destroyedAmount);
            });
        }

        return destroyedAmount;
    }
    
    // Nightmare mush degradation at high temperatures (concurrent with expansion)
    // Irreversible degradation with adjusted thresholds:
    // 50-70°C: 0-20% degradation
    // 70-100°C: 10-90% degradation
    // 100°C+: 90-100% instant degradation
    public static int HandleNightmareCapMushDegradation(GameItem container)
    {
        if (WaterHelper.IsEmpty(container))
        {
            return 0;
        }

        double temp = container.GetTagReadonly(CONTAINER_TEMP_TAG).GetDouble();
        int nightmareCapMushPart = container.GetTagReadonly(Liquid.GetCurrentPartFromId("nightmare_cap_mush")).GetInt();

        if (nightmareCapMushPart <= 0)
        {
            return 0;
        }

        // Below 50°C: no degradation
        if (temp < NOMORE_FAST_TEMP)
        {
            return 0;
        }

        double degradationPercentage = 0;

        // 50-70°C: 0-20% degradation
        if (temp >= NOMORE_FAST_TEMP && temp < killThreshold)
        {
            degradationPercentage = 0.1 * ((temp - NOMORE_FAST_TEMP) / 10);
        }
        // 70-100°C: 10-90% degradation
        else if (temp >= killThreshold && temp < instantKill)
        {
            degradationPercentage = 0.1 + 0.8 * ((temp - 70) / 30);
        }
        // 100°C+: 90-100% instant degradation
        else if (temp >= instantKill)
        {
            degradationPercentage = 0.9 + 0.1 * Math.Min((temp - instantKill) / 20, 1);
        }

        int degradedAmount = (int)(nightmareCapMushPart * degradationPercentage);

        if (degradedAmount > 0)
        {
            container.ModifyTag(Liquid.GetCurrentPartFromId("nightmare_cap_mush"), state =>
            {
                state.Enable().SetInt(nightmareCapMushPart - degradedAmount);
            });

            // Degraded mush becomes plant matter 1:1, so the total volume is unchanged.
            int currentPlantMatter = container.GetTagReadonly(Liquid.GetCurrentPartFromId("plant_matter")).GetInt();
            container.ModifyTag(Liquid.GetCurrentPartFromId("plant_matter"), state =>
            {
                state.Enable().SetInt(currentPlantMatter + degradedAmount);
            });
        }

        return degradedAmount;
    }
    // chlorine destroy microbes and chemical contaminant
    // destruction capacity: 5.1 times to its own volume
    public static int HandleChlorine(GameItem container)
    {
        // Skip empty containers
        if (WaterHelper.IsEmpty(container))
        {
            return 0;
        }
        
        int chlorinePart = container.GetTagReadonly(Liquid.GetCurrentPartFromId("chlorine")).GetInt();
        int microbePart = container.GetTagReadonly(Liquid.GetCurrentPartFromId("microbe")).GetInt();
        int chemicalContaminantPart = container.GetTagReadonly(Liquid.GetCurrentPartFromId("chemical_contaminant")).GetInt();
        int waterPart = container.GetTagReadonly(Liquid.GetCurrentPartFromId("water")).GetInt();
        int totalVolume = WaterHelper.GetTotalVolume(container);

        // Requiring chlorine and water to trigger reactions
        if (chlorinePart <= 0 || waterPart <= 0)
        {
            return 0;
        }
        
        // prevent oxidation blow up by limiting the chlorine consumption per second
        int maxChlorineConsumptionPerSecond = Math.Min(chlorinePart, 15_000);

        // Destruction capacity: 5.1 times to its own volume
        long postChlorinePower = (long)(maxChlorineConsumptionPerSecond * CHLORINE_POTENCY);
        // Contaminant up to 0.7% of the total volume is left alone. Only the part above that is
        // destroyed, and it is served before microbes. Worked example: chlorine 20,000 is capped
        // to 15,000, giving power 76,500. A total of 1,000,000 gives a threshold of 7,000, so
        // contaminant 50,000 loses 43,000 and microbes can lose up to the remaining 33,500.
        int deltthreshold = (int)(totalVolume * 0.007f);
        int contaminantDestroyed = chemicalContaminantPart > deltthreshold ? (int)Math.Min(chemicalContaminantPart - deltthreshold, postChlorinePower) : 0;
        postChlorinePower -= contaminantDestroyed;
        int newChemicalContaminant = chemicalContaminantPart - contaminantDestroyed;

        int microbesDestroyed = (int)Math.Min(microbePart, postChlorinePower);

        // Consume chlorine and degrade over time
        int chlorineAfterReaction = chlorinePart - maxChlorineConsumptionPerSecond;
        // The whole capped amount is used up whether or not anything was destroyed. Of the
        // remainder, 20% (via killRatePerSecond) decays, at least 1,000 but no more than what is
        // left. With 5,000 left, 1,000 decays; a tick that used all the chlorine decays nothing.
        int selfDegraded = Math.Min(chlorineAfterReaction, Math.Max(1000, (int)(chlorineAfterReaction * killRatePerSecond)));
        
        container.ModifyTag(Liquid.GetCurrentPartFromId("chlorine"), state =>
        {
            state.Enable().SetInt(chlorineAfterReaction - selfDegraded);
        });
        container.ModifyTag(Liquid.GetCurrentPartFromId("microbe"), state =>
        {
            state.Enable().SetInt(microbePart - microbesDestroyed);
        });
        container.ModifyTag(Liquid.GetCurrentPartFromId("chemical_contaminant"), state =>
        {
            state.Enable().SetInt(newChemicalContaminant);
        });
        
        return 1;
    }
    
    
    // Acid-base neutralization reaction
    // Reaction capacity : neutralize the opposite component from high part to low part 1:1
    public static int HandleAcidBaseNeutralization(GameItem container)
    {
        // Skip empty containers
        if (WaterHelper.IsEmpty(container))
        {
            return 0;
        }

        int acidPart = container.GetTagReadonly(Liquid.GetCurrentPartFromId("acid")).GetInt();
        int basePart = container.GetTagReadonly(Liquid.GetCurrentPartFromId("base")).GetInt();
        
        // Skip if either component is missing
        if (acidPart <= 0 || basePart <= 0)
        {
            return 0;
        }

        int minPart = Math.Min(acidPart, basePart);
        // 10% of the smaller part, at least 1,000, never more than the smaller part. Acid 50,000
        // and base 8,000 neutralize 1,000 each; acid 500 and base 8,000 neutralize 500. Both are
        // consumed and nothing is produced.
        int amountToNeutralize = Math.Min(minPart, Math.Max(1000, (int)(minPart * 0.1)));

        container.ModifyTag(Liquid.GetCurrentPartFromId("acid"), state =>
        {
            state.Enable().SetInt(acidPart - amountToNeutralize);
        });
        container.ModifyTag(Liquid.GetCurrentPartFromId("base"), state =>
        {
            state.Enable().SetInt(basePart - amountToNeutralize);
        });
        
        return 1;
    }
    
    // Organic waste mineralization reaction (with hydrogen ion catalysis)
    // pH affects mineralization rate: Acid catalyzes OH- reaction, Base catalyzes H+ reaction
    // Yield 1 mineral per 10 organic waste, consume 1 pH modifier per 40 organic waste
    public static int HandleOrganicWasteMineralization(GameItem container)
    {
        // Skip empty containers
        if (WaterHelper.IsEmpty(container))
        {
            return 0;
        }

        // No temperature check; this runs at any temperature whenever waste and a pH modifier
        // meet.
        int acidPart = container.GetTagReadonly(Liquid.GetCurrentPartFromId("acid")).GetInt();
        int basePart = container.GetTagReadonly(Liquid.GetCurrentPartFromId("base")).GetInt();
        int organicWastePart = container.GetTagReadonly(Liquid.GetCurrentPartFromId("organic_waste")).GetInt();
        int mineralPart = container.GetTagReadonly(Liquid.GetCurrentPartFromId("mineral")).GetInt();

        // Skip if no organic waste
        if (organicWastePart <= 0)
        {
            return 0;
        }

        // Skip if no pH modifiers at all
        int totalPHModifiers = acidPart + basePart;
        if (totalPHModifiers <= 0)
        {
            return 0;
        }

        // Degradation rate: 40 units of organic waste per unit of total pH modifier
        int organicWasteToProcess = (int)Math.Min(organicWastePart, totalPHModifiers * 40L);
        
        if (organicWasteToProcess <= 0)
        {
            return 0;
        }

        // Calculate total consumption: 40 organic waste per unit of total modifier
        long totalModifierToConsume = (organicWasteToProcess + 39L) / 40L;  // Round up for full consumption
        // Consumption rounds up and mineral yield rounds down. Waste 1,000 with acid 10 and base
        // 30 processes all 1,000, consumes 25 (acid 10, then base 15) and yields 100 mineral.
        // Processed waste never exceeds 40 × (acid + base), so acid plus base always cover the
        // consumption.
        int mineralProduced = organicWasteToProcess / 10;
        
        // Consume pH modifiers
        int acidConsumed = Math.Min(acidPart, (int)totalModifierToConsume);
        // Acid is drawn first; base covers only the rest.
        int baseConsumed = Math.Min(basePart, (int)totalModifierToConsume - acidConsumed);
        
        // Apply changes
        container.ModifyTag(Liquid.GetCurrentPartFromId("organic_waste"), state =>
        {
            state.Enable().SetInt(organicWastePart - organicWasteToProcess);
        });
        // Only a tenth of the processed waste reappears as mineral; the rest leaves the container.
        container.ModifyTag(Liquid.GetCurrentPartFromId("mineral"), state =>
        {
            state.Enable().SetInt(mineralPart + mineralProduced);
        });
        
        if (acidConsumed > 0)
        {
            container.ModifyTag(Liquid.GetCurrentPartFromId("acid"), state =>
            {
                state.Enable().SetInt(acidPart - acidConsumed);
            });
        }
        if (baseConsumed > 0)
        {
            container.ModifyTag(Liquid.GetCurrentPartFromId("base"), state =>
            {
                state.Enable().SetInt(basePart - baseConsumed);
            });
        }
        
        return 1;
    }
    
    // Acid-base microbe killing reaction (with hydrogen ion catalysis)
    // pH affects killing rate: Acid catalyzes OH- reaction, Base catalyzes H+ reaction
    // Each unit of pH modifier can kill up to 20 microbes; 1 unit is consumed per 100 microbes killed
    public static int HandleAcidBaseMicrobeKill(GameItem container)
    {
        // Skip empty containers
        if (WaterHelper.IsEmpty(container))
        {
            return 0;
        }

        int acidPart = container.GetTagReadonly(Liquid.GetCurrentPartFromId("acid")).GetInt();
        int basePart = container.GetTagReadonly(Liquid.GetCurrentPartFromId("base")).GetInt();
        int microbePart = container.GetTagReadonly(Liquid.GetCurrentPartFromId("microbe")).GetInt();

        // Skip if no microbes present
        if (microbePart <= 0)
        {
            return 0;
        }

        // Skip if no pH modifiers at all
        int totalPHModifiers = acidPart + basePart;
        if (totalPHModifiers <= 0)
        {
            return 0;
        }

        // Calculate microbe killing amount: up to 20 microbes per unit of modifier
        int microbeToKill = (int)Math.Min(microbePart, totalPHModifiers * 20L);
        
        if (microbeToKill <= 0)
        {
            return 0;
        }

        // Calculate total consumption: 1 unit of modifier per 100 microbes killed
        long totalModifierToConsume = (microbeToKill + 99L) / 100L;  // Round up for full consumption
        
        // Distribute consumption between acid and base (prioritize acid, then base)
        int acidConsumed = Math.Min(acidPart, (int)totalModifierToConsume);
        // Worked example: microbes 5,000 with acid 100 allow at most 2,000 kills, costing 20 acid.
        // Consumption is at most a fifth of the modifiers, so it always fits.
        int baseConsumed = Math.Min(basePart, (int)totalModifierToConsume - acidConsumed);
        
        // Apply changes
        container.ModifyTag(Liquid.GetCurrentPartFromId("microbe"), state =>
        {
            state.Enable().SetInt(microbePart - microbeToKill);
        });
        
        if (acidConsumed > 0)
        {
            container.ModifyTag(Liquid.GetCurrentPartFromId("acid"), state =>
            {
                state.Enable().SetInt(acidPart - acidConsumed);
            });
        }
        if (baseConsumed > 0)
        {
            container.ModifyTag(Liquid.GetCurrentPartFromId("base"), state =>
            {
                state.Enable().SetInt(basePart - baseConsumed);
            });
        }
        
        return 1;
    }
    
    // Stabilizing agent neutralization and debris formation
    // Neutralized stabilizing agent becomes debris 1:1
    // Debris is physical contaminant that anchors organic waste
    public static int HandleStabilizingAgentSedimentation(GameItem container)
    {
        // Skip empty containers
        if (WaterHelper.IsEmpty(container))
        {
            return 0;
        }

        int acidPart = container.GetTagReadonly(Liquid.GetCurrentPartFromId("acid")).GetInt();
        int basePart = container.GetTagReadonly(Liquid.GetCurrentPartFromId("base")).GetInt();
        int stabilizingAgentPart = container.GetTagReadonly(Liquid.GetCurrentPartFromId("stabilizing_agent")).GetInt();
        int debrisPart = container.GetTagReadonly(Liquid.GetCurrentPartFromId("debris")).GetInt();

        // Skip if no stabilizing_agent to neutralize
        if (stabilizingAgentPart <= 0)
        {
            return 0;
        }

        // Only neutralize when container contains pH modifiers (acid or base)
        if (acidPart <= 0 && basePart <= 0)
        {
            return 0;
        }

        // Calculate consumption: 20% of the neutralizable amount per tick, at least 1000
        // This is a neutralization process (not ratio-dependent like organic waste mineralization)
        int maxPHModifier = Math.Min(acidPart + basePart, stabilizingAgentPart);
        // 20% of the neutralizable amount, at least 1,000, capped at it. Stabilizing agent 20,000
        // with acid 3,000 gives a cap of 3,000 and neutralizes 1,000.
        int amountToNeutralize = Math.Min(maxPHModifier, Math.Max(1000, (int)(maxPHModifier * killRatePerSecond)));

        // Remove neutralized stabilizing agent and store as debris
        container.ModifyTag(Liquid.GetCurrentPartFromId("stabilizing_agent"), state =>
        {
            state.Enable().SetInt(stabilizingAgentPart - amountToNeutralize);
        });
        // Neutralized agent turns into debris 1:1.
        container.ModifyTag(Liquid.GetCurrentPartFromId("debris"), state =>
        {
            state.Enable().SetInt(debrisPart + amountToNeutralize);
        });

        // Consume modifiers (5% of each, at least 100)
        int acidToRemove = Math.Min(acidPart, Math.Max(100, (int)(acidPart * 0.05)));
        // Modifier use does not depend on how much was neutralized. Acid and base each lose 5%, at
        // least 100, capped at what is present; acid 3,000 loses 150.
        int baseToRemove = Math.Min(basePart, Math.Max(100, (int)(basePart * 0.05)));

        container.ModifyTag(Liquid.GetCurrentPartFromId("acid"), state =>
        {
            state.Enable().SetInt(Math.Max(0, acidPart - acidToRemove));
        });
        container.ModifyTag(Liquid.GetCurrentPartFromId("base"), state =>
        {
            state.Enable().SetInt(Math.Max(0, basePart - baseToRemove));
        });

        return 1;
    }
    
    // Protein denaturation reaction (precipitation)
    // Reaction rate depends on pH polarity: ratio 1:1 to both lower proteins
    // Acidic: more acid → more protein loss; Alkaline: more base → more protein loss
    // Supports both acid/base dominance
    // Produces debris proportional to denatured protein volume
    public static int HandleProteinPrecipitation(GameItem container)
    {
        // Skip empty containers
        if (WaterHelper.IsEmpty(container))
        {
            return 0;
        }

        int acidPart = container.GetTagReadonly(Liquid.GetCurrentPartFromId("acid")).GetInt();
        int basePart = container.GetTagReadonly(Liquid.GetCurrentPartFromId("base")).GetInt();
        int proteinPart = container.GetTagReadonly(Liquid.GetCurrentPartFromId("protein")).GetInt();
        int debrisPart = container.GetTagReadonly(Liquid.GetCurrentPartFromId("debris")).GetInt();

        // Skip if no protein present
        if (proteinPart <= 0)
        {
            return 0;
        }

        // Calculate pH modifier difference (both acid and base denature protein)
        int acidModifier = Math.Max(0, acidPart - basePart);  // Excess acid
        int basedModifier = Math.Max(0, basePart - acidPart);  // Excess base
        // Only the excess of one modifier over the other counts, so equal acid and base denature
        // nothing.
        int totalModifierDifference = acidModifier + basedModifier;

        if (totalModifierDifference <= 0)
        {
            return 0;
        }

        // Calculate denaturation amount: 1:1 ratio with modifier difference
        // Use same consumption rate as stabilizing_agent (0.2 per tick)
        int maxProteinDenatured = Math.Min(totalModifierDifference, proteinPart);
        // 20% of the reachable amount, at least 1. Acid 5,000, base 1,000 and protein 10,000 give
        // an excess of 4,000 and denature 800.
        int amountToDenature = Math.Max(1, (int)(maxProteinDenatured * killRatePerSecond));
        amountToDenature = Math.Min(amountToDenature, maxProteinDenatured);

        // Distribute consumption between acid and base modifiers
        int acidToRemove = Math.Min(acidModifier, amountToDenature);
        // At most one excess is non-zero, so only the dominant modifier is used, 1:1 with protein.
        int baseToRemove = Math.Min(basedModifier, amountToDenature - acidToRemove);

        // Remove denatured protein
        container.ModifyTag(Liquid.GetCurrentPartFromId("protein"), state =>
        {
            state.Enable().SetInt(proteinPart - amountToDenature);
        });
        
        // Produce debris (1:1 with denatured protein)
        container.ModifyTag(Liquid.GetCurrentPartFromId("debris"), state =>
        {
            state.Enable().SetInt(debrisPart + amountToDenature);
        });

        // Consume modifiers proportional to amount denatured
        container.ModifyTag(Liquid.GetCurrentPartFromId("acid"), state =>
        {
            state.Enable().SetInt(Math.Max(0, acidPart - acidToRemove));
        });
        container.ModifyTag(Liquid.GetCurrentPartFromId("base"), state =>
        {
            state.Enable().SetInt(Math.Max(0, basePart - baseToRemove));
        });

        return 1;
    }

    // lipobond_agent strong binding to small oil into a minimally soluble colloidal compound
    // only emulate the  debris generation, no practical contents shift
    public static int HandleLipobondAgentSedimentation(GameItem container)
    {
        // Skip empty containers
        if (WaterHelper.IsEmpty(container))
        {
            return 0;
        }

        int lipobondAgentPart = container.GetTagReadonly(Liquid.GetCurrentPartFromId("lipobond_agent")).GetInt();
        int oilPart = container.GetTagReadonly(Liquid.GetCurrentPartFromId("fat")).GetInt();
        int debrisPart = container.GetTagReadonly(Liquid.GetCurrentPartFromId("debris")).GetInt();

        // Requiring both lipobond_agent and oil present to perform the reaction
        if (lipobondAgentPart <= 0)
        {
            return 0;
        }
        if (oilPart <= 0)
        {
            return 0;
        }

        // gather maximum binding capability: 16 units per 2 units lipobond_agent
        int maxOilSedimented = (int)Math.Min(oilPart, lipobondAgentPart * 8L);
        // Each lipobond unit binds 8 fat. The amount is 20% of the reachable fat, at least 1,000,
        // capped at it.
        int oilToSediment = Math.Min(maxOilSedimented, Math.Max(1000, (int)(maxOilSedimented * killRatePerSecond)));        
        // Truncated, so fewer than 8 fat cost no lipobond. Worked example: fat 40,000 with
        // lipobond 2,000 gives 16,000 reachable, so 3,200 sediment, 400 lipobond is used and
        // debris gains 3,600. HandleNomoreReaction runs earlier in the tick and sees the lipobond
        // before this uses it.
        int lipobondConsumed = oilToSediment / 8;

        // Remove neutralized agents and store as debris
        container.ModifyTag(Liquid.GetCurrentPartFromId("fat"), state =>
        {
            state.Enable().SetInt(oilPart - oilToSediment);
        });
        container.ModifyTag(Liquid.GetCurrentPartFromId("lipobond_agent"), state =>
        {
            state.Enable().SetInt(lipobondAgentPart - lipobondConsumed);
        });
        container.ModifyTag(Liquid.GetCurrentPartFromId("debris"), state =>
        {
            state.Enable().SetInt(debrisPart + oilToSediment + lipobondConsumed);
        });

        return 1;
    }

    // Methylol heat reaction - reducing agent induced methylol oxidation
    // Reacts at 110-120°C (slow) and 120-130°C (fast); yields 10% Fanta of the reacted amount
    // Requires methylol in excess of stabilizing agent, and reducing agent
    public static int HandleMethylolHeatReaction(GameItem container)
    {
        // Skip empty containers
        if (WaterHelper.IsEmpty(container))
        {
            return 0;
        }

        int methylolPart = container.GetTagReadonly(Liquid.GetCurrentPartFromId("methylol")).GetInt();
        int reducingAgentPart = container.GetTagReadonly(Liquid.GetCurrentPartFromId("reducing_agent")).GetInt();
        int fantaPart = container.GetTagReadonly(Liquid.GetCurrentPartFromId("fanta")).GetInt();
        int stabilizingAgentPart = container.GetTagReadonly(Liquid.GetCurrentPartFromId("stabilizing_agent")).GetInt();
        double temperature = container.GetTagReadonly(CONTAINER_TEMP_TAG).GetDouble();

        // Skip if no methylol present
        if (methylolPart <= 0)
        {
            return 0;
        }

        // Skip if stabilizing agent covers all methylol
        if (methylolPart <= stabilizingAgentPart)
        {
            return 0;
        }

        // Reactable methylol: excess over stabilizing agent, limited by reducing agent
        int maxMethylolConsumed = Math.Min(methylolPart - stabilizingAgentPart, reducingAgentPart);

        double reactionIncrease = 0;
        // Window is 110 ≤ T < 130; at 130°C and above fanta is bleached instead.
        if (temperature >= 110 && temperature < 120)
        {
            reactionIncrease = 0.025;
        }
        else if (temperature >= 120 && temperature < 130)
        {
            reactionIncrease = 0.15;
        }
        else
        {
            return 0;
        }

        // At least 1,000, capped at the reactable amount. An excess of 40,000 with reducing agent
        // 30,000 at 125°C reacts 4,500, uses 3,375 reducing agent and adds 450 fanta. With no
        // reducing agent this is 0 and the writes below leave the values unchanged.
        int amountToReact = Math.Min(maxMethylolConsumed, Math.Max(1000, (int)(maxMethylolConsumed * reactionIncrease)));

        container.ModifyTag(Liquid.GetCurrentPartFromId("methylol"), state =>
        {
            state.Enable().SetInt(methylolPart - amountToReact);
        });

        container.ModifyTag(Liquid.GetCurrentPartFromId("reducing_agent"), state =>
        {
            state.Enable().SetInt(Math.Max(0, reducingAgentPart - (int)Math.Round(amountToReact * 0.75)));
        });

        container.ModifyTag(Liquid.GetCurrentPartFromId("fanta"), state =>
        {
            // Only 10% of the reacted methylol returns as fanta; the rest leaves the container.
            state.Enable().SetInt(fantaPart + (int)Math.Round(amountToReact * 0.10));
        });

        return 1;
    }

    // Fanta heat reaction - coloration will be removed by high heat
    // Requires fanta present
    // At 130°C and above, 2% of fanta is destroyed per tick
    public static int HandleFantaHeat(GameItem container)
    {
        // Skip empty containers
        if (WaterHelper.IsEmpty(container))
        {
            return 0;
        }

        double temperature = container.GetTagReadonly(CONTAINER_TEMP_TAG).GetDouble();

        int fantaPart = container.GetTagReadonly(Liquid.GetCurrentPartFromId("fanta")).GetInt();

        // Skip if no fanta present
        if (fantaPart <= 0)
        {
            return 0;
        }

        if (temperature >= 130)
        {
            // Keeps 98% per tick, truncated: 1,000 becomes 980. The method returns 1 whenever
            // fanta is present, even below 130°C.
            fantaPart = (int)Math.Max(0, fantaPart * 0.98);
        }

        container.ModifyTag(Liquid.GetCurrentPartFromId("fanta"), state =>
        {
            state.Enable().SetInt(fantaPart);
        });

        return 1;
    }

    // Microbe heat reaction (same as plasma microbe)
    // Kill microbes at >= 100°C, destroy over time at 70-99°C
    public static int HandleMicrobeHeat(GameItem container)
    {
        if (WaterHelper.IsEmpty(container))
        {
            return 0;
        }

        double temp = container.GetTagReadonly(CONTAINER_TEMP_TAG).GetDouble();

        int microbePart = container.GetTagReadonly(Liquid.GetCurrentPartFromId("microbe")).GetInt();

        // Skip if no microbes
        if (microbePart <= 0)
        {
            return 0;
        }

        // Temperature response like plasma microbe
        if (temp >= instantKill) // At 100°C: instant kill
        {
            microbePart = 0;
        }
        else if (temp >= killThreshold && temp < instantKill) // 70-99°C: destroy over time (20% per second)
        {
            // Keeps 80% each tick, truncated; below 70°C the value is written back unchanged.
            microbePart = (int)Math.Max(0, microbePart * 0.80);
        }

        container.ModifyTag(Liquid.GetCurrentPartFromId("microbe"), state =>
        {
            state.Enable().SetInt(microbePart);
        });

        return 1;
    }

    // Microbe alcohol reaction (same as plasma microbe)
    // Requires alcohol >= 40% of total volume
    // Destroy microbes up to the alcohol amount
    public static int HandleMicrobeAlcohol(GameItem container)
    {
        if (WaterHelper.IsEmpty(container))
        {
            return 0;
        }

        int microbePart = container.GetTagReadonly(Liquid.GetCurrentPartFromId("microbe")).GetInt();

        int alcoholPart = container.GetTagReadonly(Liquid.GetCurrentPartFromId("alcohol")).GetInt();

        int totalVolume = WaterHelper.GetTotalVolume(container);

        // Skip if no microbes or no alcohol
        if (alcoholPart <= 0 || microbePart <= 0)
        {
            return 0;
        }

        // Alcohol threshold: 40% of total volume
        if (alcoholPart < totalVolume * 0.4) // Below 40% alcohol
        {
            return 0;
        }

        // Destroy 100% of ongoing microbes
        int microbesDestroyed = Math.Min(microbePart, alcoholPart);
        // Kills up to one microbe per alcohol unit, and alcohol is not consumed. Once alcohol
        // reaches 40%, microbes are cleared in one tick whenever alcohol outnumbers them.
        microbePart -= microbesDestroyed;

        container.ModifyTag(Liquid.GetCurrentPartFromId("microbe"), state =>
        {
            state.Enable().SetInt(microbePart);
        });

        return 1;
    }

    // Organic Waste Heat Reaction
    // Requires temperature >= 80°C
    // Double catalysis: high temperature accelerates both initiation and decay steps
    // Initiation: temperature aids in breaking linkages, promoting autocatalysis
    // Decay: elevated temperature increases reaction rate via Arrhenius equation
    // Degrades 15% of organic waste per tick; remnants stored as physical_contaminant (caking)
    // At 100°C, complete degradation occurs instantly (all organic waste consumed)
    public static int HandleOrganicWasteHeat(GameItem container)
    {
        if (WaterHelper.IsEmpty(container))
        {
            return 0;
        }

        double temp = container.GetTagReadonly(CONTAINER_TEMP_TAG).GetDouble();

        int organicWastePart = container.GetTagReadonly(Liquid.GetCurrentPartFromId("organic_waste")).GetInt();

        // Skip if no organic waste
        if (organicWastePart <= 0)
        {
            return 0;
        }

        // Temperature required for organic waste degradation
        if (temp >= 80)
        {
            // Calculate decay amount: 15% normally, 100% if at lethal temperature (100°C+)
            int decayAmount;
            if (temp >= instantKill)
            {
                decayAmount = organicWastePart;  // Instant complete degradation at lethal temp
            }
            else
            {
                double decayFactor = 0.15;
                // Rounded up, so any waste loses at least 1 per tick: 2,000 at 90°C loses 300.
                decayAmount = (int)Math.Ceiling(organicWastePart * decayFactor);
            }
            decayAmount = Math.Min(decayAmount, organicWastePart);

            // Calculate physical contaminant production (33% of organic waste destroyed)
            int physicalContaminantProduced = (int)Math.Round(decayAmount * 0.33);

            // Apply consumption
            organicWastePart -= decayAmount;

            // Produce physical contaminant (remnant dried-out waste that forms caking)
            int physicalContaminantPart = container.GetTagReadonly(Liquid.GetCurrentPartFromId("physical_contaminant")).GetInt();
            // A third, rounded, stays as physical contaminant: 300 decayed gives 99. The rest
            // leaves the container.
            physicalContaminantPart += physicalContaminantProduced;

            // Apply decay
            container.ModifyTag(Liquid.GetCurrentPartFromId("organic_waste"), state =>
            {
                state.Enable().SetInt(organicWastePart);
            });

            container.ModifyTag(Liquid.GetCurrentPartFromId("physical_contaminant"), state =>
            {
                state.Enable().SetInt(physicalContaminantPart);
            });
        }

        // Returns 1 whenever organic waste is present, even below 80°C.
        return 1;
    }
    
    // Mix temperature: weighted average based on volume
    private static double MixTemperature(int receiverVolume, double receiverTemp, int incomingVolume, double incomingTemp)
    {
        long totalVolume = receiverVolume + (long)incomingVolume;
        if (totalVolume == 0)
            return 0;
        // Volume-weighted mean: 1,000 at 80°C plus 3,000 at 20°C gives 35°C. An empty receiver
        // takes the incoming temperature.
        return (receiverVolume * receiverTemp + incomingVolume * incomingTemp) / totalVolume;
    }
    
    // Handle temperature update when receiving liquid with known temperature
    public static void HandleReceiveLiquidTemp(GameItem container, int volume, double sourceTemp = AMBIENT_TEMPERATURE)
    {
        // A zero or negative transfer leaves the temperature untouched.
        if (volume <= 0)
            return;
        
        // The receiver's volume is read now, so this must run before the incoming liquid is added;
        // afterwards that liquid would be counted twice.
        int receiverVolume = WaterHelper.GetTotalVolume(container);
        double receiverTemp = container.GetTagReadonly(CONTAINER_TEMP_TAG).GetDouble();
        
        double newTemp = MixTemperature(receiverVolume, receiverTemp, volume, sourceTemp);
        container.ModifyTag(CONTAINER_TEMP_TAG, state => state.Enable().SetDouble(newTemp));
    }
    
    // Handle temperature when receiving liquid from another container
    public static void HandleReceiveLiquidTemp(GameItem container, int volume, GameItem sourceContainer)
    {
        double sourceTemp = sourceContainer.GetTagReadonly(CONTAINER_TEMP_TAG).GetDouble();
        HandleReceiveLiquidTemp(container, volume, sourceTemp);
    }
    
    // Handle container becoming empty
    public static void HandleEmptyContainerTemp(GameItem container)
    {
        if (WaterHelper.IsEmpty(container))
        {
            // An empty container skips ambient cooling, so without this reset it would carry its
            // old temperature into the next fill.
            container.ModifyTag(CONTAINER_TEMP_TAG, state => state.Enable().SetDouble(24));
        }
    }
    
    // Initialize container temperature if not already set
    public static void InitContainerTemp(GameItem container)
    {
        // Sets a value only when the tag is absent, so an existing temperature survives repeated
        // initialisation.
        if (!container.IsTag(CONTAINER_TEMP_TAG))
        {
            container.ModifyTag(CONTAINER_TEMP_TAG, state => state.Enable().SetDouble(24));
        }
    }
    
    // Convert Celsius to Kelvin (for heating plate temperature calculations)
    public static double ConvertCtoK(double celsius)
    {
        return celsius + 273.15;
    }
    
    // Transfer liquid from a container to a chemical item (pour operation)
    public static void TransferLiquidToChem(GameItem container, GameItem chemicalItem, int volumeInPart)
    {
        var liquidList = WaterHelper.RemoveAndReturn(container, volumeInPart);
        AddLiquidToChemFromList(chemicalItem, liquidList);
    }
    
    // Set liquid parts of a chemical item from List<KeyValuePair<liquidID, volume>>
    public static void AddLiquidToChemFromList(GameItem chemicalItem, List<KeyValuePair<string, int>> liquidList)
    {

        foreach (var liquid in liquidList)
        {
            chemicalItem.ModifyTag(Liquid.GetCurrentPartFromId(liquid.Key), state =>
            {
                // Overwrites each listed part rather than adding to it; parts not in the list keep
                // their previous amount.
                state.Enable().SetInt(liquid.Value);
            }, false);
        }
    }
    
    // Clear all liquids from a chemical item (reset to zero)
    public static void RemoveAllLiquid(GameItem chemicalItem)
    {
        foreach (var liquid in Liquid.Liquids)
        {
            chemicalItem.ModifyTag(liquid.currentPart, state =>
            {
                state.Enable().SetInt(0);
            }, false);
        }
    }
    
    // Container temperature tick function (static to allow comparison in RunNightlyChemicalSimulation)
    private static readonly Action<GameItem, GameInventory, SlotMarker> containerTempTick = 
        (container, _, _) =>
        {
            // Cooling runs before the reactions, so each tick's reactions see the already cooled
            // temperature. A container carrying HEATING_TAG skips cooling for this tick only.
            HandleAmbientTempDrop(container);
            HandleTemperatureReaction(container);
        };

    // Nightly simulation: run 360 ticks on every item with a one-second function
    public static void RunNightlyChemicalSimulation()
    {
        List<GameItem> chemContainers = new List<GameItem> { };
        
        // The item list is collected once, so items created during the run are not ticked. Empty
        // temperature containers are dropped only here. Containers emptied later are still ticked,
        // but every handler returns early on empty.
        foreach (GameItem item in EmporiumEntry.Instance.GetAllItems())
        {
            if (item == null) { continue; }
            if (item.onOneSecondItemFunc == null) { continue; }
            // Reference equality with the shared containerTempTick instance; any other one-second
            // function is kept even on an empty item.
            if (item.onOneSecondItemFunc == containerTempTick && WaterHelper.IsEmpty(item)) { continue; }
            chemContainers.Add(item);
        }

        // 360 calls of each one-second function. For containerTempTick each call applies 125 s of
        // cooling, so the run cools a container by 45,000 s while its reactions advance 360 steps.
        for (int i = 0; i < 360; i++)
        {
            foreach (GameItem container in chemContainers)
            {
                if (container.onOneSecondItemFunc == null)
                {
                    continue;
                }
                // Items destroyed by an earlier tick of this run, for example by BlendInto or
                // DissolveInto, stay in the list and are skipped here.
                if (container is GameItemElement element && element.IsDestroyed())
                {
                    continue;
                }
                // The slot marker is passed as null, so any one-second function reached here has
                // to accept a null third argument.
                container.onOneSecondItemFunc.Invoke(container, container.parentInventory, null);
            }
        }
    }
}
