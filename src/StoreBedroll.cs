using UnityEngine;

public class StoreBedroll : TooltipInterface, IClickable
{
    /// <summary>
    /// The tooltip says whether sleeping is possible. CLOSED allows it, OPEN gets its own refusal,
    /// and every other state gets the generic refusal.
    /// </summary>
    public override string GetTooltip()
    {
        if (PlayerStore.Instance.storeState == PlayerStore.StoreState.CLOSED)
        {
            return LocHelper.GetLocalizedUI("inte_sleep_normal");
        }
        else if (PlayerStore.Instance.storeState == PlayerStore.StoreState.OPEN)
        {
            return LocHelper.GetLocalizedUI("inte_sleep_cant_open");
        }
        else
        {
            return LocHelper.GetLocalizedUI("inte_sleep_cant");
        }
    }

    public override bool IsTooltipEnabled()
    {
        return true;
    }

    public void OnClick()
    {
        // Sleeping only works when CLOSED. Clicks in any other state do nothing, not even a sound.
        if (PlayerStore.Instance.storeState == PlayerStore.StoreState.CLOSED)
        {
            PaperUIManager.Instance.CloseAllPaperUIForSleep();
            EndOfDayUIManager.Instance.OpenUI();
            EmporiumAudioPlayer.Instance.audioBedroll.Play();
            TutorialUIManager.Instance.OnSleep();
            
        }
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
