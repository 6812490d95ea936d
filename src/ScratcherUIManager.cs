/*
 * Drives the scratch-card screen for one GameItem at a time. OpenUI stores the item and lets
 * ScratcherHelper adjust it. It then resets the three ScratchInput slots, gives each the texture
 * for its SCRATCHER_SYMBOLn tag, and re-reveals slots whose SCRATCHER_STATEn tag is 1. Finished
 * scratches are written back through ScratcherHelper, and a turn button swaps between the back
 * face and the slots.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ScratcherUIManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first Awake; a later copy removes its own component and leaves this unchanged.
    /// </summary>
    public static ScratcherUIManager Instance { get; private set; }

    public GameObject ui;
    public GameObject back;

    /// <summary>
    /// Read by SetPrizeSprite, LoadScratch and OnScratchComplete, and cleared by CloseUI, so those
    /// methods need OpenUI to have run first.
    /// </summary>
    public GameItem currentActiveScratcherItem;
    
    public List<ScratchInput> scratchInputs; // Drag the 3 scratch inputs here in the inspector
    public List<Texture2D> symbolTextures; // Drag all the symbol textures here in the inspector, must be alligned with the respective luck levels

    
    private void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(this);
            return;
        }
        Instance = this;
    }

    private void Start() { }
    private void Update() { }
    
    
    public void OpenUI(GameItem gameItem) 
    {
        ui.SetActive(true);

        // Stored before the calls below because SetPrizeSprite and LoadScratch read the item
        // through this field.
        currentActiveScratcherItem = gameItem;
        
        PaperUIManager.Instance.audioSourcePickup.Play();
        LotteryHelper.UpdateScratchRadius();
        // Runs before the symbol tags are read, so the textures show whatever symbols it leaves on
        // the item.
        ScratcherHelper.TryRerollForBetterLuck(gameItem);
        // Reset must come before LoadScratch, or it would cover again the slots that LoadScratch
        // reveals.
        Reset();
        SetPrizeSprite();
        LoadScratch();
        
        // OpenUI always starts on the front face, whatever side was showing when the UI last
        // closed.
        back.SetActive(false);
        foreach (var ip in scratchInputs)
        {
            ip.gameObject.SetActive(true);
        }
    }
    
    public void CloseUI()
    {
        ui.SetActive(false);
        PaperUIManager.Instance.audioSourceDrop.Play();
        currentActiveScratcherItem = null;
        ScratchInput.isScratching = false;
    }

    public void OnScratchComplete(int slot)
    {
        ScratcherHelper.MarkSymbolScratched(currentActiveScratcherItem, slot);
    }
    
    public void Reset()
    {
        foreach (var ip in scratchInputs)
        {
            ip.ResetScratch();
        }
    }

    public void SetPrizeSprite()
    {
        // Slot i uses scratchInputs[i-1], and the tag value is 1-based: a symbol of 1 picks
        // symbolTextures[0], so 0 or a value beyond the texture count throws.
        for (int i = 1; i <= 3; i++)
        {
            var symbol = currentActiveScratcherItem.GetTagReadonly($"SCRATCHER_SYMBOL{i}").GetInt();
            scratchInputs[i-1].SetTexture(symbolTextures[symbol - 1]);
        }
    }

    public void LoadScratch()
    {
        for (int i = 1; i <= 3; i++)
        {
            var state = currentActiveScratcherItem.GetTagReadonly($"SCRATCHER_STATE{i}");
            // Only the value 1 counts as scratched; any other value leaves the slot covered as
            // Reset left it.
            if (state.GetInt() == 1)
            {
                scratchInputs[i-1].RevealAll();
            }
        }
    }

    // UI Button In Scratcher world space
    public void OnTurnButtonClicked()
    {
        // The two faces never show together: showing the back hides all three inputs, and hiding
        // it shows them again.
        if (back.activeSelf)
        {
            back.SetActive(false);
            PaperUIManager.Instance.audioSourceDrop.Play();
            foreach (var ip in scratchInputs)
            {
                ip.gameObject.SetActive(true);
            }
        }
        else
        {
            back.SetActive(true);
            PaperUIManager.Instance.audioSourceDrop.Play();
            foreach (var ip in scratchInputs)
            {
                ip.gameObject.SetActive(false);
            }
        }
    }
}
