/*
 * Poster that can be pulled up to reveal EmporiumEntry's hidden window and pulled down to hide it
 * again. Clicks toggle it with a sound, while LoadStorePoster and SaveStorePoster move isPulled to
 * and from PlayerStore, loading without sound.
 */
using TMPro;
using UnityEngine;

public class StorePoster : MonoBehaviour, IClickable
{
    public static StorePoster Instance { get; private set; }

    public SpriteRenderer spriteRenderer;
    public Sprite normale;
    public Sprite normaleNoShadow;
    public Sprite pulled;
    public bool isPulled;

    void Awake()
    {
        //If there is an instance, and it's not me, delete myself
        if (Instance != null && Instance != this)
        {
            // Removes only this component, leaving the GameObject.
            Destroy(this);
        }
        else
        {
            Instance = this;
        }
    }

    public void OnClick()
    {
        if (isPulled == true)
        {
            PullDown();
        }
        else
        {
            PullUp();
        }        
    }

    public void PullDown(bool mute = false)
    {
        if (mute == false)
        {
            PaperUIManager.Instance.audioSourcePickup.Play();
        }
        
        // The plain sprite without a shadow is used until marketplace requests are unlocked.
        if (NetworkUpgrade.IsMarketplaceRequestsUnlocked() == false)
        {
            spriteRenderer.sprite = normaleNoShadow;
        }
        else
        {
            spriteRenderer.sprite = normale;
        }

        EmporiumEntry.Instance.hiddenWindow.rectTransform.gameObject.SetActive(false);
        isPulled = false;
    }

    public void PullUp(bool mute = false)
    {
        if (mute == false)
        {
            PaperUIManager.Instance.audioSourceDrop.Play();
        }
        
        spriteRenderer.sprite = pulled;
        EmporiumEntry.Instance.hiddenWindow.rectTransform.gameObject.SetActive(true);
        isPulled = true;
    }

    /// <summary>
    /// Uses the static Instance, so Awake must have run first; passing true keeps loading silent.
    /// </summary>
    public static void LoadStorePoster()
    {
        if (PlayerStore.Instance.storePosterIsPulled == true)
        {
            Instance.PullUp(true);
        }
        else
        {
            Instance.PullDown(true);
        }
    }

    public void SaveStorePoster()
    {
        // Copies the current state back into PlayerStore so LoadStorePoster can restore it.
        PlayerStore.Instance.storePosterIsPulled = isPulled;
    }

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
