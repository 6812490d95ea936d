using System.Collections.Generic;

public class Hireling
{
    public string id;
    public string displayName;
    public string spriteId = "default";
    public int health; // current health
    public int maxHealth; // current max health
    public int courage; // willingness to start combat

    public int baseCost = 50;

    public List<HirelingTrait> traits;

    public string assignedLocationId;

    public HirelingState state;
    public HirelingStatus status;
    public enum HirelingState {
        Normal,
        Combat
    }

    public enum HirelingStatus {
        Available,
        OnExpedition,
        Injured,
        Complete
    }

    public enum HirelingTrait {
        Fighter,
        Coward,
        Survivor,
        Murderous, // more murder
        Butcher, // more gore
        Addict, // steals consumables
        Antisocial, // steals hireling items
        Lucky, // chance for better loot
        Junker, // keeps junk loot over good loot
        TreasureHunter,
        Friendly // less likely to steal items
    }

    /// <summary>
    /// True when traits holds the given trait; traits must be non-null.
    /// </summary>
    public bool IsPerk(HirelingTrait trait) {
        return traits.Contains(trait);
    }

    // hireling is placed on an expedition
    public void Hire(string locationId) {
        this.status = HirelingStatus.OnExpedition;
        this.assignedLocationId = locationId;
    }

    /// <summary>
    /// Does nothing when no ongoing expedition has this hireling's id.
    /// </summary>
    public void OnExpeditionReported() {
        Expedition expedition = GetCurrentExpedition();
        if(expedition != null) {
            expedition.DisplayDebugLog();
            GameItem log = expedition.GeneratorLogItem();
            GraphUtils.EmporiumTryAdd(EmporiumEntry.Instance.frontInvinvElement, log);
            // The trip is removed only after its log is built, because GetCurrentExpedition finds
            // it only while it is in this list. Status is then recomputed from current health.
            PlayerStore.Instance.expeditionData.DeleteExpedition(expedition);
            UpdateInjuredStatus();
        }
    }

    public bool IsInjured()
    {
        // 50 or below counts as injured; with maxHealth 100 that is half health.
        if(this.health <= 50) return true;

        return false;
    }

    /// <summary>
    /// Any health above 50 sets Available, whatever the previous status was, including
    /// OnExpedition.
    /// </summary>
    public void UpdateInjuredStatus() {
        if(IsInjured()) {
            this.status = HirelingStatus.Injured;
        } else {
            // return the hireling to the emporium if healed
            this.status = HirelingStatus.Available;
        }
    }

    /// <summary>
    /// Matches by id, not by reference, and returns the first hit, so a hireling should have at
    /// most one ongoing expedition.
    /// </summary>
    public Expedition GetCurrentExpedition() {
        for (int i = 0; i < PlayerStore.Instance.expeditionData.ongoingExpeditions.Count; i++) {

            if(PlayerStore.Instance.expeditionData.ongoingExpeditions[i].hireling.id == this.id) {
                return PlayerStore.Instance.expeditionData.ongoingExpeditions[i];
            }
        }
        return null;
    }

    // void function for damage
    public void Damage(int damage) {
        health -= damage;
        // Health is clamped at 0 and reaching 0 forces Injured. A hit that leaves 1 to 50 changes
        // status only when UpdateInjuredStatus runs.
        if (health <= 0) {
            health = 0;
            status = HirelingStatus.Injured;
        }
    }

    // void function for healing
    public void Heal(int heal) {
        health += heal;
        // Clamped at maxHealth; status is not touched here.
        if (health > maxHealth) {
            health = maxHealth;
        }
    }

    // void function for resting
    public void Rest() {
        Heal(10); // Resting heals the hireling for 10 health
    }
}
