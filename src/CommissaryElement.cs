/*
 * One commissary item row that registers itself with the commissary UI manager on Start. A buy
 * click goes through the player's commissary data only if CanBuy allows the id, then refreshes the
 * whole UI.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;


public class CommissaryElement : MonoBehaviour
{
    public TextMeshProUGUI productName;
    public TextMeshProUGUI price;
    public TextMeshProUGUI stock;

    public Button buyButton;

    public string id;


    void Start()
    {
        Register();
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void OnBuyClick()
    {
        if (!CommissaryUIManager.CanBuy(id))
        {
            return;
        }

        PlayerStore.Instance.commissaryData.BuyItem(id);
        CommissaryUIManager.Instance.RefreshUI();
    }

    public void Register()
    {
        CommissaryUIManager.Instance.RegisterElement(this);
    }

}
