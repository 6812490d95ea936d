/*
 * Registers the four player crew members by key, each built by a DirectoryCombatEntity creator
 * with Allegiance.Player and with null where the NPC directory passes an AI from
 * DirectoryCombatAI.
 */
using RNGNeeds;
public class PlayerCharacterItemDirectory : CharacterItemDirectory
{
    protected override void InitDirectory()
    {
        Add("albert", () =>
          DirectoryCombatEntity.Instance.CreateTrooper("Albert", Allegiance.Player, null));
        Add("benjamin", () =>
          DirectoryCombatEntity.Instance.CreateCombatTechnician("Benjamin", Allegiance.Player, null));
        Add("charlotte", () =>
          DirectoryCombatEntity.Instance.CreateCombatMedic("Charlotte", Allegiance.Player, null));
        Add("daniel", () =>
          DirectoryCombatEntity.Instance.CreateMarine("Daniel", Allegiance.Player, null));
    }
}
