/// <summary>
/// Five static factories each build a one-off buying customer tied to a shortage in one goods
/// category. Each runs the same steps in the same order. It sets the identity, faction, sprite, a
/// randomized budget, BUY intent and a cooldown. It then asks StoreEventManager for that category's
/// shortage level and picks a two-line dialogue from it. Finally it adds the category tags the
/// client buys, appends the basic dialog, and calls CompleteClientCreation just before returning.
/// </summary>
public class StoreClientListShortage
{
    public static StoreClient CreateFoodShortageClient()
    {
        StoreClient client = new StoreClient();
        client.identifier = "food_shortage_client";
        client.displayName = LocHelper.GetLocalizedClientName("name_lower_level_citizen");
        client.clientFaction = "FACTION_LOWER_LEVEL";
        client.spriteName = SpriteDict.GetRandomLowerLevelSpriteName();
        // The budget is a fixed base plus a random extra, so a roll of 40 gives a budget of 140.
        client.SetBudget(100 + RNG.GetRandomInt(25, 75));
        client.clientIntent = StoreClient.ClientIntent.BUY;
        client.cooldown = 2;

        // Only a level of exactly 2 takes the harsher lines; any other value, 1, 0 or otherwise,
        // falls through to the severity 1 lines in the else branch.
        bool isSeverity2 = StoreEventManager.GetShortageType("FOOD") == 2;

        if (isSeverity2)
        {
            // NextDialogue chains a second entry after the first, so the client speaks the two
            // localized texts in this order.
            client.mainDialogue
                .SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_shortage_food_sev2_1"))
                .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_shortage_food_sev2_2"));
        }
        else
        {
            client.mainDialogue
                .SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_shortage_food_sev1_1"))
                .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_shortage_food_sev1_2"));
        }

        // FOOD is the only tag, so this client is set up to buy goods carrying that tag alone.
        client.clientBuyingTagList.Add("FOOD");

        client.AddBasicDialog();


        // CompleteClientCreation comes last, after every field, tag and dialogue entry has been
        // set.
        client.CompleteClientCreation();
        return client;
    }

    public static StoreClient CreateMedicalShortageClient()
    {
        StoreClient client = new StoreClient();
        client.identifier = "medical_shortage_client";
        client.displayName = LocHelper.GetLocalizedClientName("name_worried_resident");
        client.clientFaction = "FACTION_LOWER_LEVEL";
        client.spriteName = SpriteDict.GetRandomLowerLevelSpriteName();
        // The base is 120 here, so a roll of 30 gives a budget of 150.
        client.SetBudget(120 + RNG.GetRandomInt(30, 80));
        client.clientIntent = StoreClient.ClientIntent.BUY;
        client.cooldown = 2;

        // As with food, a level of 2 selects the sev2 keys and every other value selects the sev1
        // keys.
        bool isSeverity2 = StoreEventManager.GetShortageType("MEDICAL") == 2;

        if (isSeverity2)
        {
            client.mainDialogue
                .SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_shortage_medical_sev2_1"))
                .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_shortage_medical_sev2_2"));
        }
        else
        {
            client.mainDialogue
                .SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_shortage_medical_sev1_1"))
                .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_shortage_medical_sev1_2"));
        }

        client.clientBuyingTagList.Add("MEDICAL");

        client.AddBasicDialog();


        client.CompleteClientCreation();
        return client;
    }

    public static StoreClient CreateSubstanceShortageClient()
    {
        StoreClient client = new StoreClient();
        client.identifier = "substance_shortage_client";
        client.displayName = LocHelper.GetLocalizedClientName("name_shady_addict");
        client.clientFaction = "FACTION_LOWER_LEVEL";
        // This client draws from the shady sprite pool and has the smallest base budget of the
        // five, 80 plus a roll.
        client.spriteName = SpriteDict.GetRandomShadySpriteName();
        client.SetBudget(80 + RNG.GetRandomInt(20, 50));
        client.clientIntent = StoreClient.ClientIntent.BUY;
        client.cooldown = 2;

        bool isSeverity2 = StoreEventManager.GetShortageType("SUBSTANCE") == 2;

        if (isSeverity2)
        {
            client.mainDialogue
                .SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_shortage_substance_sev2_1"))
                .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_shortage_substance_sev2_2"));
        }
        else
        {
            client.mainDialogue
                .SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_shortage_substance_sev1_1"))
                .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_shortage_substance_sev1_2"));
        }

        client.clientBuyingTagList.Add("SUBSTANCE");

        client.AddBasicDialog();

        client.CompleteClientCreation();
        return client;
    }

    public static StoreClient CreateWeaponArmorShortageClient()
    {
        StoreClient client = new StoreClient();
        client.identifier = "weapon_armor_shortage_client";
        client.displayName = LocHelper.GetLocalizedClientName("name_tense_local");
        client.clientFaction = "FACTION_LOWER_LEVEL";
        client.spriteName = SpriteDict.GetRandomLowerLevelSpriteName();
        // This has the largest base budget, 200, and a cooldown of 3 rather than the 2 used by the
        // food, medical and substance clients.
        client.SetBudget(200 + RNG.GetRandomInt(50, 100));
        client.clientIntent = StoreClient.ClientIntent.BUY;
        client.cooldown = 3;

        // Either category at level 2 wins: with WEAPON at 1 and ARMOR at 2, isSeverity2 is true
        // and the sev2 lines are used, even though WEAPON alone would choose sev1.
        bool isSeverity2 = StoreEventManager.GetShortageType("WEAPON") == 2 || StoreEventManager.GetShortageType("ARMOR") == 2;
        bool isSeverity1 = StoreEventManager.GetShortageType("WEAPON") == 1 || StoreEventManager.GetShortageType("ARMOR") == 1;

        // There is no final else, so when neither category reads 1 or 2 the main dialogue gets no
        // shortage text and only the basic dialog is added.
        if (isSeverity2)
        {
            client.mainDialogue
                .SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_shortage_weapon_sev2_1"))
                .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_shortage_weapon_sev2_2"));
        }
        else if (isSeverity1)
        {
            client.mainDialogue
                .SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_shortage_weapon_sev1_1"))
                .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_shortage_weapon_sev1_2"));
        }

        // Both tags go on the same client, so it buys goods of either kind no matter which
        // category is short.
        client.clientBuyingTagList.Add("WEAPON");
        client.clientBuyingTagList.Add("ARMOR");

        client.AddBasicDialog();


        client.CompleteClientCreation();
        return client;
    }

    public static StoreClient CreateMaterialShortageClient()
    {
        StoreClient client = new StoreClient();
        client.identifier = "material_shortage_client";
        client.displayName = LocHelper.GetLocalizedClientName("name_scrap_dealer");
        client.clientFaction = "FACTION_LOWER_LEVEL";
        // The sprite comes from the scav pool, and the budget is 150 plus a roll, so a roll of 90
        // gives 240.
        client.spriteName = SpriteDict.GetRandomScavSpriteName();
        client.SetBudget(150 + RNG.GetRandomInt(40, 90));
        client.clientIntent = StoreClient.ClientIntent.BUY;
        client.cooldown = 3;

        bool isSeverity2 = StoreEventManager.GetShortageType("MATERIAL") == 2;

        if (isSeverity2)
        {
            client.mainDialogue
                .SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_shortage_material_sev2_1"))
                .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_shortage_material_sev2_2"));
        }
        else
        {
            client.mainDialogue
                .SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_shortage_material_sev1_1"))
                .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_shortage_material_sev1_2"));
        }

        client.clientBuyingTagList.Add("MATERIAL");

        // The basic dialog is appended after the two shortage lines, keeping the same step order
        // as the other four factories.
        client.AddBasicDialog();


        client.CompleteClientCreation();
        return client;
    }
}
