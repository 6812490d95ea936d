/*
 * Shows or hides the `negociationTarget` object based on the current selection kept in
 * `RTSController`. The static checks look only at element 0 of `selectedObjects` or
 * `previousSelectedObjects`, and they count an object as the tool when it carries either a
 * `NegociationElement` or a `NotebookElement`. `OnSelected` and `OnDeselected` run that check
 * against the current selection and then toggle the target. The getters hand back the components
 * for callers that already know what is selected.
 */
using QFSW.QC;
using QFSW.QC.Actions;
using Unity.Mathematics;
using UnityEngine;

public class EmporiumRTSController : MonoBehaviour
{
    public GameObject negociationTarget;


    public static EmporiumRTSController Instance { get; private set; }

    /// <summary>
    /// A second copy destroys only this component, not its GameObject, and returns before it can
    /// replace `Instance`.
    /// </summary>
    private void Awake()
    {
        // Ensure only one instance exists
        if (Instance != null && Instance != this)
        {
            Object.Destroy(this);
            return;
        }

        Instance = this;
    }


    public void OnInvestigationToolSelected()
    {
        negociationTarget.gameObject.SetActive(true);
    }

    public void OnInvestigationToolUnselected()
    {
        negociationTarget.gameObject.SetActive(false);
    }


    /// <summary>
    /// Shows the target only when the first selected object is a negotiation or notebook element;
    /// for any other selection the target is left unchanged.
    /// </summary>
    public void OnSelected()
    {
        if (IsNegociationToolSelected())
        {
            OnInvestigationToolSelected();
        }

    }

    /// <summary>
    /// Hides the target only when the current first selection is not a tool, so moving from one
    /// negotiation element to another keeps it visible.
    /// </summary>
    public void OnDeselected()
    {
        if (!IsNegociationToolSelected())
        {
            OnInvestigationToolUnselected();
        }

    }


    void Start()
    {

    }


    void Update()
    {

    }


    /// <summary>
    /// A null list, an empty list or a null first entry all give false before any component lookup.
    /// </summary>
    public static bool IsNegociationToolSelected()
    {
        if (RTSController.selectedObjects == null || RTSController.selectedObjects.Count == 0 || RTSController.selectedObjects[0] == null)
        {
            return false;
        }

        if (RTSController.selectedObjects[0].TryGetComponent<NegociationElement>(out var negociation))
        {
            return true;
        }

        if (RTSController.selectedObjects[0].TryGetComponent<NotebookElement>(out var notebook))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Checks only `Count` before it reads element 0, so a non-empty list with a null first entry
    /// is not screened here.
    /// </summary>
    public static bool IsNegociationToolPreviouslySelected()
    {
        if (RTSController.previousSelectedObjects.Count == 0)
        {
            return false;
        }
        if (RTSController.previousSelectedObjects[0].TryGetComponent<NegociationElement>(out var negociation))
        {
            return true;
        }

        if (RTSController.previousSelectedObjects[0].TryGetComponent<NotebookElement>(out var notebook))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Returns null when the first selected object has only a `NotebookElement` or neither
    /// component; element 0 is read without a count check.
    /// </summary>
    public static NegociationElement GetNegociationElement()
    {
        if (RTSController.selectedObjects[0].TryGetComponent<NegociationElement>(out var negociation))
        {
            return negociation;
        }

        return null;
    }

    public static NegociationElement GetNegociationElementPrevious()
    {
        if (RTSController.previousSelectedObjects[0].TryGetComponent<NegociationElement>(out var negociation))
        {
            return negociation;
        }

        return null;
    }

    public static NotebookElement GetNotebookElementPrevious()
    {
        if (RTSController.previousSelectedObjects[0].TryGetComponent<NotebookElement>(out var notebook))
        {
            return notebook;
        }
        return null;
    }


}
