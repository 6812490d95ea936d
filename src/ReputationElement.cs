/*
 * Displays one faction's reputation as a title, a status, an exact value out of 200 and a vertical
 * bar. The bar is green for positive values and red otherwise. Init fills these from a
 * StoreReputation, then instantiates a marker for each perk, placed at the bar height of that
 * perk's threshold.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ReputationElement : MonoBehaviour
{
    public TextMeshProUGUI reputationTitle;
    public TextMeshProUGUI reputationStatus;
    public TextMeshProUGUI reputationNumber;
    public Image greenImage;
    public Image redImage;

    public const int BAR_HEIGHT = 262;


    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void UpdateBar(int value)
    {
        // Values outside -200 to 200 leave the bar unchanged.
        if (value > 200 || value < -200) return;

        
        // Zero uses the red bar, which gets zero height.
        if (value > 0)
        {
            redImage.gameObject.SetActive(false);
            greenImage.gameObject.SetActive(true);
            greenImage.rectTransform.sizeDelta = new Vector2(24, GetBarHeight(value));
        } else
        {
            greenImage.gameObject.SetActive(false);
            redImage.gameObject.SetActive(true);
            redImage.rectTransform.sizeDelta = new Vector2(24, GetBarHeight(-value));
        }
    }

    public float GetBarHeight(int value)
    {
        // Each 100 reputation points is 65.5 units of height. Example: 150 gives 98.25, and the
        // 200 maximum gives 131.
        return 65.5f * ((float)value / 100);
    }

    public void Init(StoreReputation storeReputation)
    {
        reputationTitle.text = storeReputation.factionDisplay;
        reputationTitle.color = MetaHelper.HexToColor(storeReputation.factionColor2, 1f);
        reputationStatus.text = StoreReputation.GetReputationStatus(storeReputation.GetReputation());
        // The exact reputation is shown to two decimals, while the bar and status use
        // GetReputation's value.
        reputationNumber.text = storeReputation.GetReputationExact().ToString("F2") + "/200";

        UpdateBar(storeReputation.GetReputation());

        foreach (StoreReputationPerk perk in storeReputation.perks)
        {
            GameObject temp = Instantiate(ReputationUIManager.Instance.reputationPerkPrefab, transform);
            PerkElement perkElement = temp.GetComponent<PerkElement>();
            perkElement.Init(perk);
            // Markers share the bar's height scale, so a perk with threshold 100 sits at 65.5
            // units, beside the point where the bar reaches it.
            perkElement.GetComponent<RectTransform>().anchoredPosition = new Vector2(-19, GetBarHeight(perk.perkThreshold));
        }

    }

    public void SetTitleColor()
    {

    }
}
