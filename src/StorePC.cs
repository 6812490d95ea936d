/*
 * Store computer that toggles the PC UI on click and shows an envelope and a dot as request
 * notices.
 */
using UnityEngine;

public class StorePC : TooltipInterface, IClickable
{
    /// <summary>
    /// 0 hides both objects, 1 shows the envelope, 2 adds the dot; other values are stored without
    /// changing either object.
    /// </summary>
    public int state = 0;
    public GameObject letter;
    public GameObject dot;

    public override string GetTooltip()
    {
        return LocHelper.GetLocalizedUI("inte_pc");
    }

    public override bool IsTooltipEnabled()
    {
        return true;
    }

    public void OnClick()
    {
        PCUIManager.Instance.ToggleUI();

        // Opening or closing the PC clears the dot but keeps the envelope.
        if (state == 2)
        {
            SetState(1);
        }
    }

    public void RefreshState()
    {
        if (PlayerStore.Instance.storeRequests.Count == 0)
        {
            SetState(0);
        }
        else
        {
            // Shows the envelope without changing state or the dot.
            letter.SetActive(true);
        }
    }

    public void SetState (int newState)
    {
        state = newState;

        if (state == 0)
        {
            letter.SetActive(false);
            dot.SetActive(false);
        }
        else if (state == 1)
        {
            letter.SetActive(true);
            dot.SetActive(false);
        }
        else if (state == 2)
        {
            letter.SetActive(true);
            dot.SetActive(true);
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
