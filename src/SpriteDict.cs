/*
 * Holds character and object sprites in one string-keyed dictionary, built on Awake from many
 * inspector lists, where the first row for a key wins. GetSprite and ShowClientSprite look a key
 * up and fall back to a scav sprite when it is absent. Pool getters collect consecutive numbered
 * keys such as maleSec1, maleSec2 through GetPool, which caches them in a static map, then hand
 * the pools to ClientSpriteVariety to choose a name. The remaining getters return fixed keys. A
 * name from any static getter is meant to be passed to GetSprite afterwards.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpriteDict : MonoBehaviour
{
    /// <summary>
    /// Set only by the first Awake; the static pool getters read the dictionary through it, so they
    /// see nothing before that.
    /// </summary>
    public static SpriteDict Instance { get; private set; }

    /// <summary>
    /// Filled at runtime from the entry lists; Unity does not serialize dictionaries, so this
    /// exists only after Awake has run InitializeDictionary.
    /// </summary>
    [HideInInspector] public Dictionary<string, Sprite> spriteDictionary;

    /// <summary>
    /// One inspector row pairing a lookup key with its sprite; rows with an empty key or no sprite
    /// are logged and left out of the dictionary.
    /// </summary>
    [System.Serializable]
    public class SpriteEntry
    {
        public string key;
        public Sprite sprite;
    }

    /// <summary>
    /// Static, so pools outlive any single instance until InitializeDictionary clears them. An
    /// uncapped pool is keyed by its prefix alone and a capped one by prefix#cap, so
    /// GetPool("maleScav") and GetPool("maleScav", 2) are cached apart.
    /// </summary>
    private static readonly Dictionary<string, List<string>> poolCache =
        new Dictionary<string, List<string>>();

    // The consecutive variant names prefix1, prefix2, ... that exist in the
    // dictionary; cap bounds the walk.
    public static List<string> GetPool(string prefix, int cap = int.MaxValue)
    {
        // The returned list is the cached object itself, so a caller that changes it changes what
        // every later call returns; GetRandomAugSpriteName copies pools into new lists instead of
        // appending to them.
        string cacheKey = cap == int.MaxValue ? prefix : prefix + "#" + cap;
        if (poolCache.TryGetValue(cacheKey, out var cached)) return cached;

        var pool = new List<string>();
        // This fallback is not cached, so a call made before Awake still gets a real pool once the
        // dictionary exists; the single name it returns may not exist as a key.
        if (Instance == null || Instance.spriteDictionary == null)
        {
            Debug.LogWarning($"SpriteDict pool {prefix} requested before the dictionary exists");
            // prefix + 1 concatenates, so maleScav gives maleScav1, not an arithmetic sum.
            pool.Add(prefix + 1);
            return pool;
        }
        // The walk stops at the first missing number: with maleSec1, maleSec2 and maleSec4 present
        // the pool is [maleSec1, maleSec2], and with cap 2 it never looks past 2.
        for (int i = 1; i <= cap; i++)
        {
            string name = prefix + i;
            if (!Instance.spriteDictionary.ContainsKey(name)) break;
            pool.Add(name);
        }
        // An empty pool still yields prefix1 and is cached, so the warning shows once per cache
        // key until the cache is cleared; GetSprite later substitutes a scav sprite if that name
        // is absent.
        if (pool.Count == 0)
        {
            Debug.LogWarning($"SpriteDict pool {prefix} has no sprite");
            pool.Add(prefix + 1);
        }
        poolCache[cacheKey] = pool;
        return pool;
    }

    /// <summary>
    /// Reports the key to ClientSpriteVariety before the lookup, so the report happens even when
    /// GetSprite has to fall back.
    /// </summary>
    public Sprite ShowClientSprite(string key)
    {
        ClientSpriteVariety.OnClientShown(key);
        return GetSprite(key);
    }

    public Sprite GetSprite(string key)
    {
        // A missing key logs and returns the sprite of a name drawn from the scav pools; if that
        // name is absent too, the dictionary indexer throws KeyNotFoundException.
        if (spriteDictionary.TryGetValue(key, out Sprite sprite))
        {
            return sprite;
        }
        else
        {
            Debug.LogWarning($"Sprite Value not found for key in Dict: {key}");
            return spriteDictionary[GetRandomScavSpriteName()];
        }
    }

    /// <summary>
    /// The general list is processed first, so its keys take priority over the same key in any role
    /// list below.
    /// </summary>
    [SerializeField] private List<SpriteEntry> spriteEntries = new List<SpriteEntry>();

    /// <summary>
    /// The separate lists only group rows in the inspector; every row lands in the one dictionary,
    /// so a getter's prefix such as maleScav matches a key whichever list holds it.
    /// </summary>
    [SerializeField] private List<SpriteEntry> scavMaleEntries = new List<SpriteEntry>();
    [SerializeField] private List<SpriteEntry> scavFemaleEntries = new List<SpriteEntry>();
    [SerializeField] private List<SpriteEntry> wantedEntries = new List<SpriteEntry>();
    [SerializeField] private List<SpriteEntry> secMaleEntries = new List<SpriteEntry>();
    [SerializeField] private List<SpriteEntry> secFemaleEntries = new List<SpriteEntry>();
    [SerializeField] private List<SpriteEntry> medMaleEntries = new List<SpriteEntry>();
    [SerializeField] private List<SpriteEntry> medFemaleEntries = new List<SpriteEntry>();
    [SerializeField] private List<SpriteEntry> engMaleEntries = new List<SpriteEntry>();
    [SerializeField] private List<SpriteEntry> engFemaleEntries = new List<SpriteEntry>();
    [SerializeField] private List<SpriteEntry> lowerMaleEntries = new List<SpriteEntry>();
    [SerializeField] private List<SpriteEntry> lowerFemaleEntries = new List<SpriteEntry>();
    [SerializeField] private List<SpriteEntry> revMaleEntries = new List<SpriteEntry>();
    [SerializeField] private List<SpriteEntry> revFemaleEntries = new List<SpriteEntry>();
    [SerializeField] private List<SpriteEntry> secCorpoMaleEntries = new List<SpriteEntry>();
    [SerializeField] private List<SpriteEntry> secCorpoFemaleEntries = new List<SpriteEntry>();
    [SerializeField] private List<SpriteEntry> bmMaleEntries = new List<SpriteEntry>();
    [SerializeField] private List<SpriteEntry> bmFemaleEntries = new List<SpriteEntry>();
    [SerializeField] private List<SpriteEntry> upperMaleEntries = new List<SpriteEntry>();
    [SerializeField] private List<SpriteEntry> upperFemaleEntries = new List<SpriteEntry>();
    [SerializeField] private List<SpriteEntry> chefMaleEntries = new List<SpriteEntry>();
    [SerializeField] private List<SpriteEntry> chefFemaleEntries = new List<SpriteEntry>();
    [SerializeField] private List<SpriteEntry> farmerMaleEntries = new List<SpriteEntry>();
    [SerializeField] private List<SpriteEntry> farmerFemaleEntries = new List<SpriteEntry>();
    [SerializeField] private List<SpriteEntry> mercMaleEntries = new List<SpriteEntry>();
    [SerializeField] private List<SpriteEntry> mercFemaleEntries = new List<SpriteEntry>();
    [SerializeField] private List<SpriteEntry> sciMaleEntries = new List<SpriteEntry>();
    [SerializeField] private List<SpriteEntry> sciFemaleEntries = new List<SpriteEntry>();
    [SerializeField] private List<SpriteEntry> secOffMaleEntries = new List<SpriteEntry>();
    [SerializeField] private List<SpriteEntry> secOffFemaleEntries = new List<SpriteEntry>();
    [SerializeField] private List<SpriteEntry> specialEntries = new List<SpriteEntry>();
    
    /// <summary>
    /// The augmented lists are processed last, so any key they share with an earlier list is
    /// skipped as a duplicate.
    /// </summary>
    [SerializeField] private List<SpriteEntry> augLowerMaleEntries = new List<SpriteEntry>();
    [SerializeField] private List<SpriteEntry> augLowerFemaleEntries = new List<SpriteEntry>();
    [SerializeField] private List<SpriteEntry> augBmMaleEntries = new List<SpriteEntry>();
    [SerializeField] private List<SpriteEntry> augBmFemaleEntries = new List<SpriteEntry>();
    [SerializeField] private List<SpriteEntry> augUpperMaleEntries = new List<SpriteEntry>();
    [SerializeField] private List<SpriteEntry> augUpperFemaleEntries = new List<SpriteEntry>();
    
    private void Awake()
    {
        // Ensure singleton instance
        if (Instance != null && Instance != this)
        {
            // A second instance removes only this component and leaves Instance on the first;
            // InitializeDictionary below runs in both branches.
            Destroy(this);
        }
        else
        {
            Instance = this;
        }
        
        InitializeDictionary();
    }

    private void InitializeDictionary()
    {
        // Initialize the dictionary and populate it with entries from the list
        spriteDictionary = new Dictionary<string, Sprite>();
        // Pools built from an earlier dictionary would be stale
        poolCache.Clear();

        // The order of these calls sets priority, since ProcessEntriesToDict keeps the first row
        // seen for each key.
        ProcessEntriesToDict(spriteEntries);
        
        ProcessEntriesToDict(scavMaleEntries);
        ProcessEntriesToDict(scavFemaleEntries);
        ProcessEntriesToDict(wantedEntries);
        ProcessEntriesToDict(secMaleEntries);
        ProcessEntriesToDict(secFemaleEntries);
        ProcessEntriesToDict(medMaleEntries);
        ProcessEntriesToDict(medFemaleEntries);
        ProcessEntriesToDict(engMaleEntries);
        ProcessEntriesToDict(engFemaleEntries);
        ProcessEntriesToDict(lowerMaleEntries);
        ProcessEntriesToDict(lowerFemaleEntries);
        ProcessEntriesToDict(revMaleEntries);
        ProcessEntriesToDict(revFemaleEntries);
        ProcessEntriesToDict(secCorpoMaleEntries);
        ProcessEntriesToDict(secCorpoFemaleEntries);
        ProcessEntriesToDict(bmMaleEntries);
        ProcessEntriesToDict(bmFemaleEntries);
        ProcessEntriesToDict(upperMaleEntries);
        ProcessEntriesToDict(upperFemaleEntries);
        ProcessEntriesToDict(chefMaleEntries);
        ProcessEntriesToDict(chefFemaleEntries);
        ProcessEntriesToDict(farmerMaleEntries);
        ProcessEntriesToDict(farmerFemaleEntries);
        ProcessEntriesToDict(mercMaleEntries);
        ProcessEntriesToDict(mercFemaleEntries);
        ProcessEntriesToDict(sciMaleEntries);
        ProcessEntriesToDict(sciFemaleEntries);
        ProcessEntriesToDict(secOffMaleEntries);
        ProcessEntriesToDict(secOffFemaleEntries);
        ProcessEntriesToDict(specialEntries);
        
        ProcessEntriesToDict(augLowerMaleEntries);
        ProcessEntriesToDict(augLowerFemaleEntries);
        ProcessEntriesToDict(augBmMaleEntries);
        ProcessEntriesToDict(augBmFemaleEntries);
        ProcessEntriesToDict(augUpperMaleEntries);
        ProcessEntriesToDict(augUpperFemaleEntries);
    }

    /// <summary>
    /// Adds valid rows in list order; a later duplicate key is logged and ignored rather than
    /// replacing the earlier sprite. spriteDictionary must already exist, as InitializeDictionary
    /// ensures.
    /// </summary>
    public void ProcessEntriesToDict(List<SpriteEntry> entries)
    {
        foreach (var entry in entries)
        {
            // Check for valid key-value pairs
            if (!string.IsNullOrEmpty(entry.key) && entry.sprite != null)
            {
                // Avoid duplicate keys
                if (!spriteDictionary.ContainsKey(entry.key))
                {
                    spriteDictionary.Add(entry.key, entry.sprite);
                }
                else
                {
                    Debug.LogWarning($"Duplicate key detected: {entry.key}. Entry skipped.");
                }
            }
            else
            {
                Debug.LogWarning("Invalid sprite entry. Ensure all keys and sprites are assigned.");
            }
        }
    }

    /// <summary>
    /// Each gendered getter hands the male and female pools to PickGendered, and each single-gender
    /// getter hands one pool to Pick; ClientSpriteVariety makes the actual choice.
    /// </summary>
    public static string GetRandomUpperSpriteName()
    {
        return ClientSpriteVariety.PickGendered(
            GetPool("maleUpper"), GetPool("femaleUpper"));
    }

    public static string GetRandomUpperMaleSpriteName()
    {
        return ClientSpriteVariety.Pick(GetPool("maleUpper"));
    }

    public static string GetRandomUpperFemaleSpriteName()
    {
        return ClientSpriteVariety.Pick(GetPool("femaleUpper"));
    }

    /// <summary>
    /// Draws from the same maleBM and femaleBM pools as the BM getters below.
    /// </summary>
    public static string GetRandomShadySpriteName()
    {
        return ClientSpriteVariety.PickGendered(
            GetPool("maleBM"), GetPool("femaleBM"));
    }

    public static string GetRandomBMMaleSpriteName()
    {
        return ClientSpriteVariety.Pick(GetPool("maleBM"));
    }

    public static string GetRandomBMFemaleSpriteName()
    {
        return ClientSpriteVariety.Pick(GetPool("femaleBM"));
    }
    
    public static string GetRandomRevSpriteName()
    {
        return ClientSpriteVariety.PickGendered(
            GetPool("maleRev"), GetPool("femaleRev"));
    }

    public static string GetRandomRevMaleSpriteName()
    {
        return ClientSpriteVariety.Pick(GetPool("maleRev"));
    }

    public static string GetRandomRevFemaleSpriteName()
    {
        return ClientSpriteVariety.Pick(GetPool("femaleRev"));
    }

    public static string GetRandomLowerLevelSpriteName()
    {
        return ClientSpriteVariety.PickGendered(
            GetPool("maleLower"), GetPool("femaleLower"));
    }

    public static string GetRandomLowerMaleSpriteName()
    {
        return ClientSpriteVariety.Pick(GetPool("maleLower"));
    }

    public static string GetRandomLowerFemaleSpriteName()
    {
        return ClientSpriteVariety.Pick(GetPool("femaleLower"));
    }

    /// <summary>
    /// Also the source of the fallback sprite in GetSprite, so the scav pools need at least one
    /// real key for that fallback to work.
    /// </summary>
    public static string GetRandomScavSpriteName()
    {
        return ClientSpriteVariety.PickGendered(
            GetPool("maleScav"), GetPool("femaleScav"));
    }

    public static string GetRandomScavMaleSpriteName()
    {
        return ClientSpriteVariety.Pick(GetPool("maleScav"));
    }

    public static string GetRandomScavFemaleSpriteName()
    {
        return ClientSpriteVariety.Pick(GetPool("femaleScav"));
    }

    public static string GetRandomSecSpriteName()
    {
        return ClientSpriteVariety.PickGendered(
            GetPool("maleSec"), GetPool("femaleSec"));
    }

    public static string GetRandomSecMaleSpriteName()
    {
        return ClientSpriteVariety.Pick(GetPool("maleSec"));
    }

    public static string GetRandomSecFemaleSpriteName()
    {
        return ClientSpriteVariety.Pick(GetPool("femaleSec"));
    }

    public static string GetRandomSecCorpoSpriteName()
    {
        return ClientSpriteVariety.PickGendered(
            GetPool("maleSecCorpo"), GetPool("femaleSecCorpo"));
    }

    public static string GetRandomSecCorpoMaleSpriteName()
    {
        return ClientSpriteVariety.Pick(GetPool("maleSecCorpo"));
    }

    public static string GetRandomSecCorpoFemaleSpriteName()
    {
        return ClientSpriteVariety.Pick(GetPool("femaleSecCorpo"));
    }
    
    public static string GetRandomFarmerSpriteName()
    {
        return ClientSpriteVariety.PickGendered(
            GetPool("maleFarmer"), GetPool("femaleFarmer"));
    }

    public static string GetRandomFarmerMaleSpriteName()
    {
        return ClientSpriteVariety.Pick(GetPool("maleFarmer"));
    }

    public static string GetRandomFarmerFemaleSpriteName()
    {
        return ClientSpriteVariety.Pick(GetPool("femaleFarmer"));
    }
    
    public static string GetRandomChefSpriteName()
    {
        return ClientSpriteVariety.PickGendered(
            GetPool("maleChef"), GetPool("femaleChef"));
    }

    public static string GetRandomChefMaleSpriteName()
    {
        return ClientSpriteVariety.Pick(GetPool("maleChef"));
    }

    public static string GetRandomChefFemaleSpriteName()
    {
        return ClientSpriteVariety.Pick(GetPool("femaleChef"));
    }
    
    public static string GetRandomMedSpriteName()
    {
        return ClientSpriteVariety.PickGendered(
            GetPool("maleMed"), GetPool("femaleMed"));
    }

    public static string GetRandomMedMaleSpriteName()
    {
        return ClientSpriteVariety.Pick(GetPool("maleMed"));
    }

    public static string GetRandomMedFemaleSpriteName()
    {
        return ClientSpriteVariety.Pick(GetPool("femaleMed"));
    }
    
    public static string GetRandomEngSpriteName()
    {
        return ClientSpriteVariety.PickGendered(
            GetPool("maleEng"), GetPool("femaleEng"));
    }

    public static string GetRandomEngMaleSpriteName()
    {
        return ClientSpriteVariety.Pick(GetPool("maleEng"));
    }

    public static string GetRandomEngFemaleSpriteName()
    {
        return ClientSpriteVariety.Pick(GetPool("femaleEng"));
    }
    
    /// <summary>
    /// Capped at 2, so only maleScav1 and maleScav2 can be chosen even when higher scav numbers
    /// exist; this pool is cached under maleScav#2.
    /// </summary>
    public static string GetRandomMinerSpriteName()
    {
        return ClientSpriteVariety.Pick(GetPool("maleScav", 2));
    }
    
    public static string GetRandomMercMale()
    {
        return ClientSpriteVariety.Pick(GetPool("maleMerc"));
    }

    public static string GetRandomMercFemale()
    {
        return ClientSpriteVariety.Pick(GetPool("femaleMerc"));
    }

    public static string GetRandomMercSpriteName()
    {
        return ClientSpriteVariety.PickGendered(
            GetPool("maleMerc"), GetPool("femaleMerc"));
    }

    public static string GetRandomSciMaleSpriteName()
    {
        return ClientSpriteVariety.Pick(GetPool("maleSci"));
    }

    public static string GetRandomSciFemaleSpriteName()
    {
        return ClientSpriteVariety.Pick(GetPool("femaleSci"));
    }
    
    public static string GetRandomSciSpriteName()
    {
        return ClientSpriteVariety.PickGendered(
            GetPool("maleSci"), GetPool("femaleSci"));
    }

    public static string GetRandomSecOffMaleSpriteName()
    {
        return ClientSpriteVariety.Pick(GetPool("maleSecOff"));
    }

    public static string GetRandomSecOffFemaleSpriteName()
    {
        return ClientSpriteVariety.Pick(GetPool("femaleSecOff"));
    }
    
    public static string GetRandomSecOffSpriteName()
    {
        return ClientSpriteVariety.PickGendered(
            GetPool("maleSecOff"), GetPool("femaleSecOff"));
    }
    
    public static string GetRandomAugLowerMaleSpriteName()
    {
        return ClientSpriteVariety.Pick(GetPool("augLLMale"));
    }

    public static string GetRandomAugLowerFemaleSpriteName()
    {
        return ClientSpriteVariety.Pick(GetPool("augLLFemale"));
    }
    
    public static string GetRandomAugLowerSpriteName()
    {
        return ClientSpriteVariety.PickGendered(
            GetPool("augLLMale"), GetPool("augLLFemale"));
    }

    public static string GetRandomAugBMMaleSpriteName()
    {
        return ClientSpriteVariety.Pick(GetPool("augBMMale"));
    }

    public static string GetRandomAugBMFemaleSpriteName()
    {
        return ClientSpriteVariety.Pick(GetPool("augBMFemale"));
    }
    
    public static string GetRandomAugBMSpriteName()
    {
        return ClientSpriteVariety.PickGendered(
            GetPool("augBMMale"), GetPool("augBMFemale"));
    }

    public static string GetRandomAugUpperMaleSpriteName()
    {
        return ClientSpriteVariety.Pick(GetPool("augULMale"));
    }

    public static string GetRandomAugUpperFemaleSpriteName()
    {
        return ClientSpriteVariety.Pick(GetPool("augULFemale"));
    }
    
    public static string GetRandomAugUpperSpriteName()
    {
        return ClientSpriteVariety.PickGendered(
            GetPool("augULMale"), GetPool("augULFemale"));
    }

    /// <summary>
    /// Merges the three augmented male pools and the three female pools, in lower, BM, upper order,
    /// into fresh lists so the cached pools stay untouched. PickGendered then chooses from the
    /// combined sets.
    /// </summary>
    public static string GetRandomAugSpriteName()
    {
        var maleParts = new List<string>();
        maleParts.AddRange(GetPool("augLLMale"));
        maleParts.AddRange(GetPool("augBMMale"));
        maleParts.AddRange(GetPool("augULMale"));
        var femaleParts = new List<string>();
        femaleParts.AddRange(GetPool("augLLFemale"));
        femaleParts.AddRange(GetPool("augBMFemale"));
        femaleParts.AddRange(GetPool("augULFemale"));
        return ClientSpriteVariety.PickGendered(maleParts, femaleParts);
    }

    //Personkey Sprites
    public static string GetLoanSharkSpriteName()
    {
        // Returns the same fixed key as GetShadyMerchantSpriteName, so both getters show one
        // sprite.
        return GetShadyMerchantSpriteName();
    }

    // Scientist -> the sci pool
    public static string GetRandomScientistSpriteName()
    {
        return GetRandomSciSpriteName();
    }

    // Off-duty sec -> the secOff pool
    public static string GetRandomOffDutySecSpriteName()
    {
        return GetRandomSecOffSpriteName();
    }

    /// <summary>
    /// From here most getters return one literal key; it must match a dictionary row, or GetSprite
    /// falls back to a scav sprite.
    /// </summary>
    public static string GetRandomMerchantSpriteName()
    {
        return "merchant";
    }

    public static string GetShadyMerchantSpriteName()
    {
        return "shadyMerchant";
    }

    public static string GetClerkSpriteName()
    {
        return "admin";
    }

    public static string GetGreytideSpriteName()
    {
        return "greytide";
    }

    /// <summary>
    /// Draws from the maleLower and femaleLower pools rather than returning a fixed key.
    /// </summary>
    public static string getRandomPilotSpriteName()
    {
        return GetRandomLowerLevelSpriteName();
    }

    public static string GetRandomElderSpriteName()
    {
        return "scavElder";
    }

    public static string GetFoodieSpriteName()
    {
        return "waffle_enjoyer";
    }

    public static string GetCaseEnjoyerSpriteName()
    {
        return "case_enjoyer";
    }

    public static string GetAshishSpriteName()
    {
        // A fixed numbered member of the maleBM pool, so GetRandomBMMaleSpriteName and
        // GetRandomShadySpriteName can also return this same key.
        return "maleBM3";
    }

    public static string GetUniqueEleanorNormal()
    {
        // These three getters return numbered keys sharing one prefix, the same form GetPool
        // walks, but each always returns its one key.
        return "eleanor1";
    }

    public static string GetUniqueEleanorNoJewel()
    {
        return "eleanor2";
    }

    public static string GetUniqueEleanorSad()
    {
        return "eleanor3";
    }

    public static string GetCourrierSpriteName()
    {
        return "courrier";
    }

    public static string GetInventorSpriteName()
    {
        return "inventor";
    }

    public static string GetRetiredFarmerSpriteName()
    {
        return "retired_farmer";
    }

    public static string GetRetiredChemistSpriteName()
    {
        return "retired_chemist";
    }

    public static string GetRetiredAquafarmerSpriteName()
    {
        return "retired_aquafarmer";
    }

    public static string GetCartelHandlerSpriteName()
    {
        return "cartel_handler";
    }

    public static string GetBlackmailerSpriteName()
    {
        return "blackmailer";
    }
}
