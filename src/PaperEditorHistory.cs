using System.Collections.Generic;

/// <summary>
/// Undo/redo over the editor's edits, as whole-data snapshots kept as JSON text.
/// Snapshots are held serialized rather than as live objects so undo cannot
/// quietly alias something still in use.
/// </summary>
public class PaperEditorHistory
{
    public class Snapshot
    {
        public string json;
        public List<string> selection;
        public string label;
    }

    private const int LIMIT = 200;

    private readonly List<Snapshot> undo = new List<Snapshot>();
    private readonly List<Snapshot> redo = new List<Snapshot>();
    private Snapshot current;

    public bool CanUndo { get { return undo.Count > 0; } }
    public bool CanRedo { get { return redo.Count > 0; } }

    /// <summary>What Undo would undo, for the menu; null when there is nothing.</summary>
    public string UndoLabel { get { return CanUndo ? current != null ? current.label : null : null; } }
    public string RedoLabel { get { return CanRedo ? redo[redo.Count - 1].label : null; } }

    public int UndoCount { get { return undo.Count; } }

    /// <summary>
    /// Start a fresh history for a book that was just opened, so the baseline is
    /// the loaded file.
    /// </summary>
    public void Reset(PaperBookData data, List<string> selection, string label = "open")
    {
        undo.Clear();
        redo.Clear();
        current = Make(data, selection, label);
    }

    /// <summary>
    /// Record the current state as the result of a named edit. A push that
    /// changed nothing is dropped, so re-applying the same value does not litter
    /// the undo stack. Pushing clears redo: the path has branched.
    /// </summary>
    public void Push(PaperBookData data, List<string> selection, string label)
    {
        Snapshot next = Make(data, selection, label);
        if (current != null)
        {
            // An unchanged push updates only the stored selection and keeps redo intact.
            if (current.json == next.json) { current.selection = next.selection; return; }
            undo.Add(current);
            // Past 200 entries, the oldest snapshot is dropped.
            if (undo.Count > LIMIT) undo.RemoveAt(0);
        }
        current = next;
        redo.Clear();
    }

    /// <summary>Step back; returns the state to restore, or null at the start.</summary>
    public Snapshot Undo()
    {
        if (!CanUndo) return null;
        redo.Add(current);
        current = undo[undo.Count - 1];
        undo.RemoveAt(undo.Count - 1);
        return current;
    }

    public Snapshot Redo()
    {
        if (!CanRedo) return null;
        undo.Add(current);
        current = redo[redo.Count - 1];
        redo.RemoveAt(redo.Count - 1);
        return current;
    }

    private static Snapshot Make(PaperBookData data, List<string> selection, string label)
    {
        // The selection is copied, so later changes to the caller's list do not alter the
        // snapshot. A null selection is stored as an empty list.
        return new Snapshot { json = PaperJson.Serialize(data), selection = selection != null ? new List<string>(selection) : new List<string>(), label = label };
    }
}
