/*
 * Builds a cassette player machine item whose window has a storage grid, a cassette deck grid,
 * transport buttons and volume buttons, and drives music playback from whatever cassettes sit in
 * the deck. Playback state lives in three tags on the machine item: a state number, the position
 * of the current track in the deck's track list, and that track's id. Every handler rebuilds the
 * track list from the deck's current contents, then uses the stored id or position to pick a
 * track. The deck is registered against its machine in a weak table so the machine can be found
 * from the deck. Deck changes and game loads resynchronise playback with the deck's contents.
 */
using HarmonyLib;
using QFSW.QC;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System;
using UnityEngine;
using static MachineBlender;
using UnityEngine.Localization.Settings;

    public class MachineCassettePlayer
    {
        /// <summary>
        /// Position in the list built by GetTrackListFromCassette, not a grid slot, so it shifts
        /// whenever cassettes are added or removed.
        /// </summary>
        public const string CURRENT_PLAYING_CASSETTE_INDEX_TAG = "CURRENT_PLAYING_CASSETTE_INDEX_TAG";
        /// <summary>
        /// Holds the CASSETTE_CONTENT string of the playing cassette; handlers use it to find that
        /// track again after the deck changes.
        /// </summary>
        public const string CURRENT_PLAYING_TRACK_ID_TAG = "CURRENT_PLAYING_TRACK_ID_TAG";
        /// <summary>
        /// The handlers set 0 on stop, 1 when a track starts or resumes, and 2 on pause.
        /// </summary>
        public const string CASETTE_PLAYER_STATE_INT = "CASETTE_PLAYER_STATE_INT";

        /// <summary>
        /// A weak table, so an entry never keeps a deck alive after the deck is gone; only
        /// CassettePlayer adds entries.
        /// </summary>
        private static readonly ConditionalWeakTable<GameInventory, GameItem> deckOwners =
            new ConditionalWeakTable<GameInventory, GameItem>();

        /// <summary>
        /// Returns null both for a null deck and for a deck that CassettePlayer did not register.
        /// </summary>
        public static GameItem GetDeckOwner(GameInventory deck)
        {
            if (deck == null)
                return null;

            return deckOwners.TryGetValue(deck, out var owner) ? owner : null;
        }

        public static GameItem CassettePlayer()
        {
            // The tuple order matches the return of CreateMachineInventoryWindow; the third
            // element is the deck that drives playback.
            var (window, storage, cassetteStorage, cassetteButtons, volumeDownButton, volumeLabel, volumeUpButton) = CreateMachineInventoryWindow();
            var machine = ItemDirectory.CreateEmptyItem().SetContentWindow(window).SetSpriteAndShape("Items/items_furniture", "cassette_player");
            machine.name = LocHelper.GetLocalizedItem("item_cassette_player_name");
            machine.flavorText = "";
            machine.shortDescription = "";
            machine.EnableTag("IMPORTANT_TAG", false);
            // Refusing every removal keeps the machine from being taken out of any inventory that
            // holds it.
            machine.mayInventoryRemoveItemFunc = (item, _) => false;
            machine.unitValue = 0;
            machine.EnableTag("CONTAINER_TOOLTIP_TAG", false);
            // The deck is freshly created here, so ConditionalWeakTable.Add cannot hit a duplicate
            // key.
            deckOwners.Add(cassetteStorage, machine);
            // Both grids accept only cassettes that GeneralHelper.IsItemOwned reports as owned.
            storage.mayInventoryAddItemFunc = (GameItem item, GameInventory _) => GeneralHelper.IsItemOwned(item) && item.IsTag("CASSETTE_TAG");
            cassetteStorage.mayInventoryAddItemFunc = (GameItem item, GameInventory _) => GeneralHelper.IsItemOwned(item) && item.IsTag("CASSETTE_TAG");

            // On Add cassette event
            cassetteStorage.onSlotAddItemLateFunc += (item, _, _) =>
            {
                // The sound plays first, then playback is resynchronised;
                // OnCassetteInventoryChanged ignores any machine other than
                // EmporiumEntry.Instance.cassettePlayer.
                AudioManager.Instance.Play3("cassette_insert");
                OnCassetteInventoryChanged(machine, cassetteStorage);
            };

            // On remove cassette event
            cassetteStorage.onSlotRemoveItemLateFunc += (item, _, _) =>
            {
                AudioManager.Instance.Play3("cassette_remove");
                OnCassetteInventoryChanged(machine, cassetteStorage);
                // The removed cassette is no longer in the deck, so RefreshPlayingFrames cannot
                // reach it; its frame is refreshed here instead.
                var gie = item as GameItemElement;
                if (gie != null) {
                    gie.RefreshPlayingFrame();
                }
            };

            // The storage grid only plays sounds and has no effect on playback.
            storage.onSlotAddItemFunc += (item, _, _) => 
            {
                AudioManager.Instance.Play3("cassette_insert");
            };

            storage.onSlotRemoveItemFunc += (item, _, _) =>
            {
                AudioManager.Instance.Play3("cassette_remove");
            };

            // Setup buttons
            cassetteButtons[0].SetCallback(() => OnPreviousButtonPressed(machine, cassetteStorage));
            cassetteButtons[1].SetCallback(() => OnPlayButtonPressed(machine, cassetteStorage));
            cassetteButtons[2].SetCallback(() => OnStopButtonPressed(machine));
            cassetteButtons[3].SetCallback(() => OnNextButtonPressed(machine, cassetteStorage));
            volumeDownButton.SetCallback(() => ChangeVolumeClick(volumeLabel, false));
            volumeUpButton.SetCallback(() => ChangeVolumeClick(volumeLabel, true));

            // Save Settings
            window.closeCallback = () => { EmporiumOption.Instance.SaveMusicVolume(); };
            // For example, a saved volume of 0.35 shows as "35".
            window.openCallback = () => { volumeLabel.SetText(LocHelper.GetLocalizedMechanic("mech_cassette_player_vol_value", (EmporiumOption.Instance.musicVolume * 100).ToString("0"))); };

            // Once loaded, the machine resumes or resets playback from its saved tags.
            machine.onLoaded = (item) => { OnMachineLoaded(machine, cassetteStorage); };
            return machine;
        }

        public static GameGridInventory GetCassetteInventory()
        {
            // The deck is body storage index 1, the same index RefreshPlayingFrames uses.
            return MachineHelper.GetBodyStorage(EmporiumEntry.Instance.cassettePlayer, 1) as GameGridInventory;
        }

        /// <summary>
        /// Moves the volume in 5% steps clamped to the range 0 to 1. For example, 0.98 plus 0.05
        /// gives 1.03, which clamps to 1 and shows "100". The "0" format hides float drift such as
        /// 0.35000002.
        /// </summary>
        public static void ChangeVolumeClick(MachineryText volumeLabel, bool isIncrease)
        {
            float vol = EmporiumOption.Instance.musicVolume;
            if (isIncrease)
            {
                vol += 0.05f;
            } else
            {
                vol -= 0.05f;
            }

            vol = Mathf.Clamp01(vol);
            volumeLabel.SetText(LocHelper.GetLocalizedMechanic("mech_cassette_player_vol_value", (vol*100).ToString("0")));
            EmporiumOption.Instance.musicVolume = vol;
            EmporiumOption.Instance.ApplyMusicVolume();
        }

        /// <summary>
        /// Keeps the deck's childItems order and skips items without CASSETTE_TAG. Duplicate or
        /// empty ids are kept, so IndexOf later returns the first match.
        /// </summary>
        public static List<string> GetTrackListFromCassette(GameGridInventory cassettes)
        {
            List<string> trackList = new List<string>();
            foreach (GameItem cassette in cassettes.childItems)
            {
                if (!cassette.IsTag("CASSETTE_TAG"))
                {
                    continue;
                }
                var trackId = cassette.GetTagReadonly("CASSETTE_CONTENT").GetString();
                trackList.Add(trackId);
            }
            return trackList;
        }

        /// <summary>
        /// One button covers three cases: stopped starts the first track, playing pauses, and
        /// paused resumes.
        /// </summary>
        public static void OnPlayButtonPressed(GameItem machine, GameGridInventory cassetteInventory)
        {
            var state = machine.GetTagReadonly(CASETTE_PLAYER_STATE_INT).GetInt();
            if (state == 0)
            {
                List<string> trackList = GetTrackListFromCassette(cassetteInventory);
                if (trackList.Count == 0)
                {
                    return;
                }
                // Only the first entry is checked for an empty id before playing.
                if (string.IsNullOrEmpty(trackList[0]))
                {
                    return;
                }
                PlayTrackAtIndex(machine, trackList, 0);
            }
            else if (state == 1)
            {
                Pause(machine);
            }
            else if (state == 2)
            {
                // Resuming continues the paused music and registers OnTrackDone again, because
                // Pause stopped the audio coroutine.
                machine.ModifyTag(CASETTE_PLAYER_STATE_INT, tag => tag.Enable().SetInt(1));
                AudioManager.Instance.UnpauseMusic();
                AudioManager.Instance.PlayAndCallback(AudioManager.OnTrackDone);
                RefreshPlayingFrames(machine);
            }
        }

        private static void Pause(GameItem machine)
        {
            // The coroutine is stopped first so the track-done callback cannot fire while paused.
            AudioManager.StopAudioCoroutine();
            machine.ModifyTag(CASETTE_PLAYER_STATE_INT, tag => tag.Enable().SetInt(2));
            AudioManager.Instance.PauseMusic();
            RefreshPlayingFrames(machine);
        }

        /// <summary>
        /// Acts only when playing, and returns quietly if there is no entry instance or player.
        /// </summary>
        public static void PauseForGameOver()
        {
            if (EmporiumEntry.Instance == null || EmporiumEntry.Instance.cassettePlayer == null)
            {
                return;
            }
            var cassettePlayer = EmporiumEntry.Instance.cassettePlayer;
            if (cassettePlayer.GetTagReadonly(CASETTE_PLAYER_STATE_INT).GetInt() == 1)
            {
                Pause(cassettePlayer);
            }
        }

        /// <summary>
        /// Callers must pass an index valid for trackList; they clamp or use modulo first. The old
        /// coroutine is stopped so an earlier track-done callback cannot fire, and the tags are
        /// written before RefreshPlayingFrames so frames read the new state.
        /// </summary>
        private static void PlayTrackAtIndex(GameItem machine, List<string> trackList, int index)
        {
            AudioManager.StopAudioCoroutine();
            machine.ModifyTag(CURRENT_PLAYING_CASSETTE_INDEX_TAG, tag => tag.Enable().SetInt(index));
            machine.ModifyTag(CURRENT_PLAYING_TRACK_ID_TAG, tag => tag.Enable().SetString(trackList[index]));
            machine.ModifyTag(CASETTE_PLAYER_STATE_INT, tag => tag.Enable().SetInt(1));
            AudioManager.Instance.PlayMusic(trackList[index]);
            AudioManager.Instance.PlayAndCallback(AudioManager.OnTrackDone);
            RefreshPlayingFrames(machine);
        }

        private static void RefreshPlayingFrames(GameItem machine)
        {
            // Only deck items that are GameItemElement instances get their frames refreshed.
            var cassettes = MachineHelper.GetBodyStorage(machine, 1) as GameInventory;
            if (cassettes == null)
            {
                return;
            }
            foreach (GameItem cassette in cassettes.childItems)
            {
                var element = cassette as GameItemElement;
                if (element != null)
                {
                    element.RefreshPlayingFrame();
                }
            }
        }

        /// <summary>
        /// A saved pause is not resumed: it turns into stop. A saved play looks up the track by id,
        /// falling back to the clamped position.
        /// </summary>
        public static void OnMachineLoaded(GameItem machine, GameGridInventory cassetteInventory)
        {
            var state = machine.GetTagReadonly(CASETTE_PLAYER_STATE_INT).GetInt();
            if (state == 2)
            {
                machine.ModifyTag(CASETTE_PLAYER_STATE_INT, tag => tag.Enable().SetInt(0));
                RefreshPlayingFrames(machine);
                return;
            }

            if (state != 1)
            {
                return;
            }

            List<string> trackList = GetTrackListFromCassette(cassetteInventory);
            if (trackList.Count == 0)
            {
                machine.ModifyTag(CASETTE_PLAYER_STATE_INT, tag => tag.Enable().SetInt(0));
                return;
            }

            string currentTrackId = machine.GetTagReadonly(CURRENT_PLAYING_TRACK_ID_TAG).GetString();
            int resumedIndex = string.IsNullOrEmpty(currentTrackId) ? -1 : trackList.IndexOf(currentTrackId);
            if (resumedIndex < 0)
            {
                // The saved position is clamped; for example, position 5 with 3 tracks gives 2.
                resumedIndex = Mathf.Clamp(machine.GetTagReadonly(CURRENT_PLAYING_CASSETTE_INDEX_TAG).GetInt(), 0, trackList.Count - 1);
            }

            // If the chosen track cannot be played, the player drops to stopped instead of
            // starting it.
            if (!AudioManager.Instance.CanPlay(trackList[resumedIndex]))
            {
                machine.ModifyTag(CASETTE_PLAYER_STATE_INT, tag => tag.Enable().SetInt(0));
                RefreshPlayingFrames(machine);
                return;
            }

            PlayTrackAtIndex(machine, trackList, resumedIndex);
        }

        public static void OnCassetteInventoryChanged(GameItem machine, GameGridInventory cassetteInventory)
        {
            // Only the live player in EmporiumEntry reacts, and a stopped player ignores deck
            // changes.
            if (EmporiumEntry.Instance == null || machine != EmporiumEntry.Instance.cassettePlayer)
            {
                return;
            }

            if (machine.GetTagReadonly(CASETTE_PLAYER_STATE_INT).GetInt() == 0)
            {
                return;
            }

            List<string> trackList = GetTrackListFromCassette(cassetteInventory);
            if (trackList.Count == 0)
            {
                // An empty deck stops playback.
                OnStopButtonPressed(machine);
                return;
            }

            string currentTrackId = machine.GetTagReadonly(CURRENT_PLAYING_TRACK_ID_TAG).GetString();
            int newIndex = string.IsNullOrEmpty(currentTrackId) ? -1 : trackList.IndexOf(currentTrackId);

            // The playing cassette is gone from the deck, so the track at the clamped old position
            // starts instead.
            if (newIndex < 0)
            {
                int safeIndex = Mathf.Clamp(machine.GetTagReadonly(CURRENT_PLAYING_CASSETTE_INDEX_TAG).GetInt(), 0, trackList.Count - 1);
                PlayTrackAtIndex(machine, trackList, safeIndex);
                return;
            }

            // The track is still present, so only its position is updated and the music is not
            // interrupted. For example, removing two cassettes before position 2 moves it to 0.
            machine.ModifyTag(CURRENT_PLAYING_CASSETTE_INDEX_TAG, tag => tag.Enable().SetInt(newIndex));
            RefreshPlayingFrames(machine);
        }

        public static void OnStopButtonPressed(GameItem machine)
        {
            // Stopping while already stopped does nothing.
            int state = machine.GetTagReadonly(CASETTE_PLAYER_STATE_INT).GetInt();
            if (state == 1 || state == 2)
            {
                machine.ModifyTag(CASETTE_PLAYER_STATE_INT, tag => tag.Enable().SetInt(0));
                AudioManager.StopAudioCoroutine();
                AudioManager.Instance.StopMusic();
                RefreshPlayingFrames(machine);
            }
        }

        public static void OnPreviousButtonPressed(GameItem machine, GameGridInventory cassetteInventory)
        {
            int state = machine.GetTagReadonly(CASETTE_PLAYER_STATE_INT).GetInt();
            // Previous and next work only while playing or paused; either way they start a track
            // and set the state to 1.
            if (state == 1 || state == 2)
            {
                List<string> trackList = GetTrackListFromCassette(cassetteInventory);
                if (trackList.Count == 0)
                {
                    return;
                }

                int currentIndex = machine.GetTagReadonly(CURRENT_PLAYING_CASSETTE_INDEX_TAG).GetInt();
                // Adding the count before the modulo wraps backwards; for example, position 0 with
                // 3 tracks gives (0 - 1 + 3) % 3 = 2.
                int previousIndex = (currentIndex - 1 + trackList.Count) % trackList.Count;
                PlayTrackAtIndex(machine, trackList, previousIndex);
            }
        }

        public static void OnNextButtonPressed(GameItem machine, GameGridInventory cassetteInventory)
        {
            int state = machine.GetTagReadonly(CASETTE_PLAYER_STATE_INT).GetInt();
            if (state == 1 || state == 2)
            {
                List<string> trackList = GetTrackListFromCassette(cassetteInventory);
                if (trackList.Count == 0)
                {
                    return;
                }

                int currentIndex = machine.GetTagReadonly(CURRENT_PLAYING_CASSETTE_INDEX_TAG).GetInt();
                // Wraps forwards; for example, position 2 with 3 tracks gives 0.
                int nextIndex = (currentIndex + 1) % trackList.Count;
                PlayTrackAtIndex(machine, trackList, nextIndex);
            }
        }

        public static (PixelWindow window,
               GameGridInventory inputs,
               GameGridInventory cassettes,
               MachineryButton[] cassetteButtons,
               MachineryButton volumeDownButton,
               MachineryText volumeLabel,
               MachineryButton volumeUpButton)
       CreateMachineInventoryWindow(
           bool isDraggable = true,
           bool isCentered = true,
           int minWidth = 50)
        {
            // The storage grid and the deck grid are both 6 by 6.
            int width=6;
            int height=6;

            var inventory = new GameGridInventory(width, height);

            var cassetteInventory = new GameGridInventory(width, height);

            // Cassette inventory
            var previousButton = MachineryButton.FromAtlas("Window/elements_inner", "previous");
            var playButton = MachineryButton.FromAtlas("Window/elements_inner", "play");
            var pauseButton = MachineryButton.FromAtlas("Window/elements_inner", "pause");
            var nextButton = MachineryButton.FromAtlas("Window/elements_inner", "next");
            var cassetteButtonGrid = MachineryStack.Horizontal(previousButton, playButton, pauseButton, nextButton);

            // Volume inventory
            var volumeDownButton = MachineryButton.FromAtlas("Window/elements_inner", "down");
            var volumeLabel = new MachineryText(LocHelper.GetLocalizedMechanic("mech_cassette_player_vol_default"), 6).SetFillWidth(false);
            var volumeUpButton = MachineryButton.FromAtlas("Window/elements_inner", "up");
            var volumeGrid = MachineryStack.Horizontal(volumeDownButton, volumeLabel, volumeUpButton);

            // Panel order is storage, cassette, controls, volume, so the deck is the second panel,
            // matching the index 1 passed to GetBodyStorage.
            return (
                window: MachineHelper.CreateMachineryWindow(
                    isDraggable,
                    MachineHelper.Panel(LocHelper.GetLocalizedMechanic("mech_cassette_player_label_storage"), inventory, "storage"),
                    MachineHelper.Panel(LocHelper.GetLocalizedMechanic("mech_cassette_player_label_cassette"), cassetteInventory, "cassette"),
                    MachineHelper.Panel(LocHelper.GetLocalizedMechanic("mech_cassette_player_label_controls"), cassetteButtonGrid, "controls"),
                    MachineHelper.Panel(LocHelper.GetLocalizedMechanic("mech_cassette_player_label_volume"), volumeGrid, "volume")
                ),
                inputs: inventory,
                cassettes: cassetteInventory,
                cassetteButtons: new[] { previousButton, playButton, pauseButton, nextButton },
                volumeDownButton: volumeDownButton,
                volumeLabel: volumeLabel,
                volumeUpButton: volumeUpButton
            );
        }
    } 
