/*
 * Sets up combat characters by class. The Build methods take an existing CombatEntity, overwrite
 * its action count, name, reaction and accuracy, and return that same object. The Create methods
 * start from CharacterItemDirectory.Humanoid, adjust stats, store the class label in a class_name
 * tag, and finish through GCIInit. GCIInit attaches an AI only when one is given and applies
 * DEFAULT_PLAYER_DEATH_RATE to player-side characters, leaving others with their existing death
 * chance. The private constructor makes Instance the only way to obtain the directory.
 */
using UnityEngine;

public class DirectoryCombatEntity
{
    private DirectoryCombatEntity() { }

    /// <summary>
    /// Written to deathchance for player characters by every Build method and both GCIInit
    /// overloads. Other characters keep their existing value.
    /// </summary>
    private const int DEFAULT_PLAYER_DEATH_RATE = 40;

    public const int UNIVERSAL_BASIC_ACCURACY = 70;

    public const int XENO_BASIC_ACCURACY = 50;

    /// <summary>
    /// Mutates and returns the caller's entity rather than a new one. maxAction and action are both
    /// set to 1, so the entity starts with its single action available. accuracyPercentage rises by
    /// 5 on top of its current value, so a second call stacks to +10.
    /// </summary>
    public CombatEntity BuildCombatMedic(CombatEntity gameCharacterItem, CombatAI combatAi = null, bool isPlayer = false)
    {
        CombatEntity ent = gameCharacterItem;
        ent.maxAction = 1;
        ent.action = 1;
        ent.name = "Combat Medic";
        ent.reaction = 10;
        ent.accuracyPercentage += 5;

        if(combatAi != null)
        {
            ent.combatAI = combatAi;
        }

        if(isPlayer)
        {
            ent.deathchance = DEFAULT_PLAYER_DEATH_RATE;
        }

    return ent;

    }

    /// <summary>
    /// Same pattern as the Combat Medic builder, with reaction 11 and +10 accuracy.
    /// </summary>
    public CombatEntity BuildMarine(CombatEntity gameCharacterItem, CombatAI combatAi = null, bool isPlayer = false)
    {
        CombatEntity ent = gameCharacterItem;
        ent.maxAction = 1;
        ent.action = 1;
        ent.name = "Marine";
        ent.reaction = 11;
        ent.accuracyPercentage += 10;


        if(combatAi != null)
        {
            ent.combatAI = combatAi;
        }

        if(isPlayer)
        {
            ent.deathchance = DEFAULT_PLAYER_DEATH_RATE;
        }
    return ent;

    }

    /// <summary>
    /// Unlike the other builders, this sets maxHealth to 90 and refills health to match, so a
    /// damaged entity comes back at 90/90.
    /// </summary>
    public CombatEntity BuildScav(CombatEntity gameCharacterItem, CombatAI combatAi = null, bool isPlayer = false)
    {
        CombatEntity ent = gameCharacterItem;
        ent.maxAction = 1;
        ent.action = 1;
        ent.name = "Scav";
        ent.maxHealth = 90;
        ent.health = ent.maxHealth;
        ent.reaction = 7;
        ent.accuracyPercentage = ent.accuracyPercentage;


        if(combatAi != null)
        {
            ent.combatAI = combatAi;
        }

        if(isPlayer)
        {
            ent.deathchance = DEFAULT_PLAYER_DEATH_RATE;
        }

    return ent;
    }

    /// <summary>
    /// Reaction is set after the AI and death-chance steps. The result is the same, since those
    /// steps do not touch reaction.
    /// </summary>
    public CombatEntity BuildFieldTechnician(CombatEntity gameCharacterItem, CombatAI combatAi = null, bool isPlayer = false)
    {
        CombatEntity ent = gameCharacterItem;
        ent.maxAction = 1;
        ent.action = 1;
        ent.name = "Field Technician";
        ent.accuracyPercentage = ent.accuracyPercentage + 0;
        
        if(combatAi != null)
        {
            ent.combatAI = combatAi;
        }

        if(isPlayer)
        {
            ent.deathchance = DEFAULT_PLAYER_DEATH_RATE;
        }
        ent.reaction = 8;
    return ent;
    }

    /// <summary>
    /// Accuracy is assigned outright as 75 rather than added to the entity's current value.
    /// </summary>
    public CombatEntity BuildRaiderBoss(CombatEntity gameCharacterItem, CombatAI combatAi = null, bool isPlayer = false)
    {
        CombatEntity ent = gameCharacterItem;
        ent.maxAction = 1;
        ent.action = 1;
        ent.name = "Raider Boss";
        ent.accuracyPercentage = 75;

        if(combatAi != null)
        {
            ent.combatAI = combatAi;
        }

        if(isPlayer)
        {
            ent.deathchance = DEFAULT_PLAYER_DEATH_RATE;
        }
        ent.reaction = 9;

    return ent;
    }

    /// <summary>
    /// Each Create method builds a new humanoid, so no caller object is changed. The class_name tag
    /// is enabled and given the class label.
    /// </summary>
    public GameCharacterItem CreateJunker(string name, CharacterItemDirectory.Allegiance allegiance, CombatAI combatAi = null)
    {
        GameCharacterItem gci = CharacterItemDirectory.Humanoid(name, allegiance);
        gci.maxAction = 1;
        gci.action = 1;
        gci.accuracyPercentage += 5;
        gci.reaction = 8;
        GameItem t = gci.ModifyTag("class_name", state => state.Enable().SetString("Junker"));
        GCIInit(gci, allegiance, combatAi);
    return gci;
    }

    public GameCharacterItem CreateMarine(string name, CharacterItemDirectory.Allegiance allegiance, CombatAI combatAi = null)
    {
        GameCharacterItem gci = CharacterItemDirectory.Humanoid(name, allegiance);
        // Uses sprite index 0 on the Characters0 sheet; the trooper, medic and technician use 1, 2
        // and 3, and the other classes keep the humanoid's sprites.
        gci.SetCombatStateSprites("Characters0", 0);
        gci.maxAction = 1;
        gci.action = 1;
        gci.accuracyPercentage += 10;
        gci.reaction = 11;
        GameItem t = gci.ModifyTag("class_name", state => state.Enable().SetString("Marine"));
        GCIInit(gci, allegiance, combatAi);

    return gci;
    }

    public GameCharacterItem CreatePirateRookie(string name, CharacterItemDirectory.Allegiance allegiance, CombatAI combatAi = null)
    {
        GameCharacterItem gci = CharacterItemDirectory.Humanoid(name, allegiance);
        gci.maxAction = 1;
        gci.action = 1;
        gci.accuracyPercentage += 10;
        gci.reaction = 9;
        // Health is set to 80 directly instead of copying maxHealth, which still gives a
        // full-health start.
        gci.maxHealth = 80;
        gci.health = 80;
        GameItem t = gci.ModifyTag("class_name", state => state.Enable().SetString("Pirate"));
        GCIInit(gci, allegiance, combatAi);
    
    return gci;
    }

    public GameCharacterItem CreateCombatMedic(string name, CharacterItemDirectory.Allegiance allegiance, CombatAI combatAi = null)
    {
        GameCharacterItem gci = CharacterItemDirectory.Humanoid(name, allegiance);
        gci.SetCombatStateSprites("Characters0", 2);
        gci.maxAction = 1;
        gci.action = 1;
        gci.accuracyPercentage += 5;
        gci.reaction = 10;
        GameItem t = gci.ModifyTag("class_name", state => state.Enable().SetString("Combat Medic"));
        GCIInit(gci, allegiance, combatAi);
    
    return gci;
    }

    public GameCharacterItem CreateCombatTechnician(string name, CharacterItemDirectory.Allegiance allegiance, CombatAI combatAi = null)
    {
        GameCharacterItem gci = CharacterItemDirectory.Humanoid(name, allegiance);
        gci.SetCombatStateSprites("Characters0", 3);
        gci.maxAction = 1;
        gci.action = 1;
        gci.accuracyPercentage += 5;
        // maxHealth is changed relative to the humanoid's base, then health is refilled to the new
        // maximum. From a base of, say, 100, the technician starts at 85/85.
        gci.maxHealth -= 15;
        gci.health = gci.maxHealth;
        gci.reaction = 9;
        GameItem t = gci.ModifyTag("class_name", state => state.Enable().SetString("Combat Technician"));
        GCIInit(gci, allegiance, combatAi);
    
    return gci;
    }

    public GameCharacterItem CreateTrooper(string name, CharacterItemDirectory.Allegiance allegiance, CombatAI combatAi = null)
    {
        GameCharacterItem gci = CharacterItemDirectory.Humanoid(name, allegiance);
        gci.SetCombatStateSprites("Characters0", 1);
        gci.maxAction = 1;
        gci.action = 1;
        gci.accuracyPercentage = gci.accuracyPercentage + 0;
        // The same base of 100 would give the trooper 115/115.
        gci.maxHealth += 15;
        gci.health = gci.maxHealth;
        gci.reaction = 9;
        GameItem t = gci.ModifyTag("class_name", state => state.Enable().SetString("Trooper"));
        GCIInit(gci, allegiance, combatAi);

    return gci;
    }

    public GameCharacterItem CreateSharpshooter(string name, CharacterItemDirectory.Allegiance allegiance, CombatAI combatAi = null)
    {
        GameCharacterItem gci = CharacterItemDirectory.Humanoid(name, allegiance);
        gci.maxAction = 1;
        gci.action = 1;
        gci.accuracyPercentage += 10;
        gci.maxHealth -= 15;
        gci.health = gci.maxHealth;
        gci.reaction = 11;
        GameItem t = gci.ModifyTag("class_name", state => state.Enable().SetString("SharpShooter"));
        GCIInit(gci, allegiance, combatAi);    

    return gci;
    }

    public GameCharacterItem CreateXenoHerald(string name, CharacterItemDirectory.Allegiance allegiance, CombatAI combatAi = null)
    {
        GameCharacterItem gci = CharacterItemDirectory.Humanoid(name, allegiance);
        gci.maxAction = 1;
        gci.action = 1;
        gci.accuracyPercentage = gci.accuracyPercentage + 0;
        gci.reaction = 10;
        GameItem t = gci.ModifyTag("class_name", state => state.Enable().SetString("Xeno Herald"));
        // The health change comes after the tag and before GCIInit. From a base of, say, 100, the
        // herald starts at 110/110.
        gci.maxHealth += 10;
        gci.health = gci.maxHealth;
        GCIInit(gci, allegiance, combatAi);
        // Each Xeno class sets SPECIES_XENO after the shared init step.
        gci.SetSpecies("SPECIES_XENO");
    
    return gci;
    }

    public GameCharacterItem CreateXenoHunter(string name, CharacterItemDirectory.Allegiance allegiance, CombatAI combatAi = null)
    {
        GameCharacterItem gci = CharacterItemDirectory.Humanoid(name, allegiance);
        gci.maxAction = 1;
        gci.action = 1;
        gci.accuracyPercentage = gci.accuracyPercentage + 0;
        gci.reaction = 12;
        GameItem t = gci.ModifyTag("class_name", state => state.Enable().SetString("Xeno Hunter"));
        GCIInit(gci, allegiance, combatAi);
        gci.SetSpecies("SPECIES_XENO");
    
    return gci;
    }

    public GameCharacterItem CreateXenoBrewer(string name, CharacterItemDirectory.Allegiance allegiance, CombatAI combatAi = null)
    {
        GameCharacterItem gci = CharacterItemDirectory.Humanoid(name, allegiance);
        gci.maxAction = 1;
        gci.action = 1;
        gci.accuracyPercentage = gci.accuracyPercentage + 0;
        gci.reaction = 9;
        GameItem t = gci.ModifyTag("class_name", state => state.Enable().SetString("Xeno Brewer"));
        GCIInit(gci, allegiance, combatAi);
        gci.SetSpecies("SPECIES_XENO");
    
    return gci;
    }

    public GameCharacterItem CreateXenoDrone(string name, CharacterItemDirectory.Allegiance allegiance, CombatAI combatAi = null)
    {
        GameCharacterItem gci = CharacterItemDirectory.Humanoid(name, allegiance);
        gci.maxAction = 1;
        gci.action = 1;
        gci.accuracyPercentage = gci.accuracyPercentage + 0;
        gci.reaction = 8;
        // The drone loses 10 maximum health, so a base of 100 gives it 90/90.
        gci.maxHealth -= 10;
        gci.health = gci.maxHealth;
        GameItem t = gci.ModifyTag("class_name", state => state.Enable().SetString("Xeno Drone"));
        GCIInit(gci, allegiance, combatAi);
        gci.SetSpecies("SPECIES_XENO");
    
    return gci;
    }


    
    /// <summary>
    /// Overload that takes a flag instead of an Allegiance: any character that is not an enemy gets
    /// the player death rate. This file's Create methods call the Allegiance overload instead.
    /// </summary>
    public void GCIInit(GameCharacterItem gci ,bool isEnemy, CombatAI combatAi)
    {
        if(combatAi != null)
        {
            gci.combatAI = combatAi;
        }

        if(!isEnemy)
        {
            gci.deathchance = DEFAULT_PLAYER_DEATH_RATE;
        }
    }

    /// <summary>
    /// Only Allegiance.Player receives DEFAULT_PLAYER_DEATH_RATE; any other allegiance keeps the
    /// death chance set by Humanoid. A null combatAi leaves the existing combatAI in place.
    /// </summary>
    public void GCIInit(GameCharacterItem gci, CharacterItemDirectory.Allegiance allegiance, CombatAI combatAi)
    {
        if(combatAi != null)
        {
            gci.combatAI = combatAi;
        }

        if(allegiance == CharacterItemDirectory.Allegiance.Player)
        {
            gci.deathchance = DEFAULT_PLAYER_DEATH_RATE;
        }
    }
    /// <summary>
    /// Created lazily under the padlock lock on the first Instance read; later reads still take the
    /// lock and return the same object.
    /// </summary>
    static DirectoryCombatEntity instance = null;
    static readonly object padlock = new object();

    public static DirectoryCombatEntity Instance
    {
        get
        {
            lock(padlock)
            {
                if(instance == null)
                {
                    instance = new DirectoryCombatEntity();
                }
                return instance;
            }
        
        }
    }

}
