/*
 * Keeps one instance of the vending machine in the store, and a click opens and centres its item's
 * window. The sprite is refreshed from the stock level only when something calls UpdateSprite.
 */
using UnityEngine;

public class StoreVendingMachine : MonoBehaviour, IClickable
{
    public SpriteRenderer image;

    public static StoreVendingMachine Instance { get; private set; }

    public void OnClick()
    {
        EmporiumEntry.Instance.vendingMachineElement.childItem.contentWindow.Show();
        EmporiumEntry.Instance.vendingMachineElement.childItem.contentWindow.Center();
    }

    void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(this);
            return;
        }

        Instance = this;
    }

    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void UpdateSprite()
    {
        // With no child item the current sprite is kept.
        if (EmporiumEntry.Instance.vendingMachineElement.childItem != null)
        {
            // The capacity is measured from the machine's vending inventory.
            int totalCapacity = SpriteHelper.GetInventoryCapacity(VendingMachineHelper.GetVendingInventory(EmporiumEntry.Instance.vendingMachineElement.childItem));
            string spriteName = VendingMachineHelper.GetSpriteNameFromCapacity("vending", totalCapacity);
            Sprite backSprite = RenderHandler.LoadFromAtlas("Items/items_vending", spriteName);

            image.sprite = backSprite;
        }
    }
}
