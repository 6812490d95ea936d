/*
 * Registers the non-player characters this directory can build, mapping each string key to a
 * factory lambda. Most humanoid raiders come from Humanoid with a display name, an allegiance
 * argument and a DirectoryCombatEntity builder, sometimes with an AI from DirectoryCombatAI. The
 * other entries call DirectoryCombatEntity creators directly or through the static Create methods,
 * passing Allegiance.Hostile and an AI. Nothing is built during InitDirectory, because each
 * character and its AI are made only when that key's lambda is invoked.
 */
using RNGNeeds;
public class NpcCharacterItemDirectory : CharacterItemDirectory
{
    protected override void InitDirectory()
    {
        // The builder is passed as a method group and is not called here, so Humanoid controls
        // when it runs. Several keys share one builder and differ only in display name, allegiance
        // or AI.
        Add("raider_technician", () => Humanoid("Hostile Raider", true,
            DirectoryCombatEntity.Instance.BuildFieldTechnician));
        Add("raider_scav", () => Humanoid("Hostile Raider", true,
            DirectoryCombatEntity.Instance.BuildScav));
        Add("raider_medic", () => Humanoid("Hostile Raider", true,
            DirectoryCombatEntity.Instance.BuildCombatMedic));
        Add("raider_marine", () => Humanoid("Hostile Raider", true,
            DirectoryCombatEntity.Instance.BuildMarine));
        // The guard and merchant pass Allegiance.Neutral where the raider entries pass true, and
        // the merchant reuses the scav build.
        Add("guard_marine", () => Humanoid("Station Guard", CharacterItemDirectory.Allegiance.Neutral,
            DirectoryCombatEntity.Instance.BuildMarine));
        Add("merchant", () => Humanoid("Merchant", CharacterItemDirectory.Allegiance.Neutral,
            DirectoryCombatEntity.Instance.BuildScav));

        // The murderous, overwatch, sadistic and boss variants add a fourth argument. It is an AI
        // from DirectoryCombatAI, created inside the lambda, so the AI factory is called again
        // every time the character is built.
        Add("raider_scav_murderous", () => Humanoid("Murderous Raider", true,
            DirectoryCombatEntity.Instance.BuildScav,
            DirectoryCombatAI.Instance.CreateMurderousAI()));
        Add("raider_technician_murderous", () => Humanoid("Murderous Raider", true,
            DirectoryCombatEntity.Instance.BuildFieldTechnician,
            DirectoryCombatAI.Instance.CreateMurderousAI()));
        Add("raider_medic_murderous", () => Humanoid("Murderous Raider", true,
            DirectoryCombatEntity.Instance.BuildCombatMedic,
            DirectoryCombatAI.Instance.CreateMurderousAI()));

        Add("raider_marine_overwatch", () => Humanoid("Overwatch Raider", true,
            DirectoryCombatEntity.Instance.BuildMarine,
            DirectoryCombatAI.Instance.CreateOverwatchAI()));

        Add("raider_marine_sadistic", () => Humanoid("Sadistic Raider", true,
            DirectoryCombatEntity.Instance.BuildMarine,
            DirectoryCombatAI.Instance.CreateSadisticAI()));
        
        Add("raider_boss", () => Humanoid("Raider Boss", true,
            DirectoryCombatEntity.Instance.BuildRaiderBoss,
            DirectoryCombatAI.Instance.CreateRaiderBossAI()));
        // From here on, entries skip Humanoid and use DirectoryCombatEntity creators that take the
        // display name, an explicit Allegiance.Hostile and an AI.
        Add("raider_junker", () =>
            DirectoryCombatEntity.Instance.CreateJunker("Raider Junker", Allegiance.Hostile,
                DirectoryCombatAI.Instance.CreateJunkerAI()));
        // These lambdas only forward to the static Create methods below, which are public static
        // and can therefore also be called without a directory instance.
        Add("deserter_marine", () =>
            CreateDeserterMarine());
        Add("deserter_combat_medic", () =>
            CreateDeserterCombatMedic());

        Add("xeno_herald", () =>
          CreateXenoHerald());
        Add("xeno_hunter", () =>
          CreateXenoHunter());
        Add("xeno_brewer", () =>
          CreateXenoBrewer());
        Add("xeno_drone", () =>
          CreateXenoDrone());

        Add("pirate_rookie", () =>
            CreatePirateRookie());
        Add("pirate_veteran", () =>
            CreatePirateVeteran());
        Add("pirate_chief", () =>
            CreatePirateChief());
    }


    /// <summary>
    /// Each Create method calls both the DirectoryCombatEntity creator and the DirectoryCombatAI
    /// factory anew on every invocation and returns the creator's GameCharacterItem.
    /// </summary>
    public static GameCharacterItem CreateDeserterMarine()
    {
        return DirectoryCombatEntity.Instance.CreateMarine("Deserter Marine", Allegiance.Hostile,
                DirectoryCombatAI.Instance.CreateDeserterMarineAI());
    }
    public static GameCharacterItem CreateDeserterCombatMedic()
    {
        return DirectoryCombatEntity.Instance.CreateCombatMedic("Deserter Combat Medic", Allegiance.Hostile,
                DirectoryCombatAI.Instance.CreateDeserterCombatMedicAI());

    }
    public static GameCharacterItem CreateXenoHerald()
    {

        return DirectoryCombatEntity.Instance.CreateXenoHerald("Xeno Herald", Allegiance.Hostile,
                DirectoryCombatAI.Instance.CreateXenoHerealdAI());
    }
    public static GameCharacterItem CreateXenoHunter()
    {
        return DirectoryCombatEntity.Instance.CreateXenoHunter("Xeno Hunter", Allegiance.Hostile,
                DirectoryCombatAI.Instance.CreateXenoHunterAI());
    }
    public static GameCharacterItem CreateXenoBrewer()
    {
        return DirectoryCombatEntity.Instance.CreateXenoBrewer("Xeno Brewer", Allegiance.Hostile,
                DirectoryCombatAI.Instance.CreateXenoBrewerAI());
    }
    public static GameCharacterItem CreateXenoDrone()
    {
        return DirectoryCombatEntity
            .Instance.CreateXenoDrone("Xeno Drone", Allegiance.Hostile,
                DirectoryCombatAI.Instance.CreateXenoDroneAI());
    }

    public static GameCharacterItem CreatePirateRookie()
    {
        return DirectoryCombatEntity
            .Instance.CreatePirateRookie("Pirate Rookie", Allegiance.Hostile,
                DirectoryCombatAI.Instance.CreatePirateRookieAI());
    }
    public static GameCharacterItem CreatePirateVeteran()
    {
        return DirectoryCombatEntity.Instance.CreateMarine("Pirate Veteran", Allegiance.Hostile,
                DirectoryCombatAI.Instance.CreatePirateRookieAI());
    }
    public static GameCharacterItem CreatePirateChief()
    {
        return DirectoryCombatEntity.Instance.CreateMarine("Pirate Chief", Allegiance.Hostile,
                DirectoryCombatAI.Instance.CreatePirateRookieAI());

    }


}
