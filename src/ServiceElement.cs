/*
 * Binds a toggle row to one store service found by id in the player store. Init builds the title,
 * cost and toggle state. OnToggled writes the toggle back to the service's isUsing and refreshes
 * the end-of-day UI. Both methods find the service by a linear scan in which the last match wins.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ServiceElement : MonoBehaviour
{
    public TextMeshProUGUI titleTMP;
    public Toggle toggle;
    public TextMeshProUGUI costTMP;

    public string serviceID;

    

    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void OnToggled()
    {
        TutorialUIManager.Instance.DisableNightlyServiceTutorial();
        EmporiumAudioPlayer.Instance.audioButton1.Play();
        StoreService serviceToUpdate = null;

        foreach (StoreService service in PlayerStore.Instance.storeService)
        {
            if (serviceID.Equals(service.id))
            {
                serviceToUpdate = service;
            }
        }

        if (serviceToUpdate != null)
        {
            serviceToUpdate.isUsing = toggle.isOn;
        }

        EndOfDayUIManager.Instance.RefreshUI();
    }

    public void Init(string id)
    {
        serviceID = id;
        StoreService serviceToUpdate = null;

        foreach (StoreService service in PlayerStore.Instance.storeService)
        {
            if (id.Equals(service.id))
            {
                serviceToUpdate = service;
            }
        }

        if (serviceToUpdate != null)
        {
            // A locked service hides the whole row and leaves the toggle untouched.
            if (!serviceToUpdate.unlocked)
            {
                gameObject.SetActive(false);
                return;
            }

            gameObject.SetActive(true);

            titleTMP.text = serviceToUpdate.displayName;

            if (!string.IsNullOrEmpty(serviceToUpdate.tooltip))
            {
                // Appends a TextMeshPro link whose id is the tooltip text, drawn as the info
                // sprite after the name.
                titleTMP.text += " <link=\"" + serviceToUpdate.tooltip + "\"><sprite name=\"info\" tint=1></link>";
            }
            costTMP.text = LocHelper.GetLocalizedMechanic("mech_service_cost", serviceToUpdate.cost);

            toggle.interactable = true;

            // Mandatory services are forced on and cannot be switched off by the player.
            if (serviceToUpdate.isMandatory)
            {
                toggle.interactable = false;
                serviceToUpdate.isUsing = true;
            }

            toggle.isOn = serviceToUpdate.isUsing;

            // Checked last so it overrides the mandatory rule: the service is forced off, the
            // title becomes the cooldown text without the info link, and the end-of-day UI
            // refreshes because isUsing changed.
            if (serviceToUpdate.IsOnCooldown())
            {
                serviceToUpdate.isUsing = false;
                toggle.interactable = false;
                toggle.isOn = false;
                titleTMP.text = LocHelper.GetLocalizedMechanic("mech_service_cooldown", serviceToUpdate.displayName, serviceToUpdate.currentCooldown);
                EndOfDayUIManager.Instance.RefreshUI();
            }
        }
        else
        {
            Debug.Log("A ServiceElement contain a serviceID that's invalid");
        }
        
    }
}
