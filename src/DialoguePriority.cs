/// <summary>
/// Named levels for <see cref="Dialogue.priority"/> (higher wins; DialogUIManager.StartDialogue
/// refuses a dialogue whose priority does not exceed the one showing).
/// </summary>
public enum DialoguePriority
{
    Relevant = Dialogue.DEFAULT_PRIORITY,
    High = Dialogue.IMPORTANT_PRIORITY,
}
