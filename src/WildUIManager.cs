/*
 * Drives the upgrade-network panel. OpenUI resets the detail view, and clicking an element fills
 * it from PlayerStore.Instance.networkUpgrade, storing its id in currentSelectedId.
 * OnUnlockClicked buys that stored upgrade, spending wild favor before cash, and then redraws the
 * same element. Update keeps the credit and favor counters current every frame. A single Instance
 * is kept per scene.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class WildUIManager : MonoBehaviour
{
    public GameObject panel;
    public TextMeshProUGUI title;
    public TextMeshProUGUI creditCount;
    public TextMeshProUGUI subtitle;
    public TextMeshProUGUI description;
    public TextMeshProUGUI cooldown;
    public TextMeshProUGUI cost;
    public Button unlockButton;
    public TextMeshProUGUI alreadyMessageTMP;
    public TextMeshProUGUI wildFavor;
    public static WildUIManager Instance { get; private set; }
    public string currentSelectedId;
    private void Awake()
    {
        if (Instance != null && Instance != this)
        {
            // Only the duplicate component is destroyed, not its GameObject.
            Destroy(this);
        }
        else
        {
            Instance = this;
        }
    }
    void Start()
    {

    }

    void Update()
    {
        creditCount.text = LocHelper.GetLocalizedUI("network_ui_available_credit", new object[] { PlayerStore.Instance.playerCash });
        // The appended TextMeshPro sprite tag draws an info icon after the favor text.
        wildFavor.text = LocHelper.GetLocalizedUI("network_ui_wild_favor", new object[] { PlayerStore.Instance.wildFavor }) + " <sprite name=\"info\" tint=1>";
    }

    public void OpenUI(bool debug=false)
    {
        title.text = "";
        subtitle.text = "";
        description.text = "";
        cooldown.text = "";
        cost.text = "";
        alreadyMessageTMP.text = "";
        unlockButton.gameObject.SetActive(false);
        currentSelectedId = "";
        panel.SetActive(true);
        // Opening the panel counts as browsing upgrades, so the day counter is reset to 0. Debug
        // opens skip only the analytics event.
        PlayerStore.Instance.daySinceLastBrowseUpgrade = 0;
        if (!debug) EmporiumAnalytics.TrackWildUIOpened();
    }

    /// <summary>
    /// The panel is not hidden here, since OnCloseButtonClicked does that. The tutorial flag is
    /// checked first, so the reminder client is dismissed only outside the tutorial. The button
    /// sound plays in every case.
    /// </summary>
    public void CloseUI()
    {
        if (TutorialUIManager.Instance.isIntroBrowsingUpgrade)
        {
            TutorialUIManager.Instance.isIntroBrowsingUpgrade = false;
            DialogUIManager.Instance.StartDialogue(StoreClientDialogList.WildNetworkContinue(), false);
        }
        else if (PlayerStore.Instance.currentClientInstance != null && PlayerStore.Instance.currentClientInstance.GetClientBlueprint().identifier.Equals("wild_upgrade_reminder"))
        {
            PlayerStore.Instance.DismissCurrentClient(false, true, true);
        }
        EmporiumAudioPlayer.Instance.audioButton1.Play();
    }

    public void OnCloseButtonClicked()
    {
        panel.SetActive(false);
    }

    public void OnElementClicked(string id)
    {
        EmporiumAudioPlayer.Instance.audioLampClick.Play();
        // The button is shown up front, and the visibility block at the end may hide it again.
        unlockButton.gameObject.SetActive(true);
        NetworkUpgrade element = PlayerStore.Instance.networkUpgrade[id];
        if (element != null)
        {
            title.text = element.GetLocalizedTitle();
            subtitle.text = element.GetLocalizedSubtitle();
            description.text = element.GetLocalizedDescription();
            // Cooldown text appears only when the upgrade has a cooldown duration and some
            // cooldown is still left.
            cooldown.text = ((element.cooldownDuration != 0 && element.cooldownCurrent != 0) ? LocHelper.GetLocalizedUI("network_ui_cooldown", new object[] { element.cooldownCurrent }) : "");
            cost.text = LocHelper.GetLocalizedUI("network_ui_cost", new object[] { element.GetCost() });
            currentSelectedId = id;
            if (!element.IsReady())
            {
                unlockButton.interactable = false;
            }
            else if (element.IsUnlocked())
            {
                unlockButton.interactable = false;
            }
            else if (element.GetCost() > PlayerStore.Instance.playerCash + PlayerStore.Instance.wildFavor)
            {
                unlockButton.interactable = false;
            }
            else
            {
                unlockButton.interactable = true;
            }
            // A repeatable upgrade that is already unlocked shows its already-bought message. A
            // locked one missing a prerequisite shows the prerequisite message. Either way the
            // button is hidden. A non-repeatable unlocked upgrade keeps a visible but disabled
            // button.
            if (element.isRepeatable && element.IsUnlocked())
            {
                alreadyMessageTMP.gameObject.SetActive(true);
                alreadyMessageTMP.text = element.GetLocalizedAlreadyBought();
                unlockButton.gameObject.SetActive(false);
            }
            else if (!element.IsUnlocked() && !element.IsHavePrerequisite())
            {
                alreadyMessageTMP.gameObject.SetActive(true);
                alreadyMessageTMP.text = LocHelper.GetLocalizedUI("network_ui_prerequisite", new object[] { element.GetMissingPrerequisite() });
                unlockButton.gameObject.SetActive(false);
            }
            else   
            {
                alreadyMessageTMP.gameObject.SetActive(false);
                unlockButton.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Affordability is not checked again here. It relies on OnElementClicked having disabled the
    /// button when the cost exceeds cash plus favor.
    /// </summary>
    public void OnUnlockClicked()
    {
        NetworkUpgrade element = PlayerStore.Instance.networkUpgrade[currentSelectedId];
        int cost = element.GetCost();
        int moneyLost = 0;
        if (PlayerStore.Instance.wildFavor >= cost)
        {
            PlayerStore.Instance.wildFavor -= cost;
        }
        else
        {
            // Example: cost 120 with favor 30 and cash 100 sets favor to 0 and cash to 10, and
            // reports 90 as moneyLost.
            int difference = cost - PlayerStore.Instance.wildFavor;
            PlayerStore.Instance.wildFavor = 0;
            PlayerStore.Instance.playerCash -= difference;
            moneyLost = difference;
        }
        RunStats.OnWildUpgradeBought(moneyLost);
        element.Unlock();
        EmporiumAnalytics.TrackWildUpgradePurchased(currentSelectedId);
        EmporiumAudioPlayer.Instance.PlayRegister();
        // Redraws the panel so the button and message reflect the unlocked state.
        OnElementClicked(currentSelectedId);
    }

    public List<NetworkElement> networkElements = new List<NetworkElement>();
}
