/*
 * Front door that leads out of the store for the night. The tooltip explains why leaving is
 * refused, and OnClick applies matching conditions before Clicked hands over to either a
 * go-outside confirmation or the after-hours response.
 */
using UnityEngine;

public class StoreDoor : TooltipInterface, IClickable
{
    Interactable interactable;

    /// <summary>
    /// Order matters: serious wounds win over everything, then closed with no visits left, then the
    /// agoraphobia rest, then a crackdown event, and last the store state.
    /// </summary>
    public override string GetTooltip()
    {
        if (HealthData.IsSeriouslyWounded())
        {
            return LocHelper.GetLocalizedInteractable("door_wounded");
        }

        if (PlayerStore.Instance.storeState == PlayerStore.StoreState.CLOSED && PlayerStore.Instance.visitLeftTonight == 0)
        {
            return LocHelper.GetLocalizedInteractable("door_too_late");
        }
        else if (StartingPerkContent.IsAgoraphobiaResting())
        {
            int restNightsLeft = StartingPerkContent.GetAgoraphobiaRestNightsLeft();

            // Example: 3 nights left uses the counted message with 3; with 1 night left the
            // last-night message is used.
            if (restNightsLeft > 1)
            {
                return LocHelper.GetLocalizedInteractable("door_agoraphobia_rest", restNightsLeft);
            }

            return LocHelper.GetLocalizedInteractable("door_agoraphobia_rest_last");
        }
        else if (StoreStation.Instance.storeEventManager.IsEventActive("crackdown"))
        {
            return LocHelper.GetLocalizedInteractable("door_crackdown");
        }
        else
        {
            if (PlayerStore.Instance.storeState != PlayerStore.StoreState.CLOSED)
            {
                return LocHelper.GetLocalizedInteractable("door_day_not_over");;
            }
            else
            {
                return LocHelper.GetLocalizedInteractable("door_leave_store");
            }
        }
    }

    public override bool IsTooltipEnabled()
    {
        return true;
    }

    public void OnClick()
    {
        if (TutorialUIManager.Instance != null)
        {
            TutorialUIManager.Instance.OnStoreDoorClicked();
        }

        // devMode skips every condition below.
        if (PlayerStore.Instance.devMode)
        {
            Clicked();
            return;
        }

        // Only open the door when it makes sense
        if (!HealthData.IsSeriouslyWounded()
            && !StoreStation.Instance.storeEventManager.IsEventActive("crackdown")
            && !StartingPerkContent.IsAgoraphobiaResting()
            && PlayerStore.Instance.isAfterhoursIntroduced
            && PlayerStore.Instance.storeState == PlayerStore.StoreState.CLOSED
            && PlayerStore.Instance.visitLeftTonight > 0)
        {
            Clicked();
        }
    }

    public void Clicked()
    {
        // Relies on interactable being set in Awake; a GameObject without an Interactable fails
        // here.
        interactable.OnDeselected();

        if (MapUIManager.Instance.IsShowingGoOutsideConfirm())
        {
            MapUIManager.Instance.OpenGoOutsideConfirm();
        }
        else
        {
            StoreResponse.ShowAfterhourResponse();
        }
    }

    public void Awake()
    {
        interactable = GetComponent<Interactable>();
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
