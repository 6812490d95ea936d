/*
 * Builds a character card that is both an item in the inventory grid and a combat participant. The
 * constructor sets up the visuals: portrait back and front layers with mirrored "fake" copies, and
 * health and morale bars. It also builds an examine window with ability, loot and organ slots, and
 * the equip slots: two weapon slots, two pockets and a backpack. Every combat and survival stat is
 * an integer tag in `state`, read and written through GetStat/SetStat and GetTagInt/SetTagInt.
 * Effects travel AppliedCombatEffect → ResolveEffect → DamageEntity/HealEntity: stats change at
 * once, while logs, float text and animations are queued on ActionQueue.current to play later in
 * order. Card/Uncard switch layouts, Validate redraws the bars from the stats, and barter
 * inventories are created lazily the first time any Barter method runs.
 */
using DG.Tweening;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class GameCharacterItem : GameItemElement, CombatEntity, DirectoryEntry
{
    /// <summary>
    /// The back layer sits under `inner` and the front layer is its child, so moving, flipping or
    /// scaling the back carries the front with it. The fake pair repeats the same sprites under
    /// `fakeInner`. SetCombatStateSprites and SetCharacterSprite copy sprites onto it, and Card
    /// copies pivot, scale and position onto the fake back layer.
    /// </summary>
    public TreeNodeRender characterBackground { get; 
        protected set;}
    public TreeNodeRender characterBackgroundFront { get; 
        protected set;}
    public TreeNodeRender characterFakeBackground { get; 
        protected set;}
    public TreeNodeRender characterFakeBackgroundFront { get; 
        protected set;}

    /// <summary>
    /// SetSpecies enables the species constant itself as a tag, then stores that same string as the
    /// value of SPECIES_TAG. A character can therefore be tested either by tag presence or by
    /// reading SPECIES_TAG's string.
    /// </summary>
    public const string SPECIES_TAG = "SPECIES_TAG";
    public const string SPECIES_XENO = "SPECIES_XENO";
    public const string SPECIES_HUMAN = "SPECIES_HUMAN";
    public const string SPECIES_ROBOT = "SPECIES_ROBOT";
    public const string GCI_SEATED_IN_SHIP_TAG = "GCI_SEATED_IN_SHIP_TAG";
    /// <summary>
    /// The eight bar renders are created once in the constructor. Validate sizes and places them,
    /// and ShowBars/HideBars switch them on or off together.
    /// </summary>
    private readonly TreeNodeRender healthBarOutline;
    private readonly TreeNodeRender healthBarBackground;
    private readonly TreeNodeRender healthBar;
    private readonly TreeNodeRender healthIcon;

    private readonly TreeNodeRender moraleBarOutline;
    private readonly TreeNodeRender moraleBarBackground;
    private readonly TreeNodeRender moraleBar;
    private readonly TreeNodeRender moraleIcon;
    
    /// <summary>
    /// Validate compares with a strict less-than, so at exactly 20 the normal icon is shown and at
    /// 19 the low icon.
    /// </summary>
    public int lowMorale = 20;
    public int lowHealth = 20;
    
    public bool isOrganMod = false;

    /// <summary>
    /// True while the character uses the card layout. The constructor and Card set it and Uncard
    /// clears it. While it is true, the steal-on-click handler does nothing and Validate shifts
    /// both bar icons 40 px to the left.
    /// </summary>
    public bool isCard { get; private set; }

    /// <summary>
    /// All five slots are assigned once in the constructor. The two private weapon and backpack
    /// slots are read by GetEntityWeaponAbility, Lock/Unlock and GetEquippedArmorItem.
    /// </summary>
    private GameSlotInventory backpackInventorySlot { get; }
    private GameSlotInventory primaryWeaponSlot { get; }
    private GameSlotInventory secondaryWeaponSlot { get; }
    public GameSlotInventory sideSlot1 { get; }
    public GameSlotInventory sideSlot2 { get; }

    /// <summary>
    /// Stays false until the constructor has created every bar render. Until then the Validate
    /// override does only the base work and touches none of the bar fields.
    /// </summary>
    private bool characterDone { get; set; }

    /// <summary>
    /// Set by Lock and cleared by Unlock, which Card also calls. While set, a click on the card
    /// does not steal the character's inventory.
    /// </summary>
    private bool isLocked = false;

    /// <summary>
    /// KillCurrentEntity sets this immediately, while isDead is set only when the queued death
    /// action runs. ResolveEffect, AppliedCombatEffect and AppliedOverTimeEffect check this flag,
    /// so later effects in the same turn are dropped.
    /// </summary>
    public bool isDeadLogic = false; // handles if 1 character killed multiple character in 1 turn

    /// <summary>
    /// Number of CombatStates values, six with the enum as written. It sizes stateBack/stateFront
    /// and is the stride SetCombatStateSprites uses to find a character's sprites in a sheet.
    /// </summary>
    public static int stateSize = System.Enum.GetNames(typeof(CombatStates)).Length;
    /// <summary>
    /// The base class always gets the fixed card atlas and sprite; the atlas and sprite passed in
    /// set only the portrait. Steps run in order: portrait and bar renders, examine window content,
    /// equip slots, click handler, then isCard/characterDone and ShowBars, then stat defaults. The
    /// final Validate draws the bars from those defaults.
    /// </summary>
    public GameCharacterItem(string identifier, string spriteAtlasPath, string spritePath, string name = "No Name") : base(identifier, "Items/characteratlas","character_card", new PixelWindow())
    {
        this.name = name;
        identifierName = identifier;
        EnableTag("humanoid", false);

        GridPixelElement examineElement = new GridPixelElement(3, 1);
        
        contentWindow.SetTitle(name);
        examineWindow = new PixelWindow();
        examineWindow?.AddParent(this);

        characterBackground = TreeNodeRender.Instantiate().SetParent(inner);
        characterBackground.image.sprite = RenderHandler.LoadFromAtlas(spriteAtlasPath, spritePath);
        characterBackground.image.SetNativeSize();
        // Pixels with alpha under 0.5 ignore raycasts, so only the visible figure counts as a hit.
        // Sharing background's eventHandler makes a click on the portrait run the same handlers as
        // a click on the card, including the steal handler registered further down.
        characterBackground.image.alphaHitTestMinimumThreshold = 0.5f;
        characterBackground.eventHandler = background.eventHandler;
        characterBackground.image.raycastTarget = true;
        characterBackground.image.enabled = true;

        characterBackgroundFront = TreeNodeRender.Instantiate().SetParent(characterBackground);
        characterBackgroundFront.image.SetNativeSize();
        characterBackgroundFront.image.alphaHitTestMinimumThreshold = 0.5f;
        characterBackgroundFront.eventHandler = background.eventHandler;
        characterBackgroundFront.image.raycastTarget = true;
        characterBackgroundFront.image.enabled = true;

        characterFakeBackground = TreeNodeRender.Instantiate().SetParent(fakeInner);
        // The fake back layer only copies the sprite. It gets no event handler or hit-test
        // settings here, unlike the real layers.
        characterFakeBackground.image.sprite = characterBackground.image.sprite;
        characterFakeBackground.image.SetNativeSize();
        characterFakeBackground.image.enabled = true;
        
        characterFakeBackgroundFront = TreeNodeRender.Instantiate().SetParent(characterFakeBackground);
        characterFakeBackgroundFront.image.enabled = true;

        //Health Bar
        healthBarOutline = TreeNodeRender.Instantiate().SetParent(inner);
        // Creation order fixes sibling order under `inner`, and Unity UI draws later siblings on
        // top. Outline, then background, then fill, then icon therefore stacks the fill over its
        // frame and the icon over all three; the morale bar repeats the same order.
        healthBarOutline.image.sprite = RenderHandler.current.healthBarOutline;
        healthBarOutline.image.SetNativeSize();
        healthBarBackground = TreeNodeRender.Instantiate().SetParent(inner);
        healthBarBackground.image.sprite = RenderHandler.current.healthBarBackground;
        healthBarBackground.image.SetNativeSize();
        healthBar = TreeNodeRender.Instantiate().SetParent(inner);
        healthBar.image.sprite = RenderHandler.current.healthBar;
        healthBar.image.SetNativeSize();
        healthIcon = TreeNodeRender.Instantiate().SetParent(inner);
        healthIcon.image.sprite = RenderHandler.current.healthIcon;
        healthIcon.image.SetNativeSize();

        //Morale Bar
        moraleBarOutline = TreeNodeRender.Instantiate().SetParent(inner);
        moraleBarOutline.image.sprite = RenderHandler.current.moraleBarOutline;
        moraleBarOutline.image.SetNativeSize();
        moraleBarBackground = TreeNodeRender.Instantiate().SetParent(inner);
        moraleBarBackground.image.sprite = RenderHandler.current.moraleBarBackground;
        moraleBarBackground.image.SetNativeSize();
        moraleBar = TreeNodeRender.Instantiate().SetParent(inner);
        moraleBar.image.sprite = RenderHandler.current.moraleBar;
        moraleBar.image.SetNativeSize();
        moraleIcon = TreeNodeRender.Instantiate().SetParent(inner);
        moraleIcon.image.sprite = RenderHandler.current.moraleIcon;
        moraleIcon.image.SetNativeSize();

        examineWindow.Attach(examineElement);

        // ability inventory
        GameGridInventory abilityInventory = new GameGridInventory(6, 8);
        // The ability grid and the loot grid both accept only items tagged "ability". They differ
        // in size, in scrolling, and in slotPriorityFunc returning 1 versus 0 whatever its three
        // arguments.
        abilityInventory.EnableTag("ability");
        abilityInventory.slotPriorityFunc = (_,_,_) => 1;
        abilityInventory.mayInventoryAddItemFunc = (item, inv) => item.IsTag("ability");
        examineElement.Attach(abilityInventory);

        // loot inventory
        GameGridScrollableInventory lootInventory = new GameGridScrollableInventory(8, 10, 200, 0.5f);
        lootInventory.EnableTag("ability");
        lootInventory.slotPriorityFunc = (_, _, _) => 0;
        lootInventory.mayInventoryAddItemFunc = (item, inv) => item.IsTag("ability");
        examineElement.Attach(lootInventory);
        
        // Two rows of three slots: lungs flanking the heart on top, kidneys flanking the liver
        // below. OrganHelper is called with true for the slot stored as left and false for the one
        // stored as right.
        GridPixelElement organElement = new GridPixelElement(1, 2);
        organElement.isCentered = true;
        organElement.justifyWidth = true;
        examineElement.Attach(organElement);
        
        GridPixelElement topOrgans = new GridPixelElement(3, 1);
        GridPixelElement bottomOrgans = new GridPixelElement(3, 1);
        
        GameSlotInventory leftLung = OrganHelper.CreateLungSlot(true);
        GameSlotInventory heart = OrganHelper.CreateHeartSlot();
        GameSlotInventory rightLung = OrganHelper.CreateLungSlot(false);
        topOrgans.Attach(leftLung);
        topOrgans.Attach(heart);
        topOrgans.Attach(rightLung);
        
        GameSlotInventory leftKidney = OrganHelper.CreateKidneySlot(true);
        GameSlotInventory liver = OrganHelper.CreateLiverSlot();
        GameSlotInventory rightKidney = OrganHelper.CreateKidneySlot(false);
        bottomOrgans.Attach(leftKidney);
        bottomOrgans.Attach(liver);
        bottomOrgans.Attach(rightKidney);
        
        organElement.Attach(topOrgans);
        organElement.Attach(bottomOrgans);
        
        // Two columns placed in contentWindow. The left column is a 1×4 stack of primary weapon,
        // secondary weapon and two pockets; the right column holds the backpack slot.
        GridPixelElement checkColumn = new GridPixelElement(2, 1);
        checkColumn.isCentered = true;
        checkColumn.justifyWidth = false;
        contentWindow.Attach(checkColumn);
        
        GridPixelElement gridInventory = new GridPixelElement(1, 4);
        checkColumn.Attach(gridInventory, 0, 0);

        //primary weapon slot
        GameSlotInventory primaryWeaponSlot =
            new GameSlotInventory("Items/itematlas", "outline_weapon", false, false);
        this.primaryWeaponSlot = primaryWeaponSlot;
        primaryWeaponSlot.SetTooltipName("[Primary Weapon Slot]");
        // Either weapon slot takes any item that has an ability, but GetEntityWeaponAbility reads
        // only the primary one. Priorities down the stack are 3, 2, 1 and 0.
        primaryWeaponSlot.mayInventoryAddItemFunc = (item, inv) => item.ability != null;
        primaryWeaponSlot.slotPriorityFunc = (_, _, _) => 3;
        gridInventory.Attach(primaryWeaponSlot, 0, 0);

        //second weapon slot
        GameSlotInventory secondaryWeaponSlot =
            new GameSlotInventory("Items/itematlas", "outline_weapon", false, false);
        this.secondaryWeaponSlot = secondaryWeaponSlot;
        secondaryWeaponSlot.SetTooltipName("[Secondary Weapon Slot]");
        secondaryWeaponSlot.mayInventoryAddItemFunc = (item, inv) => item.ability != null;
        secondaryWeaponSlot.slotPriorityFunc = (_, _, _) => 2;
        gridInventory.Attach(secondaryWeaponSlot, 0, 1);

        //equipment slot 1
        GameSlotInventory equipmentSlot1 =
            new GameSlotInventory(2, 2, false, false);
        // A pocket takes any item whose width and height are each at most 4 and that is not tagged
        // "backpack". For example, a 3×4 item fits, while a 3×5 item or any backpack is refused.
        equipmentSlot1.mayInventoryAddItemFunc = (item, inv) => item.shape.width <= 4 && item.shape.height <= 4 && !item.IsTag("backpack");
        equipmentSlot1.slotPriorityFunc = (_, _, _) => 1;
        this.sideSlot1 = equipmentSlot1;
        equipmentSlot1.SetTooltipName("[Pocket Slot]");
        gridInventory.Attach(equipmentSlot1, 0, 2);

        //equipment slot 2
        GameSlotInventory equipmentSlot2 =
            new GameSlotInventory(2, 2, false, false);
        equipmentSlot2.mayInventoryAddItemFunc = (item, inv) => item.shape.width <= 4 && item.shape.height <= 4 && !item.IsTag("backpack");
        equipmentSlot2.slotPriorityFunc = (_, _, _) => 0;
        this.sideSlot2 = equipmentSlot2;
        equipmentSlot2.SetTooltipName("[Pocket Slot]");
        
        gridInventory.Attach(equipmentSlot2, 0, 3);

        //backpackItemSlot
        GameSlotInventory backpackItemSlot =
            new GameSlotInventory("Items/itematlas", "outline_backpack", true, false);
        this.backpackInventorySlot = backpackItemSlot;
        backpackItemSlot.SetTooltipName("[Backpack Slot]");
        // The passthrough function answers true for every call. Only items tagged both
        // "equippable" and "backpack" may be placed here.
        backpackItemSlot.slotSearchPassthroughForItemFunc = (_, _, _, _) => true;
        backpackItemSlot.mayInventoryAddItemFunc = (item, inv) => item.IsTag("equippable") && item.IsTag("backpack");
        checkColumn.Attach(backpackItemSlot, 1, 0);

        //card logic controls
        background.eventHandler.mouseClickFunc.Add(delegate
        {
            // Stealing needs all three conditions: the character is not locked, is out of the card
            // layout (after Uncard), and a raid is in progress. The handler returns true only when
            // it called StealCharacterInventory. Since the constructor leaves isCard true, a new
            // character cannot be stolen from until Uncard runs.
            if (isLocked || isCard || !GameMaster.current.InRaid())
                return false;
            
            GameMaster.current.raidScene.StealCharacterInventory(this);
            return true;
        });

        // Both flags are set only after every bar render exists. From here on Validate runs its
        // full layout, and ShowBars can enable the bar images.
        isCard = true;
        characterDone = true;
        ShowBars();

        currentSelectedAbility = null;
        abilityEffects = new List<CombatAbilityEffect>();
        abilityEffectsToBeApplied = new List<CombatAbilityEffect>();
        combatAI = new CombatAI();

        // Every EffectType stat is first written as 0, so any stat not given a default below reads
        // 0 rather than whatever the tag held.
        foreach(CombatEntity.EffectType effectType in System.Enum.GetValues(typeof(CombatEntity.EffectType))){
            SetStat(effectType, 0);
        }
        maxAction = 1;
        action = 1;
        
        // SetStat does no clamping, so writing health before maxHealth is harmless. With
        // deathchance 100, CheckDeathDoor's roll of 0–99 is always below it, so this character
        // dies every time its health runs out.
        health = 100;
        maxHealth = 100;
        accuracyPercentage = 70;
        criticalChanceDealing = 10;
        reaction = 10;
        damagePercentage = 100;
        criticalChanceReceving = 0;
        criticalDamageModifierDealing = 100;
        criticalDamageModifierReceving = 0;
        deathchance = 100;
        priority = 5;
        dodge = 1;
        isDead = false;
        
        this.name = name;
        // Calories start at 600 of 1000 while the other survival values start full.
        // Survival.CheckSurvivalEffect then sees these values before Validate draws the bars.
        maxMicroNutriment = 1000;
        currentMicroNutriment = 1000;

        maxCalorie = 1000;
        currentCalorie = 600;

        maxThirst = 1000;
        currentThirst = 1000;

        maxMorale = 100;
        currentMorale = 100;

        Survival.CheckSurvivalEffect(this);
        Validate();
    }

    /// <param name="index ">
    /// Change character back and front sprite to the corresponding combat states.
    /// </param>  
    public GameCharacterItem SetCombatStateSprites(string characterSheetName, int index)
    {
        int offsetIndex = (stateSize * 2) * index;
        for (int i = 0; i < stateSize; i++)
        {
            stateBack[i] = RenderHandler.LoadFromAtlas("Characters/" + characterSheetName, characterSheetName + "_" + (offsetIndex + i));
            stateFront[i] = RenderHandler.LoadFromAtlas("Characters/" + characterSheetName, characterSheetName + "_" + (offsetIndex + stateSize + i));
        }
        characterBackground.image.sprite = stateBack[0];
        characterBackground.image.SetNativeSize();
        characterBackgroundFront.image.sprite = stateFront[0];
        characterBackgroundFront.image.SetNativeSize();

        characterFakeBackground.image.sprite = stateBack[0];
        characterFakeBackground.image.SetNativeSize();
        characterFakeBackgroundFront.image.sprite = stateFront[0];
        characterFakeBackgroundFront.image.SetNativeSize();

        // Running both layout methods so that the current one runs last reapplies its pivot, scale
        // and position to the new native-size sprites and leaves isCard unchanged. Card also calls
        // Unlock and raidScene.RestoreCharacterInventory, so that scene must exist whenever this
        // method runs.
        if (isCard) { Uncard(); Card(); }
        else { Card(); Uncard(); }

        Validate();
        return this;
    }

    /// <summary>
    /// Switches all eight bar images on. Validate calls ShowBars or HideBars on every pass
    /// depending on health, so a manual call lasts only until the next Validate.
    /// </summary>
    public void ShowBars()
    {
        moraleIcon.image.enabled = true;
        healthIcon.image.enabled = true;
        
        healthBar.image.enabled = true;
        healthBarBackground.image.enabled = true;
        healthBarOutline.image.enabled = true;

        moraleBar.image.enabled = true;
        moraleBarBackground.image.enabled = true;
        moraleBarOutline.image.enabled = true;

    }

    public void HideBars()
    {
        moraleIcon.image.enabled = false;
        healthIcon.image.enabled = false;

        healthBar.image.enabled = false;
        healthBarBackground.image.enabled = false;
        healthBarOutline.image.enabled = false;

        moraleBar.image.enabled = false;
        moraleBarBackground.image.enabled = false;
        moraleBarOutline.image.enabled = false;

    }

    /// <summary>
    /// Replaces only the back sprite and its fake copy; both front layers keep their sprites. It
    /// returns this as a GameItem so calls can be chained.
    /// </summary>
    public GameItem SetCharacterSprite(string spriteAtlasPath, string spritePath)
    {
        characterBackground.image.sprite = RenderHandler.LoadFromAtlas(spriteAtlasPath, spritePath);
        characterBackground.image.SetNativeSize();
        characterFakeBackground.image.sprite = characterBackground.image.sprite;
        characterFakeBackground.image.SetNativeSize();

        return this;
    }

    /// <summary>
    /// base.Validate runs first, and the rest is skipped until the constructor sets characterDone.
    /// Each pass picks the low or normal icons, places the icons, sizes each bar to half its stat,
    /// and stacks each bar above its icon. The portrait is dimmed and the bars hidden once health
    /// is 0 or below.
    /// </summary>
    public override void Validate()
    {
        base.Validate();
        if (!characterDone)
            return;
        
        moraleIcon.image.sprite = currentMorale < lowMorale ? RenderHandler.current.moraleIconLow : RenderHandler.current.moraleIcon;
        healthIcon.image.sprite = health < lowHealth ? RenderHandler.current.healthIconLow : RenderHandler.current.healthIcon;
        
        int moraleIconX = 54;
        int healthIconX = 64;
        
        // Icons sit at x 54 (morale) and 64 (health) in the in-scene layout, or 14 and 24 on a
        // card.
        if (isCard)
        {
            moraleIconX -= 40;
            healthIconX -= 40;
        }

        moraleIcon.rectTransform.anchoredPosition = new Vector2(moraleIconX, -95);
        healthIcon.rectTransform.anchoredPosition = new Vector2(healthIconX, -96);
        
        // Integer halves: health 59 of 100 gives a fill 29 px tall inside a 50 px background and a
        // 52 px outline. A maxMorale of 101 still gives 50.
        var halfMaxMorale = maxMorale / 2;
        var halfMorale = currentMorale / 2;
        var halfMaxHealth = maxHealth / 2;
        var halfHealth = health / 2;
        
        moraleBar.rectTransform.sizeDelta = new Vector2(moraleBar.rectTransform.sizeDelta.x, halfMorale);
        moraleBarBackground.rectTransform.sizeDelta = new Vector2(moraleBarBackground.rectTransform.sizeDelta.x, halfMaxMorale);
        moraleBarOutline.rectTransform.sizeDelta = new Vector2(moraleBarOutline.rectTransform.sizeDelta.x, halfMaxMorale + 2);

        // y is -96 plus the bar's height plus a small offset, so taller bars reach higher. For
        // health 60 of 100: fill height 30 at y -62, background at -96 + 52 + 2 = -42, and outline
        // at -96 + 52 + 3 = -41. The background and outline use the outline's height.
        moraleBar.rectTransform.anchoredPosition = new Vector2(moraleIconX + 2, -96 + moraleBar.rectTransform.sizeDelta.y + 4);
        moraleBarBackground.rectTransform.anchoredPosition = new Vector2(moraleIconX + 2, -96 + moraleBarOutline.rectTransform.sizeDelta.y + 2);
        moraleBarOutline.rectTransform.anchoredPosition = new Vector2(moraleIconX + 1, -96 + moraleBarOutline.rectTransform.sizeDelta.y + 3);
        
        healthBar.rectTransform.sizeDelta = new Vector2(healthBar.rectTransform.sizeDelta.x, halfHealth);
        healthBarBackground.rectTransform.sizeDelta = new Vector2(healthBarBackground.rectTransform.sizeDelta.x, halfMaxHealth);
        healthBarOutline.rectTransform.sizeDelta = new Vector2(healthBarOutline.rectTransform.sizeDelta.x, halfMaxHealth + 2);

        healthBar.rectTransform.anchoredPosition = new Vector2(healthIconX + 2, -96 + healthBar.rectTransform.sizeDelta.y + 4);
        healthBarBackground.rectTransform.anchoredPosition = new Vector2(healthIconX + 2, -96 + healthBarOutline.rectTransform.sizeDelta.y + 2);
        healthBarOutline.rectTransform.anchoredPosition = new Vector2(healthIconX + 1, -96 + healthBarOutline.rectTransform.sizeDelta.y + 3);

        // Only the back layer is tinted, to grey at half alpha; the front layer keeps its colour.
        // A Vector4 converts implicitly to a Unity Color here.
        if(health <= 0)
        {
            characterBackground.image.color = new Vector4(0.7f, 0.7f, 0.7f, 0.5f);
            HideBars();
        }
        else
        {
            characterBackground.image.color = new Vector4(1, 1, 1, 1);
            ShowBars();

        }
        
    }

    /// <summary>
    /// Places the item in the first valid slot found and accepts it once. When no slot qualifies,
    /// the null-conditional call does nothing and the item stays where it was.
    /// </summary>
    public void AddItem(GameItem item)
    {
        SlotMarker slot = TryFindOneValidInventorySlot(item);
        slot?.TryAcceptOnce();
    }

    /// <summary>
    /// Hides the card background and flips the portrait horizontally by pivoting it at its
    /// top-right and scaling x by -1, offset 28 px left. The fake layers are not touched, and
    /// contentWindow is locked.
    /// </summary>
    public void Uncard()
    {
        background.gameObject.SetActive(false);
        characterBackground.rectTransform.pivot = new Vector2(1, 1);
        characterBackground.rectTransform.localScale = new Vector2(-1, 1);
        characterBackground.rectTransform.anchoredPosition = new Vector2(-28, 0);
        contentWindow.Lock();
        isCard = false;
    }

    /// <summary>
    /// Unlock runs first, so the backpack slot is shown again. The rotator and inner offsets are
    /// reset, and the portrait is placed at 80% scale, 8 px in from the top-left, with the fake
    /// back layer copied to match. The character's inventory is then restored through
    /// GameMaster.current.raidScene.
    /// </summary>
    public void Card()
    {
        Unlock();
        background.gameObject.SetActive(true);
        rotator.rectTransform.anchoredPosition = Vector2.zero;
        inner.rectTransform.anchoredPosition = Vector2.zero;
        characterBackground.rectTransform.pivot = new Vector2(0, 1);
        characterBackground.rectTransform.localScale = new Vector2(0.8f, 0.8f);
        characterBackground.rectTransform.anchoredPosition = new Vector2(8, -8);
        characterFakeBackground.rectTransform.pivot = characterBackground.rectTransform.pivot;
        characterFakeBackground.rectTransform.localScale = characterBackground.rectTransform.localScale;
        characterFakeBackground.rectTransform.anchoredPosition = characterBackground.rectTransform.anchoredPosition;
        
        GameMaster.current.raidScene.RestoreCharacterInventory(this);
        contentWindow.Unlock();
        isCard = true;
    }

    /// <summary>
    /// The backpack slot is hidden unless it holds a combat backpack; an empty slot yields null,
    /// which `?? false` turns into hide.
    /// </summary>
    public void Lock()
    {
        isLocked = true;
        if(!(backpackInventorySlot.childItem?.isCombatBackpack ?? false))
            backpackInventorySlot.Hide();
    }

    public void Unlock()
    {
        isLocked = false;
        backpackInventorySlot.Show();
    }

    /// <summary>
    /// Reads the base `state` tags. The Modified variants read `modifiedState`, which no method in
    /// this class writes.
    /// </summary>
    public int GetTagInt(string tag)
    {
        return state.GetTag(tag).valueInt;
    }

    public int GetModifiedTagInt(string tag)
    {
        return modifiedState.GetTag(tag).valueInt;
    }

    public void SetTagInt(string tag, int value)
    {
        state.GetTag(tag).valueInt = value;
    }

    /// <summary>
    /// The stat's tag key is the enum member's name, so the health stat lives in the tag "health".
    /// </summary>
    public int GetStat(CombatEntity.EffectType type)
    {
        return state.GetTag(type.ToString()).valueInt;
    }

    public int GetModifiedStat(CombatEntity.EffectType type)
    {
        return modifiedState.GetTag(type.ToString()).valueInt;
    }

    public void SetStat(CombatEntity.EffectType type, int value)
    {
        var tagType = type.ToString();
        var state_tag = state.GetTag(tagType);
        state_tag.valueInt = value;
    }

    /// <summary>
    /// isPlayerControlled decides getTeam/getAdverseTeam. Each stat property below has no field of
    /// its own: it reads and writes the matching tag through GetStat/SetStat, so a write is visible
    /// at once to any code reading the tag.
    /// </summary>
    public bool isPlayerControlled { get; set; }
    public bool isDead { get; set; }
    public int reaction { get => GetStat(CombatEntity.EffectType.reaction); set => SetStat(CombatEntity.EffectType.reaction, value); }
    public int health { get => GetStat(CombatEntity.EffectType.health); set => SetStat(CombatEntity.EffectType.health, value); }
    public int maxHealth { get => GetStat(CombatEntity.EffectType.maxHealth); set => SetStat(CombatEntity.EffectType.maxHealth, value); }
    public int action { get => GetStat(CombatEntity.EffectType.action); set => SetStat(CombatEntity.EffectType.action, value); }
    public int maxAction { get => GetStat(CombatEntity.EffectType.maxAction); set => SetStat(CombatEntity.EffectType.maxAction, value); }
    public int accuracyPercentage { get => GetStat(CombatEntity.EffectType.accuracyPercentage); set => SetStat(CombatEntity.EffectType.accuracyPercentage, value); }
    public int damagePercentage { get => GetStat(CombatEntity.EffectType.damagePercentage); set => SetStat(CombatEntity.EffectType.damagePercentage, value); }
    public int deathchance { get => GetStat(CombatEntity.EffectType.deathchance); set => SetStat(CombatEntity.EffectType.deathchance, value); }
    public int criticalChanceDealing { get => GetStat(CombatEntity.EffectType.criticalChanceDealing); set => SetStat(CombatEntity.EffectType.criticalChanceDealing, value); }
    public int criticalChanceReceving { get => GetStat(CombatEntity.EffectType.criticalChanceReceving); set => SetStat(CombatEntity.EffectType.criticalChanceReceving, value); }
    public int criticalDamageModifierDealing { get => GetStat(CombatEntity.EffectType.criticalDamageModifierDealing); set => SetStat(CombatEntity.EffectType.criticalDamageModifierDealing, value); }
    public int criticalDamageModifierReceving { get => GetStat(CombatEntity.EffectType.criticalDamageModifierReceving); set => SetStat(CombatEntity.EffectType.criticalDamageModifierReceving, value); }
    public int priority { get => GetStat(CombatEntity.EffectType.priority); set => SetStat(CombatEntity.EffectType.priority, value); }
    public int dodge { get => GetStat(CombatEntity.EffectType.dodge); set => SetStat(CombatEntity.EffectType.dodge, value); }
    public List<CombatAbilityEffect> abilityEffects { get; set; }
    public CombatAbility currentSelectedAbility { get; set; }
    public List<CombatAbilityEffect> abilityEffectsToBeApplied { get; set; }
    public CombatAI combatAI { get; set; }


    /// <summary>
    /// Survival values use snake_case tag keys, unlike the combat stats, which use EffectType
    /// names.
    /// </summary>
    public int maxMicroNutriment { get => GetTagInt("max_micro_nutriment"); set => SetTagInt("max_micro_nutriment", value); }

    public int maxCalorie { get => GetTagInt("max_calorie"); set => SetTagInt("max_calorie", value); }

    public int maxThirst { get => GetTagInt("max_thirst"); set => SetTagInt("max_thirst", value); }

    public int maxMorale{ get => GetTagInt("max_morale"); set => SetTagInt("max_morale", value); }

    public int currentMicroNutriment { get => GetTagInt("current_micro_nutriment"); set => SetTagInt("current_micro_nutriment", value); }

    public int currentCalorie { get => GetTagInt("current_calorie"); set => SetTagInt("current_calorie", value); }

    public int currentThirst { get => GetTagInt("current_thirst"); set => SetTagInt("current_thirst", value); }

    public int currentMorale { get => GetTagInt("current_morale"); set => SetTagInt("current_morale", value); }

    /// <summary>
    /// Health changes immediately, clamped at maxHealth. For example, health 90, maxHealth 100 and
    /// healing 25 give healingDone 10 and health 100. The float text is queued after
    /// CombatManager's delay, and the log line is written only when no turn is being processed. A
    /// dead entity is left alone.
    /// </summary>
    public void HealEntity(int healing)
    {
        if (isDead)
            return;
        CombatEntity currentEntity = this;
        int healingDone = healing;
        if (healing + health > maxHealth)
        {
            healingDone = (maxHealth - health);
            health = maxHealth;
        } else
        {
            health += healing;
        }
        ActionQueue.current.Add(new EmptyAction(CombatManager.GetActionQueueDelay()).SetBeginFunc(delegate
        {
            SplashTextManager.Instance.DisplayFloatText(currentEntity, healingDone.ToString(), SplashTextManager.TextMode.Heal);
            if (!GameMaster.current.turnManager.isProcessingTurn)
                CombatLog.log(name + " was heal by " + healingDone.ToString() + " health", RenderHandler.ColorPalette.VeryLightGray);
        }));
    }

    /// <returns> True if entity is dead </returns>
    public bool DamageEntity(int damage, bool isArmorPercing = false)
    {
        int damageToDeal = -damage;

        CancelOverwatch();
        if (!isArmorPercing)
        {
            damageToDeal = HandleArmorItem(damage);
        }

        if(damageToDeal == 0)
        {
            CombatLog.log(name + "'s armor blocked all the damage.", RenderHandler.ColorPalette.VeryLightGray);
        }

        else if (health > damageToDeal)
        {
            health -= damageToDeal;
            ActionQueue.current.Add(
                new CharacterGameAction(this)
                .SetSyncTime(1)
                .ModulateColor(delegate (double currentTime)
                {
                    // Over a sync time of 1, the green and blue channels swing between 0 and 1 so
                    // the portrait pulses red. Its x offset meanwhile shakes ±5 px, four times as
                    // fast.
                    float greenBrightness = (Mathf.Cos((float)currentTime * 10) + 1) / 2;
                    return new Vector4(1, greenBrightness, greenBrightness, 1);
                })
                .ModulatePosition(delegate (double currentTime)
                {
                    return new Vector2((Mathf.Cos((float)currentTime * 40) * 5), 0);
                })
                .SetBeginFunc(delegate ()
                {
                    CombatLog.log(name + " received " + damageToDeal.ToString() + " damage.", RenderHandler.ColorPalette.VeryLightGray);
                    SplashTextManager.Instance.DisplayFloatText(this, damageToDeal.ToString(), SplashTextManager.TextMode.Damage);
                }
                )
            );
        }
        else
        {
            if (!isDead)
            {
                ActionQueue.current.Add(
                    new CharacterGameAction(this)
                    .SetSyncTime(1)
                    .ModulateColor(delegate (double currentTime)
                    {
                        float greenBrightness = (Mathf.Cos((float)currentTime * 10) + 1) / 2;
                        return new Vector4(1, greenBrightness, greenBrightness, 1);
                    })
                    .ModulatePosition(delegate (double currentTime)
                    {
                        return new Vector2((Mathf.Cos((float)currentTime * 40) * 5), 0);
                    })
                    .SetBeginFunc(delegate ()
                    {
                        CombatLog.log(name + " received " + damageToDeal.ToString() + " damage.", RenderHandler.ColorPalette.VeryLightGray);
                        SplashTextManager.Instance.DisplayFloatText(this, damageToDeal.ToString(), SplashTextManager.TextMode.Damage);
                    }
                    )
                );
                // Health is parked at 1 before the roll, so a survivor stays at 1. On death,
                // KillCurrentEntity's queued action sets 0 later. An already dead entity takes no
                // further change.
                health = 1;
                if (CheckDeathDoor())
                {
                    KillCurrentEntity();
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// The "dead" effect is applied before isDeadLogic is set, because AppliedCombatEffect returns
    /// early once that flag is true. Health 0, isDead and the greyed Validate happen only when the
    /// queued action runs 0.5 later. CombatManager is told at once when combat is active.
    /// </summary>
    public void KillCurrentEntity()
    {
        CombatAbilityEffect effectToApply = DirectoryMaster.CombatAbilityEffect("dead");
        AppliedCombatEffect(effectToApply, null);
        isDeadLogic = true;
        action = 0;

        ActionQueue.current.Add(new EmptyAction(0.5).SetBeginFunc(delegate
        {
            health = 0;
            isDead = true;
            CombatLog.log(name + " Died", RenderHandler.ColorPalette.VeryLightGray);
            Validate();
        }));
        if (GameMaster.current.InCombat())
        {
            CombatManager.Instance.EntityDied(this);
        }
    }

    /// <summary>
    /// Random.Range with ints excludes the upper bound, so rolls run 0–99 and death happens on roll
    /// &lt; deathchance. With deathchance 40, rolls 0–39 (40%) die and 40–99 survive. At 100 every
    /// roll dies and no roll message is queued.
    /// </summary>
    public bool CheckDeathDoor()
    {
        int rollResult = UnityEngine.Random.Range(0, 100);
        if (deathchance != 100)
        {
            ActionQueue.current.Add(new EmptyAction(0.5).SetBeginFunc(delegate ()
            {
                CombatLog.log(name + " rolled a " + rollResult + ", they need " + deathchance + " or more to survive", RenderHandler.ColorPalette.VeryLightGray);
                SplashTextManager.Instance.DisplayFloatText(this, "Death's Door", SplashTextManager.TextMode.Bleed);
            }));
        }
        if (rollResult < deathchance)
        {
            return true;
        }
        else
        {
            ActionQueue.current.Add(new EmptyAction(0.5).SetBeginFunc(delegate ()
            {
                CombatLog.log(name + " survived, this time...", RenderHandler.ColorPalette.VeryLightGray);
            }));
            return false;
        }
    }

    public void resetCurrentAction()
    {
        action = maxAction;
    }

    public CombatAbility GetSelectedAbility()
    {
        return currentSelectedAbility;
    }

    /// <summary>
    /// Returns the selected ability without clearing or otherwise changing the selection.
    /// </summary>
    public CombatAbility CastSelectedAbility()
    {
        CombatAbility castAbility = GetSelectedAbility();
        return castAbility;
    }

    /// <summary>
    /// Only effects aimed at damagePercentage are scaled, by damagePercentage + 100. With
    /// damagePercentage 100, a value of 5 becomes 1000.
    /// </summary>
    public void AppliedStatToEffect(CombatAbilityEffect effect)
    {
        if (effect.affectedStat == CombatEntity.EffectType.damagePercentage)
        {
            effect.value *= (damagePercentage + 100);
        }
    }

    /// <summary>
    /// Order: refill proficiency, clear the selection, tick effects (which may deal damage), update
    /// survival, then advance the action queue. Returns true when health is at or below 0 at that
    /// point. A kill from DamageEntity leaves health at 1 until its queued death action sets 0.
    /// </summary>
    public bool OnTurnStart()
    {
        ResetProficiency();
        currentSelectedAbility = null;
        UpdateCombatEffect();
        Survival.UpdateSurvival(this);
        ActionQueue.current.Next();

        if (health <= 0)
        {
            return true;
        }

        return false;
    }

    public void HandlePerkCrafty()
    {
        // Walks `effects`, not abilityEffects. Each perk present in PerkDirectory.craftPerks gets
        // its own RNG.Roll(1); on success, one soap or molotov cocktail is offered to this
        // character's inventories.
        foreach (CombatAbilityEffect effect in effects)
        {
            if (PerkDirectory.craftPerks.Contains(effect.identifier))
            {
                if (effect.identifier.Equals("perk_crafty"))
                {
                    if (RNG.Roll(1))
                    {
                        GraphUtils.TryAcceptAll(this, DirectoryMaster.Item("soap"));
                    }
                }
                if (effect.identifier.Equals("perk_pyromaniac"))
                {
                    if (RNG.Roll(1))
                    {
                        GraphUtils.TryAcceptAll(this, DirectoryMaster.Item("molotov_cocktail"));
                    }
                }
            }
        }
        
    }

    /// <summary>
    /// Only the first proficiency tag found, checked in the order medical, tactical, technical,
    /// ghetto, has its _CURRENT value refilled from its base value. A character holding two
    /// proficiencies refills just the first.
    /// </summary>
    public void ResetProficiency()
    {
        if (IsTag("MEDICAL_PROFICIENCY"))
        {
            SetTagInt("MEDICAL_PROFICIENCY_CURRENT", GetTagInt("MEDICAL_PROFICIENCY"));
        } 
        else if (IsTag("TACTICAL_PROFICIENCY"))
        {
            SetTagInt("TACTICAL_PROFICIENCY_CURRENT", GetTagInt("TACTICAL_PROFICIENCY"));
        }
        else if (IsTag("TECHNICAL_PROFICIENCY"))
        {
            SetTagInt("TECHNICAL_PROFICIENCY_CURRENT", GetTagInt("TECHNICAL_PROFICIENCY"));
        }
        else if (IsTag("GHETTO_PROFICIENCY"))
        {
            SetTagInt("GHETTO_PROFICIENCY_CURRENT", GetTagInt("GHETTO_PROFICIENCY"));
        }
    }

    /// <summary>
    /// Besides refilling proficiency, this drops the "action_free_mode" tag.
    /// </summary>
    public void CleanUpProficiency()
    {
        ResetProficiency();
        DisableTag("action_free_mode");
    }

    public bool IsAnyAbilitySelected()
    {
        if(currentSelectedAbility != null)
        {
            return true;
        }
        return false;
    }

    // called on new turn start
    public void UpdateCombatEffect()
    {
        // Each effect loses a turn and, if it is over-time, resolves again. Expired entries stay
        // in the list until EntityTurnDone. Counting down from the end lets resolving an effect
        // remove entries, as DamageEntity's CancelOverwatch does, without an index running past
        // the end.
        for (int i = abilityEffects.Count - 1; i >= 0; i--)
        {
            abilityEffects[i].DecrementDuration();
            AppliedOverTimeEffect(abilityEffects[i]);
        }
    }

    /// <summary>
    /// Undoes a buff's stat change by subtracting its value. For example, a +10 accuracy buff took
    /// 70 to 80 and reversing it returns 70. Non-buffs and effects with no stat are ignored.
    /// </summary>
    public void ReverseBuffStat(CombatAbilityEffect effect)
    {
        if (effect.IsBuff())
        {
            CombatEntity.EffectType type = effect.affectedStat;
            if (type != CombatEntity.EffectType.none)
                SetStat(type, (GetStat(type) - effect.value));
        }
    }

    /// <summary>
    /// Over time applied effect is applied each turn start until it's duration timeout
    /// </summary>
    public void AppliedOverTimeEffect(CombatAbilityEffect effect)
    {
        if (isDeadLogic)
            return;
        if (effect.IsOvertime())
        {
            ResolveEffect(effect, null);
        }
    }

    /// <summary>
    /// Chance is the caster's criticalChanceDealing plus this entity's criticalChanceReceving, and
    /// a null caster adds 0. The roll is 0–100 (101 outcomes), and roll &lt; chance is a crit. With
    /// 10 + 0, rolls 0–9 crit. The float text is always queued; the log line only when there is a
    /// caster.
    /// </summary>
    public bool IsCritialHit(CombatAbilityEffect effect, CombatEntity caster)
    {
        var receiver = this;
        int casterCritialChance = 0;
        if (caster != null)
        {
            casterCritialChance = caster.criticalChanceDealing;
        }
        int receiverCritialsReceivimgChance = criticalChanceReceving;
        int criticalChance = casterCritialChance + receiverCritialsReceivimgChance;
        if (UnityEngine.Random.Range(0, 101) < criticalChance)
        {
            ActionQueue.current.Add(new EmptyAction(0.5).SetBeginFunc(delegate ()
            {
                if (caster != null)
                    CombatLog.log(caster.name + " landed a crital hit on " + receiver.name + "!", RenderHandler.ColorPalette.VeryLightGray);
                SplashTextManager.Instance.DisplayFloatText(this, "Critial!", SplashTextManager.TextMode.Damage);
            }));
            return true;
        }
        return false;
    }

    /// <summary>
    /// Combat instant effect can be applied like damage, healing, buff, debuff applied each time or over time(bleed, burn, rejenerate)
    /// </summary>
    public void AppliedCombatEffect(CombatAbilityEffect effect, CombatEntity caster = null)
    {
        if (isDeadLogic)
            return;

        // With no caster (effects from events or from the character's own condition) the character is its own caster.
        caster ??= this;

        effect.HandlePerkOnEffectApply();
        effect.OnApply(this, caster);
        if (effect.IsInstant())
        {
            ResolveEffect(effect, caster);
        }
        else if((effect.identifier == "bleed_light" || effect.identifier == "bleed_heavy" || effect.identifier == "red_stim_bleed") && HaveEffect("coagulent"))
        {
            ActionQueue.current.Add(new EmptyAction(0.5).SetBeginFunc(delegate
            {
                CombatLog.log(name + " resisted bleeding!", RenderHandler.ColorPalette.VeryLightGray);
            }));
        }
        else if(effect.identifier == "toxin" && HaveEffect("antitoxin"))
        {
            ActionQueue.current.Add(new EmptyAction(0.5).SetBeginFunc(delegate
            {
                CombatLog.log(name + " resisted toxin!", RenderHandler.ColorPalette.VeryLightGray);
            }));
        }
        else if (effect.abilityEffectType == CombatAbilityEffect.EffectType.setOverwatch)
        {
            ActionQueue.current.Add(new EmptyAction(0.5).SetBeginFunc(delegate ()
            {
                CombatLog.log(name + " is set to overwatch " + effect.duration + " turns.", RenderHandler.ColorPalette.VeryLightGray);
                SplashTextManager.Instance.DisplayFloatText(caster, "On Overwatch");
            }));
            AddCombatEffect(effect);

        }
        else if (effect.abilityEffectType == CombatAbilityEffect.EffectType.setRetaliate)
        {
            ActionQueue.current.Add(new EmptyAction(0.5).SetBeginFunc(delegate ()
            {
                CombatLog.log(name + " is set to retaliate " + effect.duration + " turns.", RenderHandler.ColorPalette.VeryLightGray);
                SplashTextManager.Instance.DisplayFloatText(caster, "On Retaliation");
            }));
            AddCombatEffect(effect);
        }
        else if (effect.abilityEffectType == CombatAbilityEffect.EffectType.stun)
        {
            ActionQueue.current.Add(new EmptyAction(0.5).SetBeginFunc(delegate ()
            {
                CombatLog.log(name + " was stunned for " + effect.duration + " turns!", RenderHandler.ColorPalette.VeryLightGray);
                SplashTextManager.Instance.DisplayFloatText(this, "Stunned x" + effect.duration, SplashTextManager.TextMode.Stun);
            }));
            CancelOverwatch();
            CancelRetaliate();
            AddCombatEffect(effect);
        }
        else if (effect.abilityEffectType == CombatAbilityEffect.EffectType.berserk)
        {
            ActionQueue.current.Add(new EmptyAction(0.5).SetBeginFunc(delegate ()
            {
                CombatLog.log(name + " became berserk for " + effect.duration + " turns!", RenderHandler.ColorPalette.VeryLightGray);
            }));
            AddCombatEffect(effect);
        }
        else if (effect.IsBuff() || effect.IsOvertime())
        {
            // For a buff this applies the stat change now, and the stored entry is what
            // ReverseBuffStat undoes later. For an over-time effect this is the first tick, with
            // later ticks coming from UpdateCombatEffect.
            ResolveEffect(effect, caster);
            //in the case of healing over time add to over time and/or heal, in the case of bleed damage over time and/or heal
            if (effect.abilityEffectType == CombatAbilityEffect.EffectType.buff && !effect.isPermanent && !effect.isInvisible && !effect.isOutOfCombat)
            {
                ActionQueue.current.Add(new EmptyAction(0.5).SetBeginFunc(delegate ()
                {
                    SplashTextManager.Instance.DisplayFloatText(this, "Buffed x" + effect.duration, SplashTextManager.TextMode.Buffed);
                }));
            }
            else if (effect.abilityEffectType == CombatAbilityEffect.EffectType.debuff && !effect.isPermanent && !effect.isInvisible)
            {
                ActionQueue.current.Add(new EmptyAction(0.5).SetBeginFunc(delegate ()
                {
                    SplashTextManager.Instance.DisplayFloatText(this, "Debuffed x" + effect.duration, SplashTextManager.TextMode.Debuffed);
                }));
            }
            AddCombatEffect(effect);
        }
        PostAppliedEffect();
    }

    // Logic that is run regardless when effect is applied
    // mostly used for separate bleed effect handler
    public void PostAppliedEffect()
    {
        EffectHelper.UpdateBleedingEffect(this);
    }
    /// <summary>
    /// A repeated identifier extends the first matching entry's duration, then reverses the stat
    /// change the new copy already made in ResolveEffect. Example: a +10 accuracy, 2-turn buff
    /// applied twice takes 70 to 80, then to 90 on the second ResolveEffect, then merges to 4 turns
    /// and back to 80. Stacking extends time without stacking value.
    /// </summary>
    public void AddCombatEffect(CombatAbilityEffect effect)
    {
        if (abilityEffects.Any(x => x.identifier == effect.identifier))
        {
            CombatAbilityEffect current = abilityEffects.First(item => item.identifier == effect.identifier);
            current.duration += effect.duration;
            ReverseBuffStat(effect);
        }
        else
        {
            abilityEffects.Add(effect);
        }
    }

    /// <summary>
    /// Health effects below 0 become damage, doubled on a crit (-15 becomes -30), and go through
    /// DamageEntity. Effects above 0 heal, and 0 does nothing. Any other stat simply has the value
    /// added, with no clamping. Callback effects also run OnUpdate, after any stat change.
    /// </summary>
    public void ResolveEffect(CombatAbilityEffect effect, CombatEntity caster)
    {
        if (isDeadLogic)
            return;

        CombatEntity.EffectType type = effect.affectedStat;
        if (type != CombatEntity.EffectType.none)
        {
            if (type == CombatEntity.EffectType.health)
            {
                //init damage value, armor percing
                if (effect.value < 0)
                {
                    bool isArmorPercing = effect.IsArmorPercing();
                    int damage = effect.value;

                    //calculate critial hit
                    if(IsCritialHit(effect, caster))
                    {
                        damage = damage * 2;
                    }

                    //calculate damage with armor off
                    DamageEntity(damage, isArmorPercing);
                } 
                else if (effect.value > 0)
                {
                    //handle normal healing
                    HealEntity(effect.value);
                }
            }
            else
                SetStat(type, GetStat(type) + effect.value);
        }

        if (effect.abilityEffectType == CombatAbilityEffect.EffectType.callback)
        {
            effect.OnUpdate(this, caster);
        }
    }

    public void OnCombatStart()
    {
    }

    /// <summary>
    /// AI or player chooser select one of the abilities for their turn
    /// </summary>
    public void SelectAbility(CombatAbility combatAbility)
    {
        currentSelectedAbility = combatAbility;
    }

    /// <summary>
    /// Check if entity has a duplicate of combat effect(like ignited)
    /// </summary>
    public bool HasEffect(CombatAbilityEffect effect)
    {
        foreach (CombatAbilityEffect ce in abilityEffects)
        {

            if (effect.id == ce.id)
            {
                return true;
            }
        }
        return false;
    }

    public bool HasEffectType(CombatAbilityEffect.EffectType effectType)
    {
        foreach (CombatAbilityEffect ce in abilityEffects)
        {

            if (ce.abilityEffectType == effectType)
            {
                return true;
            }
        }
        return false;
    }

    /// <returns> 0 player team otherwise 1 is bandit</returns>
    public int getTeam()
    {
        int team = isPlayerControlled ? 0 : 1;
        return team;
    }

    public int getAdverseTeam()
    {
        int team = isPlayerControlled ? 1 : 0;
        return team;
    }

    public bool IsStunned()
    {
        if (HasEffectType(CombatAbilityEffect.EffectType.stun))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Stun or berserk counts as losing agency.
    /// </summary>
    public bool IsEntityLostOfAgency()
    {
        if (IsStunned() || HasEffectType(CombatAbilityEffect.EffectType.berserk))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Removes every overwatch entry and queues one cancel message per entry removed. No stat is
    /// reversed. DamageEntity calls this on each hit and stun application calls it too.
    /// </summary>
    public void CancelOverwatch()
    {
        if (HasEffectType(CombatAbilityEffect.EffectType.setOverwatch))
        {
            for (int i = abilityEffects.Count - 1; i >= 0; i--)
            {
                if (abilityEffects[i].abilityEffectType == CombatAbilityEffect.EffectType.setOverwatch)
                {
                    abilityEffects.RemoveAt(i);
                    ActionQueue.current.Add(new EmptyAction(0.5).SetBeginFunc(delegate ()
                    {
                        CombatLog.log(name + "'s Overwatch is cancelled", RenderHandler.ColorPalette.VeryLightGray);
                        SplashTextManager.Instance.DisplayFloatText(this, "Overwatch Cancelled", SplashTextManager.TextMode.Debuffed);
                    }));
                }
            }
        }
    }

    public void CancelRetaliate()
    {
        if (HasEffectType(CombatAbilityEffect.EffectType.setRetaliate))
        {
            for (int i = abilityEffects.Count - 1; i >= 0; i--)
            {
                if (abilityEffects[i].abilityEffectType == CombatAbilityEffect.EffectType.setRetaliate)
                {
                    abilityEffects.RemoveAt(i);
                    ActionQueue.current.Add(new EmptyAction(0.5).SetBeginFunc(delegate ()
                    {
                        CombatLog.log(name + "'s Retaliation is cancelled", RenderHandler.ColorPalette.VeryLightGray);
                        SplashTextManager.Instance.DisplayFloatText(this, "Retaliation Cancelled", SplashTextManager.TextMode.Debuffed);
                    }));
                }
            }
        }
    }

    // Remove effect that matched identifier
    public int RemoveEffectByID(string identifier)
    {
        int removeCount = 0;
        for (int i = abilityEffects.Count - 1; i >= 0; i--)
        {
            if (abilityEffects[i].identifier.Equals(identifier))
            {
                abilityEffects.RemoveAt(i);
                removeCount++;
            }
        }
        return removeCount;
    }

    public bool HaveEffect(string identifier)
    {
        for (int i = abilityEffects.Count - 1; i >= 0; i--)
        {
            if (abilityEffects[i].identifier.Equals(identifier))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// True when any listed identifier is active; an empty array gives false.
    /// </summary>
    public bool HaveEffects(string[] identifiers)
    {
        for (int i = abilityEffects.Count - 1; i >= 0; i--)
        {
            for(int j = 0; j < identifiers.Length; j++)
            {
                if (abilityEffects[i].identifier.Equals(identifiers[j]))
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Counts only "bleed_light" and "bleed_heavy"; "red_stim_bleed", which the coagulent check in
    /// AppliedCombatEffect covers, is not counted here.
    /// </summary>
    public bool IsBleeding()
    {
        if (HaveEffect("bleed_light") || HaveEffect("bleed_heavy"))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Only the primary weapon slot is read; null when it is empty or its item has no ability.
    /// </summary>
    public CombatAbility GetEntityWeaponAbility()
    {
        return primaryWeaponSlot.childItems.Any() ? primaryWeaponSlot.childItems[0]?.ability : null;
    }

    /// <summary>
    /// Entries at exactly 0 are reversed and expired, then every entry at 0 or below is removed. An
    /// entry already below 0 is dropped without ReverseBuffStat or OnExpire.
    /// </summary>
    public void EntityTurnDone()
    {
        foreach (CombatAbilityEffect ce in abilityEffects)
        {
            if (ce.duration == 0)
            {
                ReverseBuffStat(ce);
                ce.OnExpire(this);
            }
        }
        abilityEffects.RemoveAll(effect => effect.duration <= 0);
    }

    /// <summary>
    /// Like a turn tick followed by EntityTurnDone, but over-time effects do not resolve: every
    /// entry loses a turn, those reaching 0 expire, and all at 0 or below are removed.
    /// </summary>
    public void ForceUpdateEffect()
    {
        foreach (CombatAbilityEffect ce in abilityEffects)
        {
            ce.DecrementDuration();
            if (ce.duration == 0)
            {
                ReverseBuffStat(ce);
                ce.OnExpire(this);
            }
        }
        abilityEffects.RemoveAll(effect => effect.duration <= 0);
    }

    /// <summary>
    /// The effect is removed only when this decrement brings it to exactly 0.
    /// </summary>
    public void ForceUpdateThisEffect(CombatAbilityEffect effect)
    {
        effect.DecrementDuration();
        if (effect.duration == 0)
        {
            ReverseBuffStat(effect);
            effect.OnExpire(this);
            abilityEffects.Remove(effect);
        }
    }

    // Remove effect based on given tag
    public int RemoveEffectByTag(CombatAbilityEffect.EffectTag tag)
    {
        int removeCount = 0;
        for (int i = abilityEffects.Count - 1; i >= 0; i--)
        {
            if (abilityEffects[i].IsTag(tag))
            {
                ReverseBuffStat(abilityEffects[i]);
                abilityEffects.RemoveAt(i);
                removeCount++;
            }
        }
        return removeCount;
    }

    /// <summary>
    /// Matches by reference and removes without reversing any stat.
    /// </summary>
    public int RemoveEffect(CombatAbilityEffect effect)
    {
        int removeCount = 0;
        for (int i = abilityEffects.Count - 1; i >= 0; i--)
        {
            if (abilityEffects[i] == effect)
            {
                abilityEffects.RemoveAt(i);
                removeCount++;
            }
        }
        return removeCount;
    }

    /// <returns> True if any effect carries the given tag </returns>
    public bool HaveEffect(CombatAbilityEffect.EffectTag tag)
    {
        for (int i = abilityEffects.Count - 1; i >= 0; i--)
        {
            if (abilityEffects[i].IsTag(tag))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Scans from the end, so it returns the most recently added match. GetEffectByType does the
    /// same for a type.
    /// </summary>
    public CombatAbilityEffect GetEffect(string identifier)
    {
        for (int i = abilityEffects.Count - 1; i >= 0; i--)
        {
            if (abilityEffects[i].identifier.Equals(identifier))
            {
                return abilityEffects[i];
            }
        }
        return null;
    }

    public CombatAbilityEffect GetEffectByType(CombatAbilityEffect.EffectType type)
    {
        for (int i = abilityEffects.Count - 1; i >= 0; i--)
        {
            if (abilityEffects[i].abilityEffectType.Equals(type))
            {
                return abilityEffects[i];
            }
        }
        return null;
    }

    /// <summary>
    /// A positive result from TryAcceptAll is logged with Debug.Log as a tuple naming the item and
    /// this character; the item is not handled further.
    /// </summary>
    public void AddLoot(List<GameItem> items)
    {
        foreach (GameItem item in items)
        {
            long results = GraphUtils.TryAcceptAll(this, item);
            if (results > 0)
                Debug.Log((warning: "Not all loot could be inserted in room", item: item.GetDisplayName(), container: name));
        }
    }

    /// <summary>
    /// Looks only at the first item of each pocket and of the backpack slot, in that order, keeping
    /// those tagged "armor_item". The weapon slots are never checked.
    /// </summary>
    public List<GameItem> GetEquippedArmorItem()
    {
        List<GameItem> armors = new List<GameItem>();
        

        if (sideSlot1.childItems.Any() && sideSlot1.childItems[0].IsTag("armor_item"))
        {
            armors.Add(sideSlot1.childItems[0]);
        }

        if (sideSlot2.childItems.Any() && sideSlot2.childItems[0].IsTag("armor_item"))
        {
            armors.Add(sideSlot2.childItems[0]);
        }

        if (backpackInventorySlot.childItems.Any() && backpackInventorySlot.childItems[0].IsTag("armor_item"))
        {
            armors.Add(backpackInventorySlot.childItems[0]);
        }

        return armors;
    }

    /// <summary>
    /// DamageEntity treats the returned value as the damage that gets through; 0 means the armor
    /// blocked everything.
    /// </summary>
    public int HandleArmorItem(int damage)
    {
        return ArmorHelper.DistributeDamageWithEfficiency(GetEquippedArmorItem(), damage, this);
    }

    /// <summary>
    /// Sums only positive current and max values over equipped armor and returns (current, max).
    /// Armors at 5/10 and 0/8 give (5, 18).
    /// </summary>
    public (int,int) GetTotalCurrentArmorValue()
    {
        List<GameItem> equippedArmors = GetEquippedArmorItem();
        int maxArmor = 0;
        int currentArmorVal = 0;
        foreach (GameItem item in equippedArmors)
        {
            if (item.GetTagReadonly("current_armor_value").GetInt() > 0)
                currentArmorVal = item.GetTagReadonly("current_armor_value").GetInt() + currentArmorVal;
            if (item.GetTagReadonly("current_max_armor_value").GetInt() > 0)
                maxArmor = item.GetTagReadonly("current_max_armor_value").GetInt() + maxArmor;
        }
        return (currentArmorVal,maxArmor);
    }

    /// <summary>
    /// Adds the value of every active effect on that stat, whatever its type or sign.
    /// </summary>
    public int GetEffectModifier(CombatEntity.EffectType type)
    {
        int modifier = 0;
        foreach (CombatAbilityEffect effect in abilityEffects)
        {
            if (effect.affectedStat == type)
            {
                modifier += effect.value;
            }
        }
        return modifier;
    }

    /// <summary>
    /// A null dialogue leaves the character unchanged. Otherwise the activation delegates are
    /// replaced, not added to: activating starts the dialogue, and activation is allowed while the
    /// dialogue is not disabled.
    /// </summary>
    public GameCharacterItem SetDialogue(Dialogue dialogue)
    {
        if (dialogue == null) return this;
        onActivateSlotItemFunc = delegate
        {
            GameMaster.current.raidManager.ForceStartDialogue(dialogue);
        };
        activateDefault = true;
        mayActivateSlotItemFunc = delegate
        {
            return !dialogue.IsDisabled();
        };
        canActivateSlotItemFunc = delegate { return true; };
        return this;
    }

    /// <summary>
    /// TAG_NOT_PURCHASED marks items still in the merchant's hands. TAG_BARTER_INIT marks items
    /// whose add rules have already been wrapped, so the wrap in BarterInit happens once per item.
    /// </summary>
    public static string TAG_NOT_PURCHASED = "not_purchased";
    public static string TAG_BARTER_INIT = "barter_init";
    
    /// <summary>
    /// All three grids stay null until the first Barter* call creates them, and IsMerchant is true
    /// from then on.
    /// </summary>
    public GameGridScrollableInventory barterInventory { get; private set; }
    public GameGridScrollableInventory barterBuyInventory { get; private set; }
    public GameGridScrollableInventory barterSellInventory { get; private set; }

    public long barterStoredScore { get; set; }

    public void BarterShow()
    {
        OverlayHandler.current.ShowBarter(this);
    }

    public bool IsMerchant()
    {
        return barterInventory != null;
    }
    
    /// <summary>
    /// Returns at once if already set up. The stock and buy grids accept only not-purchased items,
    /// and an item landing in either is tagged not purchased and has its window locked. An item
    /// placed in the sell grid loses the tag and has its window unlocked.
    /// </summary>
    private void BarterInit()
    {
        if (barterInventory != null) return;
        
        barterInventory = new GameGridScrollableInventory(12, 20, 400);
        barterBuyInventory = new GameGridScrollableInventory(8, 12, 400, 0.4f);
        barterSellInventory = new GameGridScrollableInventory(8, 12, 400, 0.4f);
        barterInventory.alwaysStack = true;
        
        barterInventory.mayInventoryAddItemFunc = (item, _) => item.IsTag(TAG_NOT_PURCHASED);
        barterBuyInventory.mayInventoryAddItemFunc = barterInventory.mayInventoryAddItemFunc;

        barterInventory.onSlotAddItemEndFunc = (item, _, _) =>
        {
            item.EnableTag(TAG_NOT_PURCHASED, false);
            item.contentWindow?.Lock();
            if (!item.IsTag(TAG_BARTER_INIT))
            {
                item.EnableTag(TAG_BARTER_INIT, false);
                // The item's previous add rule is captured before being replaced. The wrapper lets
                // a not-purchased item hold only inventories tagged not purchased, such as stock
                // and buy. Anything else goes to the previous rule, OR-combined over its
                // delegates, or is allowed when there was none.
                var itemPreviousAddFunc = item.mayInventoryAddItemFunc;
                item.mayInventoryAddItemFunc = (i, inv) =>
                {
                    if (i.IsTag(TAG_NOT_PURCHASED))
                    {
                        if (inv.IsTag(TAG_NOT_PURCHASED))
                            return true;
                        return false;
                    }

                    if (itemPreviousAddFunc == null)
                        return true;
                    return InvokeFuncExtensions.InvokeAllReduce(itemPreviousAddFunc, i, inv, InvokeFuncExtensions.BoolReduceOR);
                };
                // After the wrap, this item stacks only with items of the same identifier.
                item.mayStackItemFunc = (otherItem, _) => item?.identifier == otherItem?.identifier;
            }
        };
        barterBuyInventory.onSlotAddItemEndFunc = barterInventory.onSlotAddItemEndFunc;
        barterSellInventory.onSlotAddItemEndFunc = (item, _, _) =>
        {
            item.DisableTag(TAG_NOT_PURCHASED, false);
            item.contentWindow?.Unlock();
        };
        
        barterInventory.EnableTag(TAG_NOT_PURCHASED);
        barterBuyInventory.EnableTag(TAG_NOT_PURCHASED);
    }

    /// <summary>
    /// Empties stock and buy but not sell, then refills stock from `items` if given; null leaves
    /// the stock empty.
    /// </summary>
    public GameCharacterItem BarterEnable(List<GameItem> items = null)
    {
        BarterInit();
        barterInventory.ExpelAll();
        barterBuyInventory.ExpelAll();
        
        if (items != null)
            barterInventory.AddFastUnchecked(items);

        barterInventory.Validate(true);
        
        return this;
    }
    
    /// <summary>
    /// Appends to the current stock without clearing anything.
    /// </summary>
    public GameCharacterItem BarterAdd(List<GameItem> items)
    {
        BarterInit();
        barterInventory.AddFastUnchecked(items);
        barterInventory.Validate(true);
        
        return this;
    }

    public GameCharacterItem BarterClear()
    {
        BarterInit();
        barterInventory.ExpelAll();
        barterBuyInventory.ExpelAll();
        barterInventory.Validate(true);
        
        return this;
    }

    /// <summary>
    /// Items moved into the buy grid still count, since they are not yet purchased. A character
    /// that never became a merchant reports 0.
    /// </summary>
    public int BarterGetStock(string identifier)
    {
        if (barterInventory == null) return 0;
        
        // ReSharper disable PossibleMultipleEnumeration
        int barterInv = 
            GraphUtils
            .FindAllChildrenType<GameItem>(barterInventory)
            .Where(item => item.identifier == identifier)
            .Select(item => item.unitCount)
            .DefaultIfEmpty(0)
            .Sum();
        
        int barterBuyInv = 
            GraphUtils
            .FindAllChildrenType<GameItem>(barterBuyInventory)
            .Where(item => item.identifier == identifier)
            .Select(item => item.unitCount)
            .DefaultIfEmpty(0)
            .Sum();
        // ReSharper restore PossibleMultipleEnumeration

        return barterInv + barterBuyInv;
    }

    /// <summary>
    /// SetSpecies(SPECIES_ROBOT) enables the tag "SPECIES_ROBOT" and sets SPECIES_TAG's string to
    /// it. A second call overwrites the string but leaves the earlier species tag enabled.
    /// </summary>
    public void SetSpecies(string species)
    {
        EnableTag(species, false);
        EnableTag(SPECIES_TAG, false);
        ModifyTag(SPECIES_TAG, state => state.SetString(species), false);
    }

    /// <summary>
    /// Values index stateBack/stateFront, and their order is the sprite order within each half of a
    /// sheet block. Adding a value changes stateSize and therefore every offset
    /// SetCombatStateSprites computes.
    /// </summary>
    public enum CombatStates
    {
        IDLE = 0,
        HIPATTACK = 1,
        HURT = 2,
        MELEEATTACK = 3,
        AIMATTACK = 4,
        BLOCK = 5
    }

    //for animate the character
    public Sprite[] stateBack = new Sprite[stateSize]; 
    /// <summary>
    /// Both arrays are sized from stateSize and filled by SetCombatStateSprites, with IDLE at index
    /// 0 used as the starting sprite.
    /// </summary>
    public Sprite[] stateFront = new Sprite[stateSize];
}
