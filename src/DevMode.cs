/*
 * Keeps one shared instance, created lazily under a lock and switched on from creation, that can
 * raise a combat entity's accuracy and damage percentages to 200.
 */
using UnityEngine;

public class DevMode
{
    private static DevMode instance = null;
    private static readonly object padlock = new object();
    public bool isOn { get; set; }

    private DevMode()
    {
        isOn = true;
    }

    public static DevMode Instance
    {
        get
        {
            // The lock means that concurrent first reads still create only a single instance.
            lock (padlock)
            {
                if (instance == null)
                {
                    instance = new DevMode();
                }
                return instance;
            }
        }
    }

    public void DevModeBuffEntity(CombatEntity entity)
    {
        entity.accuracyPercentage = 200;
        entity.damagePercentage = 200;
    }

    public void DevModeAddItem()
    {
    }
}
