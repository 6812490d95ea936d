/// <summary>
/// Builds a shotgun receiver and fits a grip when isGrip is true, otherwise a stock; if no valid
/// slot is found, the part stays unattached.
/// </summary>
public class GunFactory
{
    public static GameItem Shotgun(bool isGrip = false)
    {
        GameItem gun = DirectoryMaster.Item("shotgun_receiver", true);
        if (isGrip)
        {
            GameItem gunGrip = DirectoryMaster.Item("shotgun_grip", true);
            gun.TryFindOneValidInventorySlot(gunGrip)?.TryAcceptOnce();
        }
        else
        {
            GameItem gunStock = DirectoryMaster.Item("shotgun_stock", true);
            gun.TryFindOneValidInventorySlot(gunStock)?.TryAcceptOnce();

        }
        return gun;
    }
}
