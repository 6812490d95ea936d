/*
 * Shows one store request with its faction colour, item count, duration and rewards, and fills the
 * request when its accept button is clicked. Init must run first, since OnClick acts on the
 * request it stores. After filling, the PC UI manager is told of the change and the store PC
 * refreshes its state.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class StoreRequestElement : MonoBehaviour
{
    public TextMeshProUGUI title;
    public TextMeshProUGUI description;
    public TextMeshProUGUI duration;
    public TextMeshProUGUI reward;
    public TextMeshProUGUI faction;
    public TextMeshProUGUI requestedItem;
    public TextMeshProUGUI requester;

    public Button acceptButton;

    public StoreRequest storeRequest;

    public Image image;

    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void Init(StoreRequest request)
    {
        title.text = request.title;
        faction.text = StoreReputation.GetFactionNameByID(request.factionId);
        description.text = request.description;
        requester.text = LocHelper.GetLocalizedMechanic("mech_request_from", request.requesterName);
        // Custom requests show their own item text; the others turn the required item id into a
        // display name.
        if (request.useCustomItemName)
        {
            requestedItem.text = request.requiredItemCount.ToString() + " " + request.requestedItem;
        } else
        {
            requestedItem.text = request.requiredItemCount.ToString() + " " + GeneralHelper.GetDisplayNameFromID(request.requiredItem);
        }
        
        image.color = MetaHelper.HexToColor(StoreReputation.GetFactionColorByID(request.factionId), 1);
        // Singular text for a one-unit duration and plural text otherwise; both are given the
        // number.
        duration.text = request.duration == 1
            ? LocHelper.GetLocalizedMechanic("mech_request_duration_1", request.duration)
            : LocHelper.GetLocalizedMechanic("mech_request_duration_n", request.duration);

        // Build reward string
        reward.text = "";
        // Each non-zero reward adds its own localized part, so a request with neither reward
        // leaves the text empty.
        if (request.creditReward != 0)
            reward.text += LocHelper.GetLocalizedMechanic("mech_request_reward_credits", request.creditReward);
        if (request.reputationReward != 0)
            reward.text += LocHelper.GetLocalizedMechanic("mech_request_reward_rep", request.reputationReward, request.GetFactionDisplayName());

        // Enabled only if the request could be filled when the row was built; it is not checked
        // again afterwards.
        acceptButton.interactable = request.CanFillRequest();
        storeRequest = request;
    }

    public void OnClick()
    {
        Debug.Log("Element Clicked");
        storeRequest.FillRequest();
        PCUIManager.Instance.OnChange();
        
        PCUIManager.Instance.storePC.RefreshState();
    }
}
