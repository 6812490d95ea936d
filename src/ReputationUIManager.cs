/*
 * Drives the reputation screen and a timed notifier popup through one shared instance. Opening the
 * panel clears the perk detail texts, refreshes reputation data, rebuilds one element per store
 * reputation under the layout, then informs the tutorial. Each frame, Update moves the visible
 * tooltip and counts the notifier timer down, hiding the notifier once it reaches zero. Both
 * notify methods show the notifier and restart that timer from GetNotifierDuration.
 */
using TMPro;
using UnityEngine;

public class ReputationUIManager : MonoBehaviour
{
    public GameObject uiPanel;
    public GameObject layout;
    public GameObject reputationPrefab;
    public GameObject reputationPerkPrefab;
    public GameObject reputationTooltip;
    public RectTransform reputationTooltipRectTransform;

    public TextMeshProUGUI perkTitle;
    public TextMeshProUGUI perkStatus;
    public TextMeshProUGUI perkProgress;
    public TextMeshProUGUI perkdescription;
    public TextMeshProUGUI perkFlavorText;

    public GameObject reputationNotifier;
    public TextMeshProUGUI reputationNotifierTMP;
    public UnityEngine.UI.Image reputationNotifierImage;
    /// <summary>
    /// Seconds left before Update hides the notifier; each notify call resets it.
    /// </summary>
    public float notifierTimer;
    public float notifierTimerDelay = 3f;
    public const float NOTIFIER_SECONDS = 3f;
    public const float NOTIFIER_MANUAL_ADVANCE_BONUS = 3f;

    public static ReputationUIManager Instance { get; private set; }

    private void Awake()
    {
        if (Instance != null && Instance != this)
        {
            // Destroy(this) removes only this component, not its GameObject, so the first instance
            // stays the one Instance points to.
            Destroy(this);
        }
        else
        {
            Instance = this;
        }
    }
    private static float GetNotifierDuration()
    {
        // The flag is true when options exist and auto-advance is off: that gives 3 + 3 = 6
        // seconds, otherwise 3.
        bool autoNext = EmporiumOption.Instance != null && !EmporiumOption.Instance.autoNextDialog;

        return NOTIFIER_SECONDS + (autoNext ? NOTIFIER_MANUAL_ADVANCE_BONUS : 0f);
    }
    void Start()
    {
    }

    void Update()
    {
        UpdateTooltipPosition();
        // Once the timer drops to zero or below, the notifier is hidden again on every frame until
        // a notify call restarts it.
        if (notifierTimer > 0)
        {
            notifierTimer -= Time.deltaTime;
        }
        else
        {
            reputationNotifier.SetActive(false);
        }
    }
    public void OpenUI()
    {
        perkTitle.text = "";
        perkStatus.text = "";
        perkProgress.text = "";
        perkdescription.text = "";
        perkFlavorText.text = "";
        EmporiumAudioPlayer.Instance.Play();
        uiPanel.SetActive(true);
        StoreReputation.UpdateReputation();
        // Earlier elements are removed before rebuilding, so opening the panel again does not
        // stack duplicates.
        for (int i = layout.transform.childCount - 1; i >= 0; i--)
        {
            Destroy(layout.transform.GetChild(i).gameObject);
        }
        foreach (StoreReputation storeReputation in PlayerStore.Instance.storeReputations)
        {
            GameObject repObj = Instantiate(reputationPrefab, layout.transform);
            repObj.GetComponent<ReputationElement>().Init(storeReputation);
        }
        TutorialUIManager.Instance.OnReputationTutorialOpened();

    }

    public void CloseUI()
    {
        EmporiumAudioPlayer.Instance.Play();
        uiPanel.SetActive(false);
        reputationTooltip.SetActive(false);
    }

    public void ToggleUI()
    {
        if (uiPanel.activeSelf)
        {
            CloseUI();
        }
        else
        {
            OpenUI();
        }
    }

    void UpdateTooltipPosition()
    {
        // The tooltip is only repositioned while it is visible.
        if (!reputationTooltip.activeSelf) { return; }
        //get the size of the ui element
        var rt = reputationTooltipRectTransform;
        float width = rt.rect.width;
        float height = rt.rect.height;
        // UIHelper gets the tooltip's own rect size and two offsets of 10 to compute the
        // placement.
        Vector3 pos = UIHelper.GetTooltipPosition(width, height, 10f, 10f);
        pos.z = reputationTooltip.transform.position.z; // Preserve the original z position
        reputationTooltip.transform.position = pos;
    }

    public void UpdateToolTipContent(StoreReputationPerk perk)
    {

        // Title reads name, active or inactive label, then threshold over 200, e.g. threshold 50
        // ends in "50/200"; status and progress texts stay as OpenUI left them.
        perkTitle.text = perk.GetLocalizedPerkName();
        if (perk.isUnlocked || perk.isAlwaysActive)
        {
            perkTitle.text += " " + LocHelper.GetLocalizedUI("ui_rep_active") + " ";
        }
        else
        {
            perkTitle.text += " " + LocHelper.GetLocalizedUI("ui_rep_inactive") + " ";
        }
        perkTitle.text += perk.perkThreshold + "/200";
        perkdescription.text = perk.GetLocalizedDescription();
        perkFlavorText.text = LocHelper.WrapInLocalizedQuotes(perk.GetLocalizedFlavorText());

    }

    public void NotifyReputation(string factionId, int value)
    {
        reputationNotifier.SetActive(true);
        notifierTimer = GetNotifierDuration();
        // Any value of zero or below takes the "lost" message.
        string message = value > 0 ? LocHelper.GetLocalizedUI("ui_rep_gained", StoreReputation.GetFactionNameByID(factionId)) : LocHelper.GetLocalizedUI("ui_rep_lost", StoreReputation.GetFactionNameByID(factionId));
        reputationNotifierTMP.text = message;
    }
    public void Notify(string message, string color = "default")
    {
        reputationNotifier.SetActive(true);
        notifierTimer = GetNotifierDuration();

        // The sprite key is the color plus "p", so the default gives "defaultp"; NotifyReputation
        // leaves whatever sprite was last set here.
        reputationNotifierImage.sprite = StoreUIManager.Instance.dialogBubbleList.GetSprite(color + "p");
        reputationNotifierTMP.text = message;
    }

    public Sprite spriteStar;
    public Sprite spriteHappy;
    public Sprite spriteSmile;
    public Sprite spriteSad;
    public Sprite spriteAngry;
    public Sprite spriteSkull;
}
