/*
 * Builds collectible intel report items, along with a few tutorial notes and a debug item drop.
 * Each Init method sets a GameItem's sprite, name, description and value, then hands the report
 * text to InitIntelItem. InitIntelItem stores that text as item tags and attaches a readable
 * window. SpawnRandomNewIntel draws one initializer from the intelInit table and records the drawn
 * key in a world tag list, so later calls skip it. The note builders create a tutorial_page item
 * and wire it to show a title, body and signature when used.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class IntelUnusedHelper
{
    public const string INTEL_UNIQUE_ID = "INTEL_UNIQUE_ID";
    /// <summary>
    /// Tag keys that InitIntelItem writes on an intel item. Code reading those fields back must use
    /// exactly these strings.
    /// </summary>
    public const string INTEL_ID_INT = "INTEL_ID_INT";
    public const string INTEL_SUBJECT = "INTEL_SUBJECT";
    public const string INTEL_CONTENT = "INTEL_CONTENT";
    public const string INTEL_AUTHOR = "INTEL_AUTHOR";
    public const string INTEL_TITLE = "INTEL_TITLE";
    /// <summary>
    /// World-level tag list holding the intelInit keys already spawned. SpawnRandomNewIntel both
    /// reads it and appends to it.
    /// </summary>
    public const string SPAWNED_INTEL_TAG_LIST = "SPAWNED_INTEL_TAG_LIST";
    /// <summary>
    /// Writes the id, subject, content, author and title into enabled tags on the item. It then
    /// sets the author as the item's manufacturer and attaches a content window built from the same
    /// title, author and content. As a result, the tags and the window carry identical text.
    /// </summary>
    public static void InitIntelItem(GameItem item, int id, string subject, 
                                    string content, string author, string title)
    {
        // Each tag is enabled and given its value inside the same ModifyTag callback.
        item.ModifyTag(INTEL_ID_INT,state=>state.Enable().SetInt(id),false); 
        item.ModifyTag(INTEL_SUBJECT,state=>state.Enable().SetString(subject),false);  
        item.ModifyTag(INTEL_CONTENT,state=>state.Enable().SetString(content),false);  
        item.ModifyTag(INTEL_AUTHOR,state=>state.Enable().SetString(author),false);  
        item.ModifyTag(INTEL_TITLE,state=>state.Enable().SetString(title),false);  
        // The author string passed in, "republic_navy" for every report here, also becomes the
        // item's manufacturer.
        item.EnableManufacturer(author);
        var window = DirectoryUtils.CreateIntelWindow(title, author, content, true, true, 150);
        item.SetContentWindow(window);

    }
    /// <summary>
    /// Key and initializer pairs that SpawnRandomNewIntel draws from; only reports listed here can
    /// be spawned at random. The key is what gets stored in SPAWNED_INTEL_TAG_LIST, so keys must
    /// stay unique and unchanged for recorded lists to keep matching entries.
    /// </summary>
    public static List<(string,Action<GameItem>)> intelInit = new List<(string, Action<GameItem>)>()
    {
        ("p1",InitPastelP1),
        ("p2",InitPastelP2),
        ("p3",InitPastelP3),
        ("n1",InitNeuralN1),
        ("w1",InitWatchW1),
    };
    /// <summary>
    /// Sets the blue intel sprite, display name, description and a unit value of 200, then passes
    /// the report text to InitIntelItem. The other report initializers below follow this same
    /// pattern, differing only in text, subject key and title.
    /// </summary>
    public static void InitPastelP1(GameItem item)
    {
        item.SetSpriteAndShape("Items/items_misc", "intel_blue");
        item.name = "Intel Report on pastel #1";
        item.shortDescription = "An intel folder with a non-fungible token certifying its authenticity. This one is a fundamental introduction on pastel.";
        item.unitValue = 200;
        
        var title="pastel, a National Security Risk";
        var content = "pastel deserve its title of megacorp better than any existing corporation.";
        // The subject "pastel" groups this with the other pastel reports, and each of them passes
        // 1 as the id.
        InitIntelItem(item, 1, "pastel", content, "republic_navy", title);
    }

    public static void InitPastelP2(GameItem item)
    {
        item.SetSpriteAndShape("Items/items_misc", "intel_blue");
        item.name = "Intel Report on pastel #2";
        item.shortDescription = "An intel folder with a non-fungible token certifying its authenticity. This one is about pastel's greatest product, the Nutrifruit.";
        item.unitValue = 200;
        
        var title="The Nutrifruit";
        var content = "pastel deserve its title of megacorp better than any existing corporation.";
        InitIntelItem(item, 1, "pastel", content, "republic_navy", title);
    }
    public static void InitPastelP3(GameItem item)
    {
        item.SetSpriteAndShape("Items/items_misc", "intel_blue");
        item.name = "Intel Report on pastel #3";
        item.shortDescription = "An intel folder with a non-fungible token certifying its authenticity. This one is a fundamental introduction on pastel.";
        item.unitValue = 200;
        
        var title="Post Nutrifruit pastel, a transformation";
        var content = "pastel deserve its title of megacorp better than any existing corporation.";
        InitIntelItem(item, 1, "pastel", content, "republic_navy", title);
    }
    
    public static void InitNeuralN1(GameItem item)
    {
        item.SetSpriteAndShape("Items/items_misc", "intel_blue");
        item.name = "Intel Report on Neural Church #1";
        item.shortDescription = "An intel folder with a Republic Naval Intelligence non-fungible token certifiying its authenticity. This one is a fundamental introduction on the Neural Church.";
        item.unitValue = 200;
        
        var title="Neural Church";
        var content = "The Neural Church is a post-rift religious group who workship a powerful sentient AI as their God.  The AI's primary directive is to assist and improve Human's live. It is said that the AI create personalized nutrition plan to maintain a good mood and energy. It will design medication tailored to a individual's genetic to avoid any side effect. It act as an mental health council and can find the most compatible mate for its members. Those services provided to its members greatly improve their lives. Like many other post-rift religions and cults, the desperate situation of the Subspace make it popular quickly. The R.N.I. is currently not aware of the exact origin of the Neural Church. ";
        // The subject key "neural" is shared with the second Neural Church report, while the
        // Neural Watch report uses "watch".
        InitIntelItem(item, 1, "neural", content, "republic_navy", title);
    }
    public static void InitNeuralN2(GameItem item)
    {
        item.SetSpriteAndShape("Items/items_misc", "intel_blue");
        item.name = "Intel Report on Neural Church #2";
        item.shortDescription = "An intel folder with a Republic Naval Intelligence non-fungible token certifiying its authenticity. This intel is about Neural Church's Spacer Doc.";
        item.unitValue = 200;
        
        var title="Neural Church's Spacer Doc";
        var content = "The Neural Church is a religious group who workship a powerful sentient AI as their God.  The AI's primary directive is to assist and improve Human's live.";
        InitIntelItem(item, 1, "neural", content, "republic_navy", title);
    }
    
    public static void InitWatchW1(GameItem item)
    {
        item.SetSpriteAndShape("Items/items_misc", "intel_blue");
        item.name = "Intel Report on Neural Watch #1";
        item.shortDescription = "An intel folder with a non-fungible token certifying its authenticity. This one is a fundamental introduction on pastel.";
        item.unitValue = 200;
        
        var title="The Neural Watch";
        var content = "Considered to be a terrorist group. The Neural Watch is a extremist branch of the Neural Church. Just like the Church itself, it is a post-rift faction. The Watch believe that the Neural Church has become weak and that they are not doing enough to propagate their AI God. They believe that uniting all people under their AI God to be the most important thing and are ready resort to violence to reach their goals. The Watch has made attacks with goal to destabilize the Subspace until people turn to their AI God for salvation. The Neural Church itself has publicly rejected The Watch from the beginning and have denounced their actions. Nevertheless some officers of the RNI believe that there is some ties existing between the two groups.";
        InitIntelItem(item, 1, "watch", content, "republic_navy", title);
    }
    
    public static void InitRepublicR1(GameItem item)
    {
        item.SetSpriteAndShape("Items/items_misc", "intel_blue");
        item.name = "Intel Report on the Republic #1";
        item.shortDescription = "An intel folder with a non-fungible token certifying its authenticity. This one is an introduction on history of the republic.";
        item.unitValue = 200;
        
        var title="The Republic";
        var content = "pastel deserve its title of Megacorp better than any existing corporation.";
        // The four Republic reports share the subject key "republic".
        InitIntelItem(item, 1, "republic", content, "republic_navy", title);
    }
    
    public static void InitRepublicR2(GameItem item)
    {
        item.SetSpriteAndShape("Items/items_misc", "intel_blue");
        item.name = "Intel Report on the Republic #2";
        item.shortDescription = "An intel folder with a non-fungible token certifying its authenticity. This one is an report on the state of the republic post-rift.";
        item.unitValue = 200;
        
        var title="The Republic, Post Rift.";
        var content = "pastel deserve its title of Megacorp better than any existing corporation.";
        InitIntelItem(item, 1, "republic", content, "republic_navy", title);
    }
    
    public static void InitRepublicR3(GameItem item)
    {
        item.SetSpriteAndShape("Items/items_misc", "intel_blue");
        item.name = "Intel Report on the Republic #3";
        item.shortDescription = "An intel folder with a non-fungible token certifying its authenticity. This one is an introduction on the Republic Naval Intelligence.";
        item.unitValue = 200;
        
        var title="The Republic Navy Intelligence";
        var content = "Nicknamed the Watchful Eyes of the Republic. The Republic Navy Intelligence (R.N.I.) is a Navy Component under the Fleet Forces Command. We are the oldest member of the Republic Intelligence Community. Our mission is gather information on the developments and activities of foreign navies; protecting the Republic's resources and interests; monitoring and countering threats; providing technical, operational, and tactical support to the Republic Navy and its partners;";
        InitIntelItem(item, 1, "republic", content, "republic_navy", title);
    }
    
    public static void InitRepublicR4(GameItem item)
    {
        item.SetSpriteAndShape("Items/items_misc", "intel_blue");
        item.name = "Intel Report on the Republic #4";
        item.shortDescription = "An intel folder with a non-fungible token certifying its authenticity. This one is classified briefing on the Republic Special Warfare Forces.";
        item.unitValue = 200;
        
        var title="The Republic Navy Intelligence";
        var content = "Nicknamed the Dagger of the Republic. The Special Warfare Forces is a unified command that oversee the Republic's special forces from all branches of the armed forces. Working closely with the Republic's Intelligence Community, they are relied upon during hostage crisis, counter-terror operation, anti-pirate operation, direct action and special reconnaissance.";
        InitIntelItem(item, 1, "republic", content, "republic_navy", title);
    }

    /// <summary>
    /// Creates a fresh intel_item and turns it into a report whose key is not yet in
    /// SPAWNED_INTEL_TAG_LIST, then records that key. Once every key in intelInit is recorded, the
    /// item is returned as created, with no initializer applied.
    /// </summary>
    public static GameItem SpawnRandomNewIntel()
    {
        var intel = DirectoryMaster.Item("intel_item", true);
        var curList = MetaHelper.RetrieveListInWorldTagSystem(SPAWNED_INTEL_TAG_LIST);
        // With nothing recorded yet, every entry is available, so the pick is made straight from
        // intelInit without building a pool.
        if (curList.Count == 0)
        {
            var selected = RNG.GetRandomInt(0, intelInit.Count-1);
            intelInit[selected].Item2(intel);
            // Appending the key is the only thing that keeps this report out of the pool on later
            // calls.
            MetaHelper.AppendStringInWorldTagSystem(SPAWNED_INTEL_TAG_LIST,intelInit[selected].Item1);
            return intel;
        }
        var availableReports = new List<(string, Action<GameItem>)>();

        // The pool is built in table order from the entries not yet recorded. For example, with p1
        // and n1 recorded, the pool is p2, p3, w1, and the random index is drawn with 0 and 2 as
        // its bounds.
        foreach (var stuff in intelInit)
        {
            if (!curList.Contains(stuff.Item1))
            {
                availableReports.Add(stuff);
            }
        }

        // Every listed report has already been spawned. The caller still gets an item, but it has
        // no intel tags, name or sprite set by this class.
        if (availableReports.Count == 0)
        {
            return intel;
        }
        // The random pick comes from the filtered pool, so the key recorded below is always one
        // that was not in the list before.
        var selFromPool = RNG.GetRandomInt(0, availableReports.Count-1);
        availableReports[selFromPool].Item2(intel);
        MetaHelper.AppendStringInWorldTagSystem(SPAWNED_INTEL_TAG_LIST,availableReports[selFromPool].Item1);
        return intel;
    }
    /// <summary>
    /// Creates one item for each of four identifiers and offers each to the inventory element held
    /// by EmporiumEntry.Instance through TryAcceptAll. All four calls use the same arguments.
    /// </summary>
    public static void SpawnDebugSupplyCrate()
    {
        var inv = EmporiumEntry.Instance.invElement;
        GraphUtils.TryAcceptAll(inv, DirectoryMaster.Item("sec_box", true), -1);
        GraphUtils.TryAcceptAll(inv, DirectoryMaster.Item("evidence_box", true), -1);
        GraphUtils.TryAcceptAll(inv, DirectoryMaster.Item("sec_keycard", true), -1);
        GraphUtils.TryAcceptAll(inv, DirectoryMaster.Item("cmd_keycard", true), -1);
    }

    /// <summary>
    /// Sets up the page by hand rather than through IntelHelper.InitTutorialPage. It assigns the
    /// page sprite and an activation callback that opens the paper UI with this title, body and
    /// signature.
    /// </summary>
    public static GameItem CreateTodoList()
    {
        var title = "Todo List";
        var body = "\n-Visit the Inventor\n-Acquire a Furnace to smelt Ingot from scrap metal\n-Visit the Supermarket\n";
        var signature = "";
        GameItem item = DirectoryMaster.Item("tutorial_page", true);
        item.SetSpriteAndShape("Items/itematlas", "page2");
        // The delegate captures the local strings, so every activation shows the same text; its
        // item, inventory and slot arguments are not used.
        item.onActivateSlotItemFunc = delegate(GameItem curItem, GameInventory curInv, SlotMarker marker)
        {
            PaperUIManager.Instance.OpenUI(title, body, signature, 2);
        };
        // The item's name is the note's title, matching the heading shown in the paper UI.
        item.name = title;
        return item;
    }
    /// <summary>
    /// Hands title, body and signature to IntelHelper.InitTutorialPage for setup, then names the
    /// item after the title. CreateMentorNote3 below works the same way.
    /// </summary>
    public static GameItem CreateNoteSupplyCrate()
    {
        var title = "Mentor's Note: Marketplace Requests";
        var body = " \n Factions and individuals will publicly post time sensitive item bounties on Marketplace Requests. Sometime during shortages to keep their organization running.\n Fulfilling a Request will also boost your reputation with that faction.\n \n \n ";
        var signature = "-The Mentor";
        GameItem item = DirectoryMaster.Item("tutorial_page", true);
        IntelHelper.InitTutorialPage(item, title, body, signature);
        item.name = title;
        return item;
    }

    public static GameItem CreateMentorNote3()
    {
        var title = "Mentor's Note : Rent and The Landlord";
        // The body is one string with embedded newlines, which are passed unchanged to the
        // tutorial page.
        var body = " The Landlord will come to collect the rent every 7 days. With the current market, your rent is likely to increase every week. \n Make sure you have the credits in hand, otherwise you will be evicted, and that's over for you. If you don't have the rent, the Landlord might be lenient on your first time and might collect it next week along with that's week rents";
        var signature = "-The Mentor";
        GameItem item = DirectoryMaster.Item("tutorial_page", true);
        IntelHelper.InitTutorialPage(item, title, body, signature);
        item.name = title;
        return item;
    }
}
