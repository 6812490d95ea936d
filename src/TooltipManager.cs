using TMPro;
using UnityEngine;


/// <summary> Manages the tooltip display </summary>
public class TooltipManager : MonoBehaviour {
    /// <summary> Singleton Instance of tooltip </summary>
    public static TooltipManager _instance;

    /// <summary> Reference to the textMesh tooltip text </summary>
    public TextMeshProUGUI content;
    
    private RectTransform rectTransform;
    private Canvas tooltipCanvas;

    /// <summary> Reference to the specific game object containing the tooltip ui </summary>
    public GameObject tooltipGameobject;
    private Transform tooltipHomeParent;
    private int tooltipHomeSiblingIndex;
    private Vector3 tooltipHomeScale;
    private Component tooltipOwner;
    
    private void Awake()
    {
        // The first instance wins, and a later one destroys its own GameObject.
        if (_instance != null && _instance != this) // if we already have an instance that's different to us
        {
            Destroy(gameObject);
        }
        else
        {
            _instance = this;
        }

        rectTransform = tooltipGameobject.GetComponent<RectTransform>();
        tooltipCanvas = tooltipGameobject.GetComponentInParent<Canvas>();
        // Home parent, sibling index and scale are recorded so the tooltip can return when there
        // is no dock root.
        tooltipHomeParent = tooltipGameobject.transform.parent;
        tooltipHomeSiblingIndex = tooltipGameobject.transform.GetSiblingIndex();
        tooltipHomeScale = tooltipGameobject.transform.localScale;
    }

    /// <summary>
    /// Keep tooltips above game windows by moving them under the dock root when there is one,
    /// otherwise back to their original parent. Returns whether the tooltip sits under the dock root.
    /// </summary>
    private bool EnsureTooltipLayer()
    {
        Transform tooltipTransform = tooltipGameobject.transform;
        RectTransform dockRoot = LetterboxManager.DockRoot;
        Transform preferredParent = dockRoot != null ? dockRoot : tooltipHomeParent;

        if (preferredParent != null && tooltipTransform.parent != preferredParent)
        {
            // World position is kept across the reparent, and z is zeroed to sit on the new
            // parent's plane.
            tooltipTransform.SetParent(preferredParent, true);

            Vector3 localPosition = tooltipTransform.localPosition;
            localPosition.z = 0f;
            tooltipTransform.localPosition = localPosition;

            if (preferredParent == tooltipHomeParent)
            {
                tooltipTransform.SetSiblingIndex(tooltipHomeSiblingIndex);
                tooltipTransform.localScale = tooltipHomeScale;
            }

            // Re-read because the new parent may sit under a different canvas.
            tooltipCanvas = tooltipGameobject.GetComponentInParent<Canvas>();
        }

        bool mappedToDock = dockRoot != null && tooltipTransform.parent == dockRoot;
        // Moved last on every call so it draws above siblings added later.
        tooltipTransform.SetAsLastSibling();

        return mappedToDock;
    }
    
    // setup method
    private void Start()
    {
        Cursor.visible = true;
    }

    // On Update if the tooltip is enabled we want it to follow our cursor position presumably
    private void Update()
    {
        if (tooltipGameobject.activeSelf)
        {
            if (IsOwnerGone()) {
                HideTooltip();
                return;
            }
            UpdateTooltipPosition();
        }
    }

    private bool IsOwnerGone()
    {
        // The object cast tests for a real null, so with no owner the tooltip never auto-hides.
        // The Unity null check below catches a destroyed owner.
        if ((object)tooltipOwner == null) return false;
        if (tooltipOwner == null) return true;
        if (!tooltipOwner.gameObject.activeInHierarchy) return true;
        Behaviour behaviour = tooltipOwner as Behaviour;
        // A disabled Behaviour counts as gone, while other components only count as gone through
        // an inactive GameObject.
        return behaviour != null && !behaviour.enabled;
    }
    
    /// <summary> Sets the tooltip to the message and lets it display.
    ///     The tooltip is left open until the matching owner hides it or the cursor exits the UI.</summary>
    public void SetAndShowTooltip(string message) {
        SetAndShowTooltip(message, null);
    }

    public void SetAndShowTooltip(string message, Component owner)
    {
        tooltipOwner = owner;
        tooltipGameobject.SetActive(true);
         
        content.text = message;
        // make sure width is no longer than 400
        float preferredWidth = content.GetPreferredValues(message).x > 240 ? 400 : 240;
        // Width snaps to two sizes: a preferred width up to 240 gives 240 and anything wider gives
        // 400, so 300 becomes 400.
        rectTransform.sizeDelta = new Vector2(preferredWidth, rectTransform.sizeDelta.y);

        // Placed at once so the first frame isn't drawn at the previous spot.
        UpdateTooltipPosition();
    }

    /// The tooltip will no longer display itself
    public void HideTooltip()
    {
        tooltipOwner = null;
        if (tooltipGameobject != null) {
            tooltipGameobject.SetActive(false);
        }
    }

    public void HideTooltip(Component owner)
    {
        // Ignored when another owner holds the tooltip. A null owner, or no current owner, always
        // hides it.
        if (owner != null && (object)tooltipOwner != null && !ReferenceEquals(tooltipOwner, owner)) return;
        HideTooltip();
    }

    /// Every frame we want the tooltip position to change on the mouse position
    public void UpdateTooltipPosition()
    {
        bool mappedToDock = EnsureTooltipLayer();
        // Converts rect size to screen pixels: the lossy scale under the dock root, else the
        // canvas scale factor, or 1 with no canvas.
        float scale = mappedToDock
            ? tooltipGameobject.transform.lossyScale.x
            : (tooltipCanvas != null ? tooltipCanvas.scaleFactor : 1f);
        // Under the dock root the bounds are the whole screen, otherwise the letterboxed game
        // area.
        Vector3 tooltipPlace = mappedToDock
            ? UIHelper.GetTooltipPositionScreenBounds(rectTransform.rect.width * scale,
                rectTransform.rect.height * scale)
            : UIHelper.GetTooltipPosition(rectTransform.rect.width * scale, rectTransform.rect.height * scale);
        tooltipPlace.z = tooltipGameobject.transform.position.z;
        tooltipGameobject.transform.position = tooltipPlace;
    }
}
