/*
 * Shows one reputation perk as an icon chosen by the perk's threshold, and hands the perk to
 * ReputationUIManager's tooltip when the pointer enters.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PerkElement : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler {

    public Image image;
    StoreReputationPerk perk;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }


    public void SetLocked() {
        

    }

    public void SetUnlocked() {

    }


    /// <summary>
    /// Resets the tint to white, then picks the icon for the new perk.
    /// </summary>
    public void Init(StoreReputationPerk perk) {
        this.perk = perk;
        image.color = Color.white;
        SetIcon();
    }

    /// <summary>
    /// Thresholds are checked from the top down: 100 or more gives the star, 75 gives happy, 0
    /// gives smile, -50 gives sad, -99 gives angry, and -100 or below gives the skull. With no perk
    /// set, the sprite is left as it is.
    /// </summary>
    public void SetIcon() {
        if (perk != null) {
            if (perk.perkThreshold >= 100) {
                image.sprite = ReputationUIManager.Instance.spriteStar;
            } else if (perk.perkThreshold >= 50) {
                image.sprite = ReputationUIManager.Instance.spriteHappy;
            } else if (perk.perkThreshold >= 0) {
                image.sprite = ReputationUIManager.Instance.spriteSmile;
            } else if (perk.perkThreshold >= -50) {
                image.sprite = ReputationUIManager.Instance.spriteSad;
            } else if (perk.perkThreshold > -100) {
                image.sprite = ReputationUIManager.Instance.spriteAngry;
            } else {
                image.sprite = ReputationUIManager.Instance.spriteSkull;
            }

        }
    }


    /// <summary>
    /// Passes the stored perk, which is null if Init was never called.
    /// </summary>
    public void OnPointerEnter(PointerEventData eventData) {
            ReputationUIManager.Instance.UpdateToolTipContent(perk);
    }

    public void OnPointerExit(PointerEventData eventData) {
    }
}
