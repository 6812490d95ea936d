/*
 * Lets the player take up the shotgun to enter shooting mode, and click again to leave it. Static
 * helpers keep PlayerStore.isShootingUnlocked in step with gun-permit events, and each change of
 * that flag calls LoadShotgun to show or hide the store's shotgun object.
 */
using UnityEngine;

public class Shotgun : TooltipInterface, IHoldClickable
{
    public float HoldDuration => 0.4f;

    /// <summary>
    /// A hold is required only when pickup would succeed; while in shooting mode a plain click
    /// exits.
    /// </summary>
    public bool ShouldRequireHold()
    {
        return CanPickup() && !StoreUIManager.Instance.isShootingMode;
    }

    public override string GetTooltip()
    {
        if (CanPickup())
        {
            return LocHelper.GetLocalizedMechanic("shotgun_equip");
        }
        else
        {
           return LocHelper.GetLocalizedMechanic("shotgun_cant_equip");
        }
    }

    public override bool IsTooltipEnabled()
    {
        return true;
    }

    /// <summary>
    /// With no current client, pickup is refused outright.
    /// </summary>
    public bool CanPickup()
    {
        if (PlayerStore.Instance.currentClientInstance == null)
        {
            return false;
        }

        // forceShootable waives the arrestable and dismissable checks, but isSecurity and
        // nonShootable still block even a forced client.
        if (!PlayerStore.Instance.currentClientInstance.GetClientBlueprint().arrestable && !PlayerStore.Instance.currentClientInstance.GetClientBlueprint().forceShootable)
        {
            return false;
        }

        if (!PlayerStore.Instance.currentClientInstance.GetClientBlueprint().dismissable && !PlayerStore.Instance.currentClientInstance.GetClientBlueprint().forceShootable)
        {
            return false;
        }

        if (PlayerStore.Instance.currentClientInstance.GetClientBlueprint().isSecurity)
        {
            return false;
        }

        if (PlayerStore.Instance.currentClientInstance.GetClientBlueprint().nonShootable)
        {
            return false;
        }

        // An arrest or shootout already under way, or an offered threat in bargaining, also blocks
        // pickup.
        if (PlayerStore.Instance.isClientBeingArrested)
        {
            return false;
        }

        if (PlayerStore.Instance.isHandlingShootout)
        {
            return false;
        }

        if (BargainUIManager.Instance != null && BargainUIManager.Instance.ThreatenOffered)
        {
            return false;
        }

        return true;
    }

    public void OnClick()
    {
        // The click toggles the mode: while shooting it only exits, whether or not pickup is
        // allowed.
        if (StoreUIManager.Instance.isShootingMode)
        {
            StoreUIManager.Instance.ExitShootingMode();
            return; // ensure no other stuff runs
        }

        if (!CanPickup())
        {
            return;
        }

        StoreUIManager.Instance.EnterShootingMode();
    }

    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Visibility follows isShootingUnlocked alone.
    /// </summary>
    public static void LoadShotgun()
    {
        if (PlayerStore.Instance.isShootingUnlocked)
        {
            StoreUIManager.Instance.shotgun.SetActive(true);
        }
        else
        {
            StoreUIManager.Instance.shotgun.SetActive(false);
        }
    }

    /// <summary>
    /// Runs only on first unlock; isAugIntroduced set here is what later lets ReturnIfLost give the
    /// gun back.
    /// </summary>
    public static void Unlock()
    {
        if (PlayerStore.Instance.isShootingUnlocked)
        {
            return;
        }

        AudioManager.Instance.Play2("shotgun_pump");
        PlayerStore.Instance.augPresence = 15;
        PlayerStore.Instance.isAugIntroduced = true;
        PlayerStore.Instance.isShootingUnlocked = true;
        LoadShotgun();
    }

    /// <summary>
    /// No guard here; OnGunPermitIRevoked checks first, so the pump sound plays only when a gun is
    /// actually taken.
    /// </summary>
    public static void LockShotgun()
    {
        AudioManager.Instance.Play2("shotgun_pump");
        PlayerStore.Instance.isShootingUnlocked = false;
        LoadShotgun();
    }

    public static void OnGunPermitIRevoked()
    {
        if (!PlayerStore.Instance.isShootingUnlocked)
        {
            return;
        }

        LockShotgun();
    }

    public static void OnGunPermitIGranted()
    {
        ReturnIfLost();
    }

    /// <summary>
    /// Restores the gun only if it is missing and was introduced before; anything but true for
    /// isAugIntroduced stops it.
    /// </summary>
    public static void ReturnIfLost()
    {
        if (PlayerStore.Instance.isShootingUnlocked)
        {
            return;
        }

        if (PlayerStore.Instance.isAugIntroduced is not true)
        {
            return;
        }

        AudioManager.Instance.Play2("shotgun_pump");
        PlayerStore.Instance.isShootingUnlocked = true;
        LoadShotgun();
    }

    // Only use these for manual strike, protection racket etc
    public static void ReturnIfLostWithPermit()
    {
        if (PermitHelper.IsGunPermitI())
        {
            ReturnIfLost();
        }
    }

    /// <summary>
    /// True only when the gun is held, the permit is held and security reputation is below zero.
    /// </summary>
    public static bool WouldPermitRevocationTakeGun()
    {
        if (!PlayerStore.Instance.isShootingUnlocked)
        {
            return false;
        }

        if (!PermitHelper.IsGunPermitI())
        {
            return false;
        }

        if (StoreReputation.GetSecReputation() >= 0)
        {
            return false;
        }

        return true;
    }
}
