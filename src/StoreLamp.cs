using UnityEngine;

/// <summary>
/// A click toggles the lamp on and off. Four rapid clicks break it.
/// </summary>
public class StoreLamp : MonoBehaviour, IClickable
{
    public GameObject light;
    public GameObject low;
    public GameObject high;

    /// <summary>
    /// 0 is off, 1 is on.
    /// </summary>
    int currentState = 0;
    int clickCount = 0;
    bool isBroken = false;

    private float clickCooldownTimer = 0f;
    private const float clickCooldownInterval = 0.25f; // Adjust this to control click count decrease rate

    public void OnClick()
    {
        // A broken lamp ignores clicks from then on, and nothing here resets isBroken.
        if (isBroken == true)
            return;

        // Update lowers clickCount by one every 0.25 s, so reaching 4 needs clicks faster than
        // that decay. The breaking click plays the snap sound instead of the click.
        clickCount++;

        // Break the lamp if clicked more than 3 times within a certain time frame
        if (clickCount >= 4)
        {
            BreakLamp();
            clickCount = 0;
            return;
        }
        else
        {
            if (currentState == 0)
            {
                currentState = 1;
                light.SetActive(true);
                low.SetActive(true);
                high.SetActive(false);
            }
            else
            {
                TurnOffLamp();
            }
        }

        EmporiumAudioPlayer.Instance.audioLampClick.Play();
    }

    /// <summary>
    /// The off state shows "high" and hides "light" and "low".
    /// </summary>
    public void TurnOffLamp()
    {
        light.SetActive(false);
        low.SetActive(false);
        high.SetActive(true);
        currentState = 0;
    }

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // Decrease clickCount over time
        if (clickCooldownTimer > 0)
        {
            clickCooldownTimer -= Time.deltaTime;
        }
        else
        {
            if (clickCount > 0)
            {
                clickCount--;
                clickCooldownTimer = clickCooldownInterval; // Reset the cooldown timer
            }
        }
    }

    public void BreakLamp()
    {
        EmporiumAudioPlayer.Instance.audioLampSnap.Play();
        isBroken = true;
        TurnOffLamp();
        // A broken lamp hides all three objects, unlike the plain off state.
        high.SetActive(false);
    }
}
