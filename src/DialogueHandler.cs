/*
 * Advances raid dialogue on either of two keys. A press first completes a running text animation.
 * Once the animation is complete and the dialogue offers no choices, a press runs its end action
 * and shows the next dialogue. When there is no next dialogue, or it is a dummy choice dialogue,
 * it re-enters the current room instead.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class DialogueHandler : EmptyActionHandler {

    public static DialogueHandler current;

    [SerializeField] public KeyCode key;

    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
    void Awake() => current = this;

    public override List<KeyCode> keyListeners => new[] { key, key2 }.ToList();

    /// <summary>
    /// Looked up on every read, and keyListeners reads it each time, so a new binding for
    /// advance_dialogue is picked up at once.
    /// </summary>
    public KeyCode key2 => KeyBindHelper.Get("advance_dialogue");

    protected override void OnEventPress(ISet<KeyCode> keysPressed) {

        var raidScene = GameMaster.current.raidScene;

        var dialogue = raidScene?.currentDialogue;

        if (dialogue != null) {
            if (raidScene.IsCompletedDialogueAnimation() && !dialogue.HasChoices()) {
                dialogue.ExecuteEndAction();

                if (dialogue.nextDialogue != null && !dialogue.nextDialogue.isDummyChoiceDialogue) {
                    GameMaster.current.raidScene.UpdateDialogue(dialogue.nextDialogue);
                    dialogue.nextDialogue.startAction?.Invoke();
                } else {
                    GameMaster.current.raidManager.EnterRoom(GameMaster.current.raidManager.currentRoom);
                }
            } else if (!raidScene.dialogueNew) {
                raidScene.CompleteDialogueAnimation();
            }
        }
    }

    protected override void OnEventRelease(ISet<KeyCode> keysPressed) {

    }
}
