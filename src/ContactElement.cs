/*
 * Fills a contact row with a phone client's name and state from the player store. On quick dial it
 * opens the phone UI and calls the stored number, which OnInit sets.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ContactElement : MonoBehaviour
{
    public TextMeshProUGUI titleTMP;
    public TextMeshProUGUI statusTMP;

    public long number; 

    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void OnQuickDial()
    {
        PhoneUIManager.Instance.OpenUI();
        PhoneUIManager.Instance.AutoCall(number);
    }

    public void OnInit(long targetNumber)
    {
        number = targetNumber;

        // Turns off keyboard and controller navigation on the row's first Button, even one on an
        // inactive child.
        Button button = gameObject.GetComponentInChildren<Button>(true);
        if (button != null)
        {
            Navigation nav = button.navigation;
            nav.mode = Navigation.Mode.None;
            button.navigation = nav;
        }

        StorePhoneClient result;
        if (PlayerStore.Instance.PhoneClientDict.TryGetValue(targetNumber, out result))
        {
            titleTMP.text = result.GetLocalizedDisplayName();
            StorePhoneClient client = PlayerStore.Instance.PhoneClientDict[targetNumber];
            if (client.phoneState == StorePhoneClient.PhoneState.Regular)
            {
                statusTMP.text = LocHelper.GetLocalizedMechanic("mech_contact_ready");
            }
            else if (client.phoneState == StorePhoneClient.PhoneState.Cooldown)
            {
                // Uses the singular text for exactly one remaining cooldown and the plural one
                // otherwise: 1 picks the _1 key, 3 picks the _n key.
                string key = client.currentCooldown == 1
                    ? "mech_contact_cooldown_1"
                    : "mech_contact_cooldown_n";
                statusTMP.text = LocHelper.GetLocalizedMechanic(key, client.currentCooldown);
            }
            else
            {
                statusTMP.text = LocHelper.GetLocalizedMechanic("mech_contact_unknown");
            }
        }
        else
        {
            // A number with no client in the store shows the unknown text in both the title and
            // the status.
            titleTMP.text = LocHelper.GetLocalizedMechanic("mech_contact_unknown");
            statusTMP.text = LocHelper.GetLocalizedMechanic("mech_contact_unknown");
        }
    }
}
