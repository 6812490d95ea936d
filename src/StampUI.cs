/*
 * Renders a food stamp item by showing one variant from each of four visual layers (seal,
 * lettering, logo and chip) and writing its credit amount into a text field.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;


public class StampUI : MonoBehaviour
{
    public TextMeshProUGUI amount;
    public List<GameObject> seals;
    public List<GameObject> letterings;
    public List<GameObject> logos;
    public List<GameObject> chips;

    void Start()
    {

    }
    void Update()
    {

    }

    /// <summary>
    /// Non-stamp items return before DisableAll, so whatever was shown before stays visible. Each
    /// tag value indexes its list directly, so it must be -1, which keeps that layer hidden, or a
    /// valid index; for example, a seal value of 2 activates seals[2].
    /// </summary>
    public void OnInit(GameItem gameItem)
    {
        if (!gameItem.IsTag("FOOD_STAMP_TAG"))
        {
            return;
        }

        // Clearing first stops layers from a previously shown stamp from staying visible.
        DisableAll();

        int seal = gameItem.GetTagReadonly("STAMP_SEAL").GetInt();
        int lettering = gameItem.GetTagReadonly("STAMP_LETTERING").GetInt();
        int logo = gameItem.GetTagReadonly("STAMP_LOGO").GetInt();
        int chip = gameItem.GetTagReadonly("STAMP_CHIP").GetInt();
        int credit = gameItem.GetTagReadonly("STAMP_AMOUNT").GetInt();

        if (seal != -1)
        {
            seals[seal].SetActive(true);
        }
        if (lettering != -1)
        {
            letterings[lettering].SetActive(true);
        }
        if (logo != -1)
        {
            logos[logo].SetActive(true);
        }
        if (chip != -1)
        {
            chips[chip].SetActive(true);
        }
        amount.text = LocHelper.GetLocalizedMechanic("ins_stamp_credits", credit);
    }

    public void DisableAll()
    {
        foreach (var obj in seals)
        {
            obj.SetActive(false);
        }
        foreach (var obj in letterings)
        {
            obj.SetActive(false);
        }
        foreach (var obj in logos)
        {
            obj.SetActive(false);
        }
        foreach (var obj in chips)
        {
            obj.SetActive(false);
        }
    }
}
