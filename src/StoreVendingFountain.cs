/*
 * Keeps one instance of the vending fountain in the store. A click opens and centres the content
 * window of the fountain's child item. From Start on, a coroutine refreshes the sprite every
 * second to match the item's fill percentage.
 */
using System.Collections;
using UnityEngine;

public class StoreVendingFountain : MonoBehaviour, IClickable
{
    public SpriteRenderer image;

    public static StoreVendingFountain Instance { get; private set; }

    public void OnClick()
    {
        EmporiumEntry.Instance.vendingFountainElement.childItem.contentWindow.Show();
        EmporiumEntry.Instance.vendingFountainElement.childItem.contentWindow.Center();
    }

    void Awake()
    {
        if (Instance != null && Instance != this)
        {
            // Only this component is destroyed on a duplicate, not its GameObject.
            Destroy(this);
            return;
        }

        Instance = this;
    }

    void Start()
    {
        StartCoroutine(UpdateSpriteCoroutine());
    }

    private IEnumerator UpdateSpriteCoroutine()
    {
        while (true)
        {
            yield return new WaitForSeconds(1f);
            UpdateSprite();
        }
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void UpdateSprite()
    {
        // Nothing changes while the fountain is locked or its object is inactive.
        if (!gameObject.activeSelf || !PlayerStore.Instance.isVendingFountainUnlocked)
        {
            return;
        }

        // With no child item the current sprite is kept.
        if (EmporiumEntry.Instance.vendingFountainElement.childItem != null)
        {

            int totalCapacity = VendingFountainHelper.GetTotalCapacityPercentage(EmporiumEntry.Instance.vendingFountainElement.childItem);
            string spriteName = VendingFountainHelper.GetSpriteNameFromCapacity("fountain", totalCapacity);
            Sprite backSprite = RenderHandler.LoadFromAtlas("Items/items_vending", spriteName);

            image.sprite = backSprite;
        }
    }
}
