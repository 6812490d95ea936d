using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

    public class MachineFeedDispenser
    {
        public const string FEED_DISPENSER_TAG = "FEED_DISPENSER_TAG";
        public const string STORED_KCAL_TAG = "STORED_KCAL_TAG";
        public const string STORED_PREFIX = "STORED_";
        public const string STORED_OTHER_KEY = "STORED_OTHER";
        public const string STORED_MEAT_KEY = "STORED_MEAT";
        /// <summary>
        /// The cap is enforced only when blending in, and draws never add to the total.
        /// </summary>
        public const int MAX_KCAL = 40000;
        public const float TOOLTIP_WIDTH_MULT = 1.5f;
    public const string STORED_PELLET_KEY = "STORED_GUTTERFLOW_PELLET";
        public const string STORED_INDUSTRIAL_FEED_KEY = "STORED_INDUSTRIAL_FISH_FEED";

        #region Auto blend (items placed into storage blend themselves into the tanks on receipt)

        // Tank "Auto blend" state. Off by default; has no effect while the blender is inactive.
        // Persisted as a virtual tag so the choice survives a save / reload.
        public const string AUTO_BLEND_BOOL = "FEED_DISPENSER_AUTO_BLEND_BOOL";
        // Target fill percentage shown as the "feed up to" hunger caption. Default 85%.
        // Persisted as a virtual tag.
        public const string TARGET_PERCENT_INT = "FEED_DISPENSER_TARGET_PERCENT_INT";
        /// <summary>
        /// A 0 to 100 range in steps of 5 gives 21 slider positions.
        /// </summary>
        public const int TARGET_PERCENT_DEFAULT = 85;
        public const int TARGET_PERCENT_MIN = 0;
        public const int TARGET_PERCENT_MAX = 100;
        public const int TARGET_PERCENT_STEP = 5;

        // Guards blending against re-entrancy.
        private static bool blending;
        // Machines waiting for the next-frame auto-blend pass, with their storage grid and whether
        // anything has already been blended for them.
        private static readonly Dictionary<GameItem, (GameGridInventory storageGrid, bool anyBlended)> pendingAutoBlend =
            new Dictionary<GameItem, (GameGridInventory storageGrid, bool anyBlended)>();
        private static bool autoBlendPassQueued;
        private static int autoBlendPassFrame;

        /// <summary>Returns the StoredTag key for a given species ID.</summary>
        public static string GetStoredTag(string speciesID) => STORED_PREFIX + speciesID;

        #endregion // Auto blend (items placed into storage blend themselves into the tanks on receipt)

        /// <summary>Prion variant of the per-species stored tag; set while that species' tank holds prion-tagged meat.</summary>
        public static string GetPrionStoredTag(string speciesID) => "STORED_PRION_" + speciesID;

        /// <summary>Creates the FeedDispenser machine.</summary>
        /// <returns>The created GameItem.</returns>
        public static GameItem CreateFeedDispenser()
        {
            // The grid is 6 by 4, which gives 24 storage slots.
            GameGridInventory storageGrid = new GameGridInventory(6, 4);

            MachineryButton    blendButton      = new MachineryButton(LocHelper.GetLocalizedMechanic("mech_blender_btn_start"));
            MachineryButton    emptyButton      = new MachineryButton(LocHelper.GetLocalizedMechanic("livestock_feed_dispenser_empty"));
            // The target-fill control blending to a percentage of hunger. The caption is rewritten
            // as the slider moves so the trim point isn't guesswork.
            MachineryText      targetCaption    = new MachineryText(TargetCaption(TARGET_PERCENT_DEFAULT), 6, TMPro.HorizontalAlignmentOptions.Center);
            MachinerySlider    targetSlider     = new MachinerySlider(TARGET_PERCENT_DEFAULT, -1).SetRange(TARGET_PERCENT_MIN, TARGET_PERCENT_MAX, TARGET_PERCENT_STEP);

            PixelWindow window = MachineHelper.CreateMachineryWindow(true,
                MachineHelper.Panel(LocHelper.GetLocalizedMechanic("mech_blender_label_container"), storageGrid, "storage", true),
                MachineHelper.Panel(LocHelper.GetLocalizedMechanic("mech_blender_label_control"), MachineryStack.Vertical(blendButton, emptyButton, targetCaption, targetSlider), "control", true));
            storageGrid.slotPriorityFunc = (_,_,_)=>2;

            var    machine        = ItemDirectory.CreateEmptyItem(null).SetContentWindow(window).SetSpriteAndShape("Items/items_husbandry", "animal_feeder");
            machine.name             = LocHelper.GetLocalizedItem("livestock_feed_dispenser_name");
            machine.shortDescription = LocHelper.GetLocalizedItem("livestock_feed_dispenser_desc");
            machine.unitValue        = 300L;
            machine.EnableTag(FEED_DISPENSER_TAG);
            // Marks the dispenser as allowed inside a cage; re-applied on load below.
            machine.EnableTag("ALLOWED_IN_CAGE_TAG");
            // Stored kcal total, persisted as an int tag.
            machine.ModifyTag(STORED_KCAL_TAG, s => s.Enable().SetInt(0));
            // Target fill percentage; persists across loads.
            machine.ModifyTag(TARGET_PERCENT_INT, s => s.Enable().SetInt(TARGET_PERCENT_DEFAULT));
            machine.SetGameItemType("MACHINE");

            // The slider drives the trim point. Route writes through the virtual tag (so the value
            // persists) and refresh the caption to show the effective percentage.
            targetSlider.onChanged = value =>
            {
                // The slider reports a float, and rounding keeps the stored tag an int on the 5%
                // steps.
                int percent = UnityEngine.Mathf.RoundToInt(value);
                machine.ModifyTag(TARGET_PERCENT_INT, s => s.Enable().SetInt(percent));
                targetCaption.SetText(TargetCaption(percent));
            };
            // The controls are built with the default percentage, so after a load they are reset
            // from the persisted tag.
            machine.onLoaded += loaded =>
            {
                int percent = GetTargetPercent(loaded);
                targetSlider.SetInt(percent, false);
                targetCaption.SetText(TargetCaption(percent));
            };
            machine.onLoaded+=(item)=>item.EnableTag("ALLOWED_IN_CAGE_TAG");

            AudioHelper.InitMetalMachine(machine);

            // Grid slot filter: owned items that carry a calorie value, animals, or blendable fish.
            storageGrid.mayInventoryAddItemFunc = (item,_)=> GeneralHelper.IsItemOwned(machine,item) && (item.IsTag("CALORIE_VALUE_TAG") || item.IsTag("ANIMAL_ITEM_TAG") || IsBlendableFish(item));

            // Auto blend on receipt: anything placed in storage while auto blend is on blends
            // immediately. Added alongside any other subscribers.
            storageGrid.onSlotAddItemEndFunc += (added, _, _) => OnItemInserted(machine, storageGrid, added);

            // Manual blend. Routed through the same guarded path as the auto-blend (re-entrancy
            // protection + audio) so the two cannot run concurrently or double.
            blendButton.SetCallback(() => Blend(machine, storageGrid));

            // Auto blend toggle. Off by default; persists on the virtual AUTO_BLEND_BOOL tag.
            machine.ModifyTag(AUTO_BLEND_BOOL, s => s.Enable().SetBool(false));
            // The owner may toggle; turning it on blends whatever is already waiting.
            machine.mayToggleSlotItemFunc      = (s,_,_) => GeneralHelper.IsItemOwned(s);
            machine.canToggleSlotItemFunc      = (s,_,_) => GeneralHelper.IsItemOwned(s);
            machine.onToggleSlotItemFunc       = (s,_,_) =>
            {
                // The new state is derived from the stored one, so each toggle flips it regardless
                // of what the UI shows.
                bool turnOn = !IsAutoBlendOn(s);
                s.ModifyTag(AUTO_BLEND_BOOL, tag => tag.Enable().SetBool(turnOn));
                AudioManager.Instance.Play3("click_vintage");
                // Turning auto blend on blends what is already in storage, since only later
                // inserts would trigger the hook.
                if (turnOn) Blend(machine, storageGrid); // pick up anything already waiting
            };

                            emptyButton.SetCallback(()=>
                {
                    // With nothing stored, no confirmation is shown. Emptying zeroes the tanks
                    // only and leaves items in the grid as they are.
                    int storedKcal = machine.GetTagReadonly(STORED_KCAL_TAG).GetInt();
                    if (storedKcal <= 0) return;
                    GenericConfirmationUIManager.Instance.OpenPanel(
                        LocHelper.GetLocalizedMechanic("mech_feed_dispenser_empty_confirm", storedKcal),
                        LocHelper.GetLocalizedMainMenu("yes"), LocHelper.GetLocalizedMainMenu("no"),
                        () => { GenericConfirmationUIManager.Instance.ClosePanel(); EmptyStorage(machine); },
                        () => { GenericConfirmationUIManager.Instance.ClosePanel(); });
                });

            return machine;
        }

        /// <summary>Returns the GameGridInventory containing the FeedDispenser's inputs.</summary>
        /// <returns>The GameGridInventory, or null if not found.</returns>
        public static GameGridInventory GetStorageGrid(GameItem dispenser) => MachineHelper.GetBodyStorage(dispenser, 0) as GameGridInventory;

        /// <summary>True if <paramref name="item"/> is a fish the dispenser should fillet and blend.</summary>
        private static bool IsBlendableFish(GameItem item) =>
            AquacultureHelper.IsFish(item);

        #region Auto blend implementation

        /// <summary>True while the tank's auto blend is enabled. Per-instance, persisted.</summary>
        public static bool IsAutoBlendOn(GameItem dispenser) =>
            dispenser.GetTagReadonly(AUTO_BLEND_BOOL).GetBool();

        /// <summary>The tank's target fill percentage (0-100). Defaults to 85 for backwards compatibility.</summary>
        public static int GetTargetPercent(GameItem dispenser)
        {
            // Machines saved without the tag fall back to 85%.
            if (!dispenser.IsTag(TARGET_PERCENT_INT))
                return TARGET_PERCENT_DEFAULT;
            // Stored values outside the slider range are clamped. Example: 120 reads as 100.
            return UnityEngine.Mathf.Clamp(dispenser.GetTagReadonly(TARGET_PERCENT_INT).GetInt(), TARGET_PERCENT_MIN, TARGET_PERCENT_MAX);
        }

        /// <summary>The fill target as a 0-1 ratio, for consumers that want hunger-driven trimming.</summary>
        public static float GetTargetRatio(GameItem dispenser) => GetTargetPercent(dispenser) / 100f;

        private static string TargetCaption(int percent) =>
            LocHelper.GetLocalizedMechanicOrDefault("mech_feed_dispenser_feed_up_to", "Feed up to: {0}% hunger", percent);

        private static void OnItemInserted(GameItem machine, GameGridInventory storageGrid, GameItem added)
        {
            // While a save is decoding, storage is being refilled from disk, and blending here
            // would destroy restored items.
            if (blending || SaveManager.IsDecoding || !IsAutoBlendOn(machine))
                return; // loading a save, auto blend is off, or already blending (receipt fired mid-blend)

            // Blend everything already waiting, but hold the new item back; the next-frame pass
            // blends it together with anything that arrives alongside it.
            bool anyBlended = BlendContents(machine, storageGrid, added);

            // Merge with any entry already waiting so a blend from an earlier insert in the same
            // frame still triggers the blender sound in the pass.
            pendingAutoBlend.TryGetValue(machine, out var pending);
            pendingAutoBlend[machine] = (storageGrid, pending.anyBlended || anyBlended);

            // At most one pass is queued at a time; it runs on the next frame.
            if (autoBlendPassQueued && UnityEngine.Time.frameCount - autoBlendPassFrame <= 1)
                return;
            // Without an overlay host no coroutine can start. The entry stays in pendingAutoBlend
            // and is picked up by the next pass that does get queued.
            if (OverlayHandler.current == null)
                return;

            autoBlendPassQueued = true;
            autoBlendPassFrame = UnityEngine.Time.frameCount;
            OverlayHandler.current.StartCoroutine(RunPendingAutoBlends());
        }

        private static System.Collections.IEnumerator RunPendingAutoBlends()
        {
            yield return null;
            // Cleared before blending so an insert that arrives during or after this pass can
            // queue a fresh one.
            autoBlendPassQueued = false;

            // Snapshot then clear, so machines added while this loop runs land in the next pass
            // instead of mutating the dictionary being enumerated.
            var pending = pendingAutoBlend.ToList();
            pendingAutoBlend.Clear();

            foreach (var kvp in pending)
            {
                var machine = kvp.Key;
                // Only machines that are GameItemElement can be checked for destruction. Others
                // are processed as they are.
                if (machine is GameItemElement gie && gie.IsDestroyed())
                    continue;

                bool anyBlended = kvp.Value.anyBlended;
                // Auto blend is re-checked because it may have been switched off since the insert.
                // Earlier blends still earn the sound through anyBlended.
                if (IsAutoBlendOn(machine) && BlendContents(machine, kvp.Value.storageGrid, null))
                    anyBlended = true; // whole-machine pass, now including the held-back items
                if (anyBlended)
                    AudioManager.Instance.Play3("blender");
            }
        }

        /// <summary>Manually blends the storage into the tanks, with the blender audio.</summary>
        public static void Blend(GameItem machine, GameGridInventory storageGrid)
        {
            if (BlendContents(machine, storageGrid, null))
                AudioManager.Instance.Play3("blender");
        }

        /// <summary>
        /// Guarded blend shared by the manual button and the auto-blend hook. Destroys the items it
        /// absorbs. <paramref name="except"/> is left in storage.
        /// </summary>
        /// <returns>True if anything was blended.</returns>
        private static bool BlendContents(GameItem machine, GameGridInventory storageGrid, GameItem except)
        {
            // A call made while another blend is running does nothing and reports false. This
            // covers the manual button and the toggle too.
            if (machine == null || storageGrid == null || blending) return false;
            blending = true;
            try { return BlendContentsUnguarded(machine, storageGrid, except); }
            finally { blending = false; }
        }

        private static bool BlendContentsUnguarded(GameItem machine, GameGridInventory storageGrid, GameItem except)
        {
            bool anyBlended = false;

            // Butcher animals into component items first so their meat gets blended. Live animals
            // are killed before butchering; cuts that can't be blended go back into storage.
            foreach (var animalItem in storageGrid.childItems.ToList())
            {
                if (animalItem == except || !animalItem.IsTag("ANIMAL_ITEM_TAG"))
                    continue;
                if (!animalItem.IsTag("ANIMAL_IS_DEAD_TAG"))
                    HusbandryHelper.OnAnimalDead(animalItem, true);
                HusbandryHelper.OnButcher(animalItem, (cut) =>
                {
                    if (TryBlendItem(machine, cut))
                        anyBlended = true;
                    else
                        GraphUtils.EmporiumTryAdd(storageGrid, cut);
                });
            }

            // Fillet fish into component items before blending, matching the animal handling above.
            foreach (var fishItem in storageGrid.childItems.Where(i => AquacultureHelper.IsFish(i)).ToList())
            {
                if (fishItem == except)
                    continue;
                if (!AquacultureHelper.IsDead(fishItem))
                    AquacultureHelper.OnFishDead(fishItem);
                AquacultureHelper.OnFillet(fishItem, (cut) =>
                {
                    if (TryBlendItem(machine, cut))
                        anyBlended = true;
                    else
                        GraphUtils.EmporiumTryAdd(storageGrid, cut);
                });
            }

            // Snapshot before blending, since blended items are destroyed.
            foreach (var foodItem in storageGrid.childItems.ToList())
            {
                if (foodItem == except)
                    continue;
                if (TryBlendItem(machine, foodItem))
                    anyBlended = true;
            }

            return anyBlended;
        }

        /// <summary>
        /// Moves a single food item into the machine's per-species, mystery meat, other, pellet or
        /// industrial feed tank and destroys it. Requires CALORIE_VALUE_TAG.
        /// </summary>
        /// <returns>True if the item was blended; false if skipped or not applicable.</returns>
        public static bool TryBlendItem(GameItem machine, GameItem foodItem)
        {
            // Only items with a calorie value can be blended.
            if (!foodItem.IsTag("CALORIE_VALUE_TAG"))
                return false;

            int currentKcal = machine.GetTagReadonly(STORED_KCAL_TAG).GetInt();
            int calories    = foodItem.GetTagReadonly("CALORIE_VALUE_TAG").GetInt();

            // The tank has a hard cap (MAX_KCAL); anything that would push past it is left in
            // storage so the BlendContents loop can skip it and keep processing the rest.
            if (currentKcal + calories > MAX_KCAL)
                return false;

            string meatType = foodItem.GetTagReadonly("MEAT_TYPE_TAG").GetString();

            string bucket;
            // The empty check covers items with no meat type. An unknown species id falls through
            // to the mystery meat or other tank.
            if (!string.IsNullOrEmpty(meatType) && AnimalSpecies.All.ContainsKey(meatType))
            {
                // Meat of a known species goes to that species' tank.
                bucket = GetStoredTag(meatType);
            }
            else if (FoodItemHelper.IsMeatFood(foodItem))
            {
                // Other meat goes to the mystery meat tank.
                bucket = STORED_MEAT_KEY;
            }
            else
            {
                // Everything else.
                bucket = STORED_OTHER_KEY;
            }

            // Gutterflow pellets blend into their own bucket.
            if (GutterflowPelletHelper.IsPellet(foodItem))
                bucket = STORED_PELLET_KEY;

            // Industrial fish feed blends into its own bucket.
            if (IndustrialFishFeedHelper.IsFeed(foodItem))
                bucket = STORED_INDUSTRIAL_FEED_KEY;

            // Add to the appropriate tank
            int bucketCurrent = machine.GetTagReadonly(bucket).GetInt();
            // Enable is needed because a bucket tag may not exist yet the first time a given
            // species or kind is blended.
            machine.ModifyTag(bucket, s => s.Enable().SetInt(bucketCurrent + calories));

            // Prion-tagged meat of a known species sets a flag on its species tank. The flag is
            // cleared again once the tank empties.
            if (foodItem.IsTag("ANIMAL_PRION_TAG")
                && !string.IsNullOrEmpty(meatType) && AnimalSpecies.All.ContainsKey(meatType))
                machine.EnableTag(GetPrionStoredTag(meatType));

            // The total and the bucket are written from values read before either write, so they
            // rise by the same amount. Other code relies on the total equalling the sum of the
            // buckets.
            machine.ModifyTag(STORED_KCAL_TAG, s => s.SetInt(currentKcal + calories));
            foodItem.Destroy();
            return true;
        }

        /// <summary>
        /// Resets all per-species tanks and total kcal to zero.
        /// </summary>
        public static void EmptyStorage(GameItem machine)
        {
            // Every tank that TryBlendItem can write is zeroed here, and the prion flags are
            // cleared with their species tanks.
            machine.ModifyTag(STORED_KCAL_TAG, s => s.SetInt(0));
            machine.ModifyTag(STORED_OTHER_KEY, s => s.SetInt(0));
            machine.ModifyTag(STORED_MEAT_KEY, s => s.SetInt(0));
            machine.ModifyTag(STORED_PELLET_KEY, s => s.SetInt(0));
            machine.ModifyTag(STORED_INDUSTRIAL_FEED_KEY, s => s.SetInt(0));
            foreach (string key in AnimalSpecies.All.Keys)
            {
                machine.ModifyTag(GetStoredTag(key), s => s.SetInt(0));
                machine.DisableTag(GetPrionStoredTag(key));
            }
        }

        /// <summary>Returns the stored pellet kcal in <paramref name="dispenser"/> (Int32 tag).</summary>
        public static int GetPelletKcal(GameItem dispenser)
        {
            return dispenser.GetTagReadonly(STORED_PELLET_KEY).GetInt();
        }

        /// <summary>Returns the stored industrial-fish-feed kcal in <paramref name="dispenser"/> (Int32 tag).</summary>
        public static int GetIndustrialFeedKcal(GameItem dispenser)
        {
            return dispenser.GetTagReadonly(STORED_INDUSTRIAL_FEED_KEY).GetInt();
        }

        /// <summary>Returns the combined fish-feed kcal (pellet + industrial) in <paramref name="dispenser"/>.</summary>
        public static int GetFishFeedKcal(GameItem dispenser)
        {
            return GetPelletKcal(dispenser) + GetIndustrialFeedKcal(dispenser);
        }

        /// <summary>Returns the animal-food kcal in <paramref name="dispenser"/> (total minus fish feed).</summary>
        public static int GetAnimalKcal(GameItem dispenser) =>
            UnityEngine.Mathf.Max(0, dispenser.GetTagReadonly(STORED_KCAL_TAG).GetInt() - GetFishFeedKcal(dispenser));

        /// <summary>Returns the stored meat kcal (per-species + mystery), excluding non-meat food.</summary>
        public static int GetMeatKcal(GameItem dispenser)
        {
            int total = dispenser.GetTagReadonly(STORED_MEAT_KEY).GetInt();
            foreach (string key in AnimalSpecies.All.Keys)
                total += dispenser.GetTagReadonly(GetStoredTag(key)).GetInt();
            return total;
        }

        /// <summary>Returns kcal available for a feeding pass given per-food-type allow flags.</summary>
        public static int GetAvailableKcal(GameItem dispenser, bool allowPellet, bool allowMeat, bool allowOther)
        {
            int total = 0;
            // Pellet here includes industrial feed, matching the buckets DrawKcal draws when
            // allowPellet is set.
            if (allowPellet) total += GetFishFeedKcal(dispenser);
            if (allowMeat) total += GetMeatKcal(dispenser);
            if (allowOther) total += dispenser.GetTagReadonly(STORED_OTHER_KEY).GetInt();
            return total;
        }

        /// <summary>
        /// Draws up to <paramref name="amount"/> kcal of meat and other food from the dispenser,
        /// split proportionally across the tanks. Returns how much was actually drawn.
        /// </summary>
        public static int DrawKcal(GameItem dispenser, int amount)
        {
            // This overload draws meat and other food only, never either fish feed.
            int pelletDrawn; int industrialDrawn; int meatDrawn;
            return DrawKcal(dispenser, amount, false, true, true, out pelletDrawn, out industrialDrawn, out meatDrawn);
        }

        /// <summary>
        /// Draws kcal, setting out the amount drawn specifically from the pellet bucket.
        /// </summary>
        public static int DrawKcal(GameItem dispenser, int amount, bool allowPellet, out int pelletDrawn)
        {
            int industrialDrawn; int meatDrawn;
            return DrawKcal(dispenser, amount, allowPellet, true, true, out pelletDrawn, out industrialDrawn, out meatDrawn);
        }

        /// <summary>
        /// Draws kcal, optionally allowing pellet/meat/other food types per-call.
        /// Pellet bucket is excluded when <paramref name="allowPellet"/> is false.
        /// Meat buckets (per-species + mystery) excluded when <paramref name="allowMeat"/> is false.
        /// Other kcal excluded when <paramref name="allowOther"/> is false.
        /// </summary>
        public static int DrawKcal(GameItem dispenser, int amount, bool allowPellet, bool allowMeat, bool allowOther, out int pelletDrawn)
        {
            int industrialDrawn; int meatDrawn;
            return DrawKcal(dispenser, amount, allowPellet, allowMeat, allowOther, out pelletDrawn, out industrialDrawn, out meatDrawn);
        }

        /// <summary>
        /// Draws kcal with per-food-type filter flags, split proportionally across the allowed buckets.
        /// Outputs how much was drawn from the Gutterflow pellet, industrial fish feed, and meat buckets.
        /// Pellet and industrial-feed buckets are only drawn when <c>allowPellet</c> allows them;
        /// meat only when <c>allowMeat</c>; other only when <c>allowOther</c>.
        /// </summary>
        public static int DrawKcal(GameItem dispenser, int amount, bool allowPellet, bool allowMeat, bool allowOther,
            out int pelletDrawn, out int industrialDrawn, out int meatDrawn)
        {
            pelletDrawn = 0;
            industrialDrawn = 0;
            meatDrawn = 0;
            // The stored total gates the whole draw. With a total of zero nothing is taken, even
            // if individual bucket tags hold kcal.
            int storedKcal = dispenser.GetTagReadonly(STORED_KCAL_TAG).GetInt();
            if (storedKcal <= 0 || amount <= 0)
                return 0;

            // Collect all candidate buckets that are allowed.
            var candidates = new List<string>();
            // Pellet and industrial feed share the allowPellet switch, so both fish feeds are
            // gated together.
            if (allowPellet)
            {
                candidates.Add(STORED_PELLET_KEY);
                candidates.Add(STORED_INDUSTRIAL_FEED_KEY);
            }
            if (allowOther)
                candidates.Add(STORED_OTHER_KEY);

            var meatBuckets = new List<string>();
            if (allowMeat)
            {
                meatBuckets.Add(STORED_MEAT_KEY);
                foreach (string key in AnimalSpecies.All.Keys)
                    meatBuckets.Add(GetStoredTag(key));
                candidates.AddRange(meatBuckets);
            }

            var draws = SplitProportionally(dispenser, candidates, amount);

            int totalDrawn = 0;
            foreach (var kvp in draws)
            {
                if (kvp.Value <= 0) continue;
                int bucketVal = dispenser.GetTagReadonly(kvp.Key).GetInt();
                dispenser.ModifyTag(kvp.Key, s => s.SetInt(bucketVal - kvp.Value));
                totalDrawn += kvp.Value;
                // meatDrawn sums the mystery tank and every per-species tank. pelletDrawn below
                // counts only the Gutterflow pellet tank.
                if (meatBuckets.Contains(kvp.Key)) meatDrawn += kvp.Value;
            }

            if (draws.TryGetValue(STORED_PELLET_KEY, out var pd)) pelletDrawn = pd;
            if (draws.TryGetValue(STORED_INDUSTRIAL_FEED_KEY, out var ifd)) industrialDrawn = ifd;

            // The clamp keeps the total from going negative if the buckets held more than the
            // total recorded.
            int newTotal = UnityEngine.Mathf.Max(0, storedKcal - totalDrawn);
            dispenser.ModifyTag(STORED_KCAL_TAG, s => s.SetInt(newTotal));

            // Clear the prion flag once a species' tank runs dry.
            foreach (string key in AnimalSpecies.All.Keys)
                if (dispenser.IsTag(GetPrionStoredTag(key)) && dispenser.GetTagReadonly(GetStoredTag(key)).GetInt() <= 0)
                    dispenser.DisableTag(GetPrionStoredTag(key));

            return totalDrawn;
        }

        /// <summary>
        /// Distributes <paramref name="amount"/> across <paramref name="buckets"/> in proportion to
        /// what each holds, clamped to stored; returns the kcal to draw per bucket.
        /// </summary>
        public static Dictionary<string, int> SplitProportionally(GameItem dispenser, List<string> buckets, int amount)
        {
            var draws = new Dictionary<string, int>();
            var stored = new Dictionary<string, int>();
            long total = 0;
            foreach (var b in buckets)
            {
                int v = dispenser.GetTagReadonly(b).GetInt();
                // Empty or negative buckets are left out of both the total and the result, so they
                // never receive a share.
                if (v > 0) { stored[b] = v; total += v; }
            }

            if (total <= 0 || amount <= 0)
                return draws;

            // When the request covers everything, every positive bucket is drained whole. Callers
            // then get back less than they asked for and must read the returned draws, not assume
            // amount.
            if (amount >= total)
            {
                foreach (var kvp in stored) draws[kvp.Key] = kvp.Value;
                return draws;
            }

            // Largest-remainder split. Each bucket first gets floor(amount * stored / total), and
            // the kcal lost to truncation is handed out one at a time below. Example: amount 10
            // over stored A=7, B=3, C=5 (total 15) gives 4, 2, 3 with remainders 10, 0, 5. The one
            // leftover goes to A, so the draws are 5, 2, 3, which sum to 10.
            int drawn = 0;
            var remainders = new Dictionary<string, long>();
            foreach (var kvp in stored)
            {
                // The product is computed in long because amount * stored can pass int.MaxValue
                // even though both factors fit in an int.
                long product = (long)amount * kvp.Value;
                draws[kvp.Key] = (int)(product / total);
                remainders[kvp.Key] = product % total;
                drawn += draws[kvp.Key];
            }

            int leftover = amount - drawn;
            // Hand the truncated remainder to buckets by largest fractional part, then largest stock.
            foreach (var kvp in remainders.OrderByDescending(kvp => kvp.Value).ThenByDescending(kvp => stored[kvp.Key]).Select(kvp => kvp.Key))
            {
                if (leftover <= 0) break;
                // Since amount < total here, each floored share is below that bucket's stock, so
                // the +1 never draws a bucket past what it holds.
                if (draws[kvp] < stored[kvp])
                {
                    draws[kvp] += 1;
                    leftover -= 1;
                }
            }

            return draws;
        }

        /// <summary>
        /// Same basic stored line as CreateTooltip, for use alongside inventory slot tooltips.
        /// </summary>
        public static void CreateSlottedTooltip(RichTextBuilder builder, GameItem dispenser)
        {
            // Unlike CreateTooltip, this tolerates a null item because slot tooltips may pass an
            // empty slot.
            if (dispenser == null || !dispenser.IsTag(FEED_DISPENSER_TAG))
                return;
            int stored = dispenser.GetTagReadonly(STORED_KCAL_TAG).GetInt();
            int max = MAX_KCAL;
            builder.AddLine(LocHelper.GetLocalizedMechanic("mech_feed_dispenser_stored", stored, max),
                true, RenderHandler.ColorPalette.LightCyan);
        }

        /// <summary>
        /// Appends per-species and mystery meat kcal lines to a FeedDispenser tooltip.
        /// </summary>
        public static void CreateTooltip(RichTextBuilder builder, GameItem item)
        {
            if (!item.IsTag(FEED_DISPENSER_TAG))
                return;

            int stored = item.GetTagReadonly(STORED_KCAL_TAG).GetInt();
            int max    = MAX_KCAL;

            builder.AddLine(" ", true);
            builder.AddLine(LocHelper.GetLocalizedMechanic("mech_feed_dispenser_stored", stored, max), true, RenderHandler.ColorPalette.LightCyan);

            foreach (var kvp in AnimalSpecies.All)
            {
                int kcal = item.GetTagReadonly(GetStoredTag(kvp.Key)).GetInt();
                if (kcal > 0)
                    builder.AddLine("  " + LocHelper.GetLocalizedMechanic("mech_feed_dispenser_species_meat", kvp.Value.GetDisplayName(), kcal), true, RenderHandler.ColorPalette.LightCyan);
            }

            int mystery = item.GetTagReadonly(STORED_MEAT_KEY).GetInt();
            if (mystery > 0)
                builder.AddLine("  " + LocHelper.GetLocalizedMechanic("mech_feed_dispenser_mystery_meat", mystery), true, RenderHandler.ColorPalette.LightCyan);

            int other = item.GetTagReadonly(STORED_OTHER_KEY).GetInt();
            if (other > 0)
                builder.AddLine("  " + LocHelper.GetLocalizedMechanic("mech_feed_dispenser_other_food", other), true, RenderHandler.ColorPalette.LightCyan);

            int pellet = GetPelletKcal(item);
            if (pellet > 0)
                builder.AddLine("  " + LocHelper.GetLocalizedMechanic("mech_feed_dispenser_pellet", pellet), true, RenderHandler.ColorPalette.LightCyan);

            int industrial = GetIndustrialFeedKcal(item);
            if (industrial > 0)
                builder.AddLine("  " + LocHelper.GetLocalizedMechanic("mech_feed_dispenser_industrial", industrial), true, RenderHandler.ColorPalette.LightCyan);

            // Current target fill percentage.
            builder.AddLine(TargetCaption(GetTargetPercent(item)), true, RenderHandler.ColorPalette.LightCyan);

            // Auto blend state. Split at the last ':'/'：' (last occurrence catches the Japanese
            // full-width colon too) so the lead-in is light gray and only the state word is
            // tinted: green when on, orange when off. No colon means the whole line is tinted.
            bool autoBlendOn = IsAutoBlendOn(item);
            string autoBlendText = LocHelper.GetLocalizedMechanic(autoBlendOn ? "mech_feed_dispenser_auto_blend_on" : "mech_feed_dispenser_auto_blend_off");
            var autoBlendColor = autoBlendOn ? RenderHandler.ColorPalette.DarkGreen : RenderHandler.ColorPalette.Orange;
            int colonIdx = Math.Max(autoBlendText.LastIndexOf(':'), autoBlendText.LastIndexOf('：'));
            if (colonIdx < 0)
                builder.AddLine(autoBlendText, true, autoBlendColor, true);
            else
            {
                // The colon itself stays in the gray lead-in, and only the text after it takes the
                // state color.
                builder.Add(autoBlendText.Substring(0, colonIdx + 1), RenderHandler.ColorPalette.LightGray);
                builder.AddLine(autoBlendText.Substring(colonIdx + 1), true, autoBlendColor, true);
            }
        }
        #endregion
    } // end of class MachineFeedDispenser
