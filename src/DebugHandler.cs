/*
 * Developer hotkeys that act only while PlayerStore's devMode is on: they toggle
 * CustomUIItemSpawner, quit to the menu, kill the NPC characters in the current combat room,
 * advance turns, copy the GameItem under the mouse to the system clipboard and force the mouse
 * unblock. A held multiplier key sets a flag on press and clears it on release, and while that
 * flag is set the next-turn key advances twenty turns instead of one. The static current field
 * exposes the most recently awakened instance.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class DebugHandler : EmptyActionHandler {

    public static DebugHandler current;

    [SerializeField] public KeyCode spawnKey;
    [SerializeField] public KeyCode quitToMenuKey;
    [SerializeField] public KeyCode killAllKey;
    [SerializeField] public KeyCode nextTurnKey;
    [SerializeField] public KeyCode copyIdentifierKey;
    [SerializeField] public KeyCode copyFlavorTextKey;
    [SerializeField] public KeyCode copyShortDescriptionKey;
    [SerializeField] public KeyCode unblockMouseKey;
    [SerializeField] public KeyCode multiplierKey;

    /// <summary>
    /// True between the press and the release of multiplierKey, and read only by the next-turn
    /// branch.
    /// </summary>
    bool isMultiplier = false;

    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
    void Awake() => current = this;

    protected override bool OnEventInit() => true;

    /// <summary>
    /// Built fresh from the current field values each time it is read.
    /// </summary>
    public override List<KeyCode> keyListeners => new[] { spawnKey, quitToMenuKey, killAllKey, nextTurnKey, copyIdentifierKey, multiplierKey, unblockMouseKey }.ToList();

    protected override void OnEventPress(ISet<KeyCode> keysPressed) {
        if (!PlayerStore.Instance.devMode) {
            return;
        }

        // This check runs before the next-turn branch, so pressing the multiplier and next-turn
        // keys in the same frame already advances 20 turns.
        if (keysPressed.Contains(multiplierKey)) {
            isMultiplier = true;
        }

        if (keysPressed.Contains(spawnKey)) {
            ToggleSpawnMenu();
        }
        if (keysPressed.Contains(quitToMenuKey)) {
            GameMaster.current.QuitToMenu();
        }
        if (keysPressed.Contains(killAllKey)) {
            // These returns exit the whole method, so no key checked below is handled in that same
            // press set.
            if (!GameMaster.current.raidManager.IsInCombat())
                return;

            List<GameItem> npcItems = GameMaster.current.raidManager.currentRoom?.npcParty?.childItems;
            if (npcItems == null)
                return;

            // Only GameCharacterItem children are killed, and combatMaster.Next() is then called
            // once, whatever the number killed.
            foreach (GameItem item in npcItems.Where(item => item as GameCharacterItem != null)) {
                ((GameCharacterItem)item).KillCurrentEntity();
            }
            GameMaster.current.raidManager.combatMaster.Next();
        }
        if (keysPressed.Contains(nextTurnKey)) {
            if (GameMaster.current?.turnManager != null) {
                if (isMultiplier) {
                    // The turns advance inside FadeBlock's callback, not directly.
                    OverlayHandler.current.FadeBlock(0.1f, 0f, () => GameMaster.current.turnManager.NextNTurns(20));
                } else {
                    OverlayHandler.current.FadeBlock(0.1f, 0f, () => GameMaster.current.turnManager.NextTurn());
                }
            }
        }
        if (keysPressed.Contains(copyIdentifierKey)) {
            // Raycasts at the current mouse position, and nothing is copied when no GameItem is
            // hit or its text is null.
            GameItem att = RenderHandler.RaycastElement<GameItem>(Input.mousePosition);
            if (att != null && att.identifier != null) GUIUtility.systemCopyBuffer = att.identifier;
        }
        if (keysPressed.Contains(copyFlavorTextKey)) {
            GameItem att = RenderHandler.RaycastElement<GameItem>(Input.mousePosition);
            if (att != null && att.identifier != null) GUIUtility.systemCopyBuffer = att.identifier;
        }
        if (keysPressed.Contains(copyShortDescriptionKey)) {
            GameItem att = RenderHandler.RaycastElement<GameItem>(Input.mousePosition);
            if (att != null && att.shortDescription != null) GUIUtility.systemCopyBuffer = att.shortDescription;
        }
        if (keysPressed.Contains(unblockMouseKey)) {
            OverlayHandler.current.ForceUnblockMouse();
        }
    }

    protected override void OnEventRelease(ISet<KeyCode> keysReleased) {
        if (!PlayerStore.Instance.devMode) {
            return;
        }

        if (keysReleased.Contains(multiplierKey)) {
            isMultiplier = false;
        }
    }

    public void ToggleSpawnMenu() => CustomUIItemSpawner.Toggle();
}
