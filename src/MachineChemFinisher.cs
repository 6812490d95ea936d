/*
 * Builds the chem finisher, a machine that turns the liquid in a loaded container into a new
 * product item for a chosen recipe. CreateMachineInventoryWindow supplies the module grid,
 * container slot, output grid and control stack, and ChemFinisher wires them to one machine item.
 * SELECTED_CHEM_ID_TAG on that machine is the shared state: the one-second tick reads it to
 * refresh the target and status labels, and the output button reads it to pick the product and
 * recipe. Output creates the product, places it in the output grid, moves the recipe's volume into
 * it, mixes in contaminant based on the machine's upgrade count, then grades it.
 */
using System;
using UnityEngine;
using TMPro;
using HarmonyLib;
using UnityEngine.Localization;

    public class MachineChemFinisher
    {
        /// <summary>
        /// The tag's presence means a target is chosen. Its string is both the recipe identifier
        /// matched in CanOutput and the item id passed to DirectoryMaster.Item to create the
        /// product.
        /// </summary>
        public const string SELECTED_CHEM_ID_TAG = "SELECTED_CHEM_ID_TAG";

        /// <summary>
        /// Every callback closes over this machine and the parts from this one window call, so each
        /// machine built here keeps its own slots, labels and selection.
        /// </summary>
        public static GameItem ChemFinisher()
        {
            // The last tuple element nests the status label and the control stack, which the tick
            // uses.
            var (window, inputGrid, containerSlot, outputGrid, configButton, executeButton, targetLabel, (statusLabel, controlGrid)) = CreateMachineInventoryWindow(8, 8);
            var machine = ItemDirectory.CreateEmptyItem().SetContentWindow(window).SetSpriteAndShape("Items/items_tool2", "chem_finisher");
            // The sprite shows whether a container is loaded.
            containerSlot.onSlotAddItemEndFunc = (item, parentInventory, slot) => { machine.SetSpriteAndShape("Items/items_tool2", "chem_finisher_b"); };
            // With the add handler above, the sprite follows the slot: removing the container
            // restores the base sprite.
            containerSlot.onSlotRemoveItemEndFunc = (item, parentInventory, slot) => { machine.SetSpriteAndShape("Items/items_tool2", "chem_finisher"); };

            SetupWaterSlot(containerSlot);
            // The same machine is later passed to MachineBlender.GetUpgradeCount in GetLoss, which
            // sets the contaminant percent.
            MachineBlender.SetupChemModuleGrid(inputGrid, machine);

            machine.name = LocHelper.GetLocalizedItem("item_chem_finisher_name");
            machine.shortDescription = LocHelper.GetLocalizedItem("item_chem_finisher_desc");
            machine.unitValue = 300;
            machine.SetGameItemType("MACHINE");
            machine.EnableTag("CONTAINER_TAG", false);
            AudioHelper.InitMetalMachine(machine);

            // The configure button only hands this machine to ChemFinisherUIManager; the tick and
            // output handlers read the selection from the machine's tag.
            configButton.SetCallback(() => { ChemFinisherUIManager.Instance.OpenUI(machine); });
            // Labels refresh once per second. Status priority is no target, then ready, then wet
            // ingredient (only for recipes that require dry), then not enough reagent.
            machine.onOneSecondItemFunc = (item, inventory, slot) =>
            {
                // With no target, both labels are reset and the tick ends before any recipe
                // lookup.
                if (!machine.IsTag(SELECTED_CHEM_ID_TAG))
                {
                    targetLabel.SetText(LocHelper.GetLocalizedMechanic("mech_chem_finisher_no_target"));
                    statusLabel.SetText(LocHelper.GetLocalizedMechanic("mech_turbo_booster_status", LocHelper.GetLocalizedMechanic("mech_chem_finisher_status_no_target")));
                    return;
                }

                ChemFinisherRecipe recipe = ChemFinisherRecipe.GetRecipeById(machine.GetTagReadonly(SELECTED_CHEM_ID_TAG).GetString());
                targetLabel.SetText(recipe.displayName);
                controlGrid.Validate();
                if (CanOutput(machine, containerSlot))
                {
                    statusLabel.SetText(LocHelper.GetLocalizedMechanic("mech_turbo_booster_status", LocHelper.GetLocalizedMechanic("mech_turbo_booster_status_ready")));
                }
                else
                {
                    // The wet message needs a loaded container, a recipe that requires dry, and a
                    // wet container, all at once.
                    if (containerSlot.childItem != null && recipe.isRequireDry && WaterHelper.IsWet(containerSlot.childItem)) {
                        statusLabel.SetText(LocHelper.GetLocalizedMechanic("mech_turbo_booster_status", LocHelper.GetLocalizedMechanic("mech_chem_finisher_status_wet_ingredient")));
                    } else {
                        // Covers every other failure, such as no container, an empty one, or a
                        // recipe that does not accept it.
                        statusLabel.SetText(LocHelper.GetLocalizedMechanic("mech_turbo_booster_status", LocHelper.GetLocalizedMechanic("mech_chem_finisher_status_not_enough_reagent")));
                    }
                }
            };

            // The order matters: the product must be in the output grid before liquid leaves the
            // container, contaminant is mixed in after the transfer, and grading sees the final
            // contents.
            executeButton.SetCallback(() =>
            {
                // Checked again because the status label can be up to a second out of date.
                if (!CanOutput(machine, containerSlot))
                {
                    return;
                }
                string chemId = machine.GetTagReadonly(SELECTED_CHEM_ID_TAG).GetString();
                ChemFinisherRecipe recipe = ChemFinisherRecipe.GetRecipeById(chemId);
                // The new product may come with default contents. They are emptied so it holds
                // only the transferred liquid.
                GameItem product = DirectoryMaster.Item(chemId, true);

                // Clear target container
                ChemicalHelper.RemoveAllLiquid(product);

                // Move to result
                if (!GraphUtils.TryAcceptAllOrDestroy(outputGrid, product))
                {
                    // Returning here leaves the container's liquid untouched, so a full output
                    // grid costs nothing.
                    return;
                }

                // Chemical
                ChemicalHelper.TransferLiquidToChem(containerSlot.childItem, product, recipe.requiredVolume);

                // Introduce Contaminant
                IntroduceImpurity(product, GetLoss(machine));

                // Apply Grade
                ChemicalProductHelper.GradeProduct(product);

                // Add achievement
                AchievementTracker.Instance.CheckLabPure(product);
            });

            // Set input requirement
            outputGrid.mayInventoryAddItemFunc = (item, inv) =>
            {
                // Only items that ContainerHelper says the grid can store are refused; all others
                // are accepted.
                if (!ContainerHelper.CanContainerStoredItem(item, inv))
                {
                    return false;
                }
                return true;
            };

            return machine;
        }

        public static void IntroduceImpurity(GameItem chem, int percentAmount)
        {
            // Measured before RemoveVolume. Contaminant is oldVolume * percentAmount / 100,
            // truncated: 500 at 12 gives 60, and 8 at 12 gives 0.
            int oldVolume = ChemicalHelper.GetTotalVolume(chem);
            ChemicalHelper.RemoveVolume(chem, percentAmount);
            // The product is done in long, so a large volume times the percent cannot overflow int
            // before dividing. For example, 30,000,000 times 100 is above int's maximum of
            // 2,147,483,647.
            int addingVolume = (int)((oldVolume * ((long)percentAmount)) / 100); //percentAmount as big as 100 should not overflow.
            // With percent 0, addingVolume is 0 and no contaminant is added.
            ChemicalHelper.AddChemContentUL(chem, "physical_contaminant", addingVolume);
        }

        public static void CreateTooltip(RichTextBuilder builder, GameItem item)
        {
            // Applies only to items with the chem_finisher identifier.
            if (item.identifier.Equals("chem_finisher"))
            {
                // Uses the same GetLoss as the output action, so the tooltip shows the percent the
                // next output will get.
                int loss = GetLoss(item);
                if (loss > 0)
                {
                    // Red when any contaminant is added, green when none is.
                    builder.AddLine(LocHelper.GetLocalizedMechanic("mech_chem_finisher_contaminant", loss), true, RenderHandler.ColorPalette.LightRed);
                }
                else
                {
                    builder.AddLine(LocHelper.GetLocalizedMechanic("mech_chem_finisher_contaminant", 0), true, RenderHandler.ColorPalette.LightGreen);
                }
            }
        }

        /// <summary>
        /// Contaminant percent per upgrade count: 0 gives 12, 1 gives 6, 2 gives 3, 3 gives 1. Any
        /// other count gives 0.
        /// </summary>
        public static int GetLoss(GameItem item)
        {
            // Negative counts and counts above 3 both reach the default case and give 0.
            int level = MachineBlender.GetUpgradeCount(item);
            switch (level)
            {
                case 0: return 12;
                case 1: return 6;
                case 2: return 3;
                case 3: return 1;
                default: return 0;
            }
        }

        /// <summary>
        /// Checks run in order and return false at the first failure: container loaded, target
        /// chosen, container not empty, then a recipe match.
        /// </summary>
        public static bool CanOutput(GameItem machine, GameSlotInventory containerSlot)
        {
            if (containerSlot.childItem == null)
            {
                return false;
            }

            if (!machine.IsTag(SELECTED_CHEM_ID_TAG))
            {
                return false;
            }

            if (WaterHelper.IsEmpty(containerSlot.childItem))
            {
                return false;
            }

            // The selected id must match a recipe identifier, and that recipe must accept the
            // container. An unknown id gives false.
            string chemId = machine.GetTagReadonly(SELECTED_CHEM_ID_TAG).GetString();
            // The whole list is scanned, so if several recipes share the identifier, any one that
            // accepts the container is enough.
            foreach (var recipe in ChemFinisherRecipe.chemFinisherRecipes)
            {
                if (chemId == recipe.identifier)
                {
                    if (recipe.CanOutput(containerSlot.childItem))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        private static void SetupWaterSlot(GameSlotInventory waterSlot)
        {
            // Only owned liquid containers fit.
            waterSlot.mayInventoryAddItemFunc = (GameItem item, GameInventory _) => GeneralHelper.IsItemOwned(item) && item.IsTag("LIQUID_CONTAINER_TAG");
            // The faded container sprite marks the empty slot.
            waterSlot.SetBackgroundFadeSprite("Items/water_container4", "xl", 0.5f, 0.5f);
            // A fixed slot priority of 5, whatever the item.
            waterSlot.slotPriorityFunc = (i, g, s) => 5;
        }

        /// <summary>
        /// Panel order is module, container, output, then control. The output button is returned as
        /// executeButton, and the status label and control stack travel together in the nested
        /// tuple.
        /// </summary>
        public static (
            PixelWindow window,
            GameGridInventory inputs,
            GameSlotInventory container,
            GameGridInventory outputs,
            MachineryButton configButton,
            MachineryButton executeButton,
            MachineryText targetLabel,
            (MachineryText, MachineryStack) others
        )
        CreateMachineInventoryWindow(
            int width,
            int height,
            bool isDraggable = true,
            bool isCentered = true,
            int minWidth = 5)
        {
            // Module grid is 4 by 4 and output is 6 by 4.
            var inventory = new GameGridInventory(4, 4);
            var containerSlot = new GameSlotInventory();
            var output = new GameGridInventory(6, 4);
            var configButton = new MachineryButton(LocHelper.GetLocalizedMechanic("mech_chem_finisher_btn_configure"));
            var targetLabel = new MachineryText(LocHelper.GetLocalizedMechanic("mech_chem_finisher_no_target"));
            // The status shows "not enough reagent" until the first one-second refresh.
            var statusLabel = new MachineryText(LocHelper.GetLocalizedMechanic("mech_chem_finisher_status_not_enough_reagent"));
            // Returned as executeButton, which ChemFinisher wires to the output action.
            var outputButton = new MachineryButton(LocHelper.GetLocalizedMechanic("mech_chem_finisher_btn_output"));
            var controlGrid = MachineryStack.Vertical(configButton, targetLabel, statusLabel, outputButton);
            // Only the configure button gets a fixed size of 75.
            configButton.SetSize(75);

            return (
                window: MachineHelper.CreateMachineryWindow(
                    isDraggable,
                    MachineHelper.Panel(LocHelper.GetLocalizedMechanic("mech_chem_finisher_label_module"), inventory, "module"),
                    MachineHelper.Panel(LocHelper.GetLocalizedMechanic("mech_chem_finisher_label_container"), containerSlot, "container"),
                    MachineHelper.Panel(LocHelper.GetLocalizedMechanic("mech_chem_finisher_label_output"), output, "output"),
                    MachineHelper.Panel(LocHelper.GetLocalizedMechanic("mech_chem_finisher_label_control"), controlGrid, "control")
                ),
                inputs: inventory,
                container: containerSlot,
                outputs: output,
                configButton: configButton,
                executeButton: outputButton,
                targetLabel: targetLabel,
                others: (statusLabel, controlGrid)
            );
        }
    }
