/*
 * Shows or hides the parts of a ribwich model to match the option tags stored on a GameItem.
 * OnInit first switches everything off through DisableAll. It then turns on one bun, wrap and
 * pickle variant by index, the chosen logos and the meat model, and fills the barcode and facility
 * labels. Because every part is reset first, calling OnInit again on the same object replaces the
 * previous look rather than adding to it.
 */
using System.Collections.Generic;
using UnityEngine;

public class RibwichUI : MonoBehaviour
{
    [Header("Meat")]
    public GameObject meatNormal;
    public GameObject meatDouble;

    [Header("Bun")]
    public List<GameObject> topBun;

    [Header("Wrap")]
    public List<GameObject> wrap;

    [Header("Pickle")]
    public List<GameObject> pickles;

    [Header("Davre Logo")]
    public List<GameObject> davreLogo;

    [Header("Ribwich Logo")]
    public List<GameObject> ribwichLogo;

    public GameObject barcode;
    public TMPro.TextMeshProUGUI barcodeTMP;
    public GameObject facility;
    public TMPro.TextMeshProUGUI facilityTMP;

    // Start is called once before the first execution of Update after the MonoBehaviour is created
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Items without the ribwich tag return before DisableAll, so the current visuals are left
    /// exactly as they were.
    /// </summary>
    public void OnInit(GameItem gameItem)
    {
        if (!gameItem.IsTag("RIBWICH_TAG"))
        {
            return;
        }

        DisableAll();

        // Each of these tags is read as an int, and the bun, wrap, pickle and logo values are used
        // directly as list indices below.
        int meatOption = gameItem.GetTagReadonly("RIBWICH_MEAT_TAG").GetInt();
        int bunOption = gameItem.GetTagReadonly("RIBWICH_BUN_TAG").GetInt();
        int wrapOption = gameItem.GetTagReadonly("RIBWICH_WRAP_TAG").GetInt();
        int pickleOption = gameItem.GetTagReadonly("RIBWICH_PICKLES_TAG").GetInt();

        int davreLogo = gameItem.GetTagReadonly("RIBWICH_DAVRE_LOGO_TAG").GetInt();
        int ribwichLogo = gameItem.GetTagReadonly("RIBWICH_RIBWICH_LOGO_TAG").GetInt();

        int facilityNumber = gameItem.GetTagReadonly("RIBWICH_FACILITY_NUMBER_TAG").GetInt();
        int prodMonth = gameItem.GetTagReadonly("RIBWICH_PRODUCTION_MONTH_TAG").GetInt();
        int prodYear = gameItem.GetTagReadonly("RIBWICH_PRODUCTION_YEAR_TAG").GetInt();

        // The barcode and facility objects are revealed only when their tag is 0, but their text
        // is written either way.
        if (gameItem.GetTagReadonly("RIBWICH_PRODUCTION_TAG").GetInt() == 0)
        {
            barcode.SetActive(true);
        }

        // Month and year are split over two lines, e.g. month 3 and year 12 give "3/ " on the
        // first line and "12" on the second.
        barcodeTMP.text = prodMonth.ToString() + "/ \n" + prodYear.ToString();

        if (gameItem.GetTagReadonly("RIBWICH_FACILITY_TAG").GetInt() == 0)
        {
            facility.SetActive(true);
        }

        facilityTMP.text = "#" + facilityNumber.ToString();

        // These indices are not checked. An option outside its list throws
        // ArgumentOutOfRangeException, and these three lists have no "none" value.
        topBun[bunOption].SetActive(true);
        wrap[wrapOption].SetActive(true);
        pickles[pickleOption].SetActive(true);

        // A negative value leaves that logo hidden.
        if (davreLogo >= 0)
        {
            this.davreLogo[davreLogo].SetActive(true);
        }

        if (ribwichLogo >= 0)
        {
            this.ribwichLogo[ribwichLogo].SetActive(true);
        }

        Debug.Log("RibwichUI: Ribwich initialized with meat option " + meatOption);

        // Any meat value other than 0 or 1 leaves both meat models off, as DisableAll left them.
        if (meatOption == 0)
        {
            meatNormal.SetActive(true);
            meatDouble.SetActive(false);
        }
        else if (meatOption == 1)
        {
            // The double meat variant hides the bun and pickles that were just enabled above.
            meatDouble.SetActive(true);
            meatNormal.SetActive(false);
            DisableList(topBun);
            DisableList(pickles);
        }
    }

    /// <summary>
    /// Static, so it needs no RibwichUI instance.
    /// </summary>
    public static void DisableList(List<GameObject> gameObjects)
    {
        foreach (GameObject go in gameObjects)
        {
            go.SetActive(false);
        }
    }

    public void DisableAll()
    {
        meatNormal.SetActive(false);
        meatDouble.SetActive(false);

        foreach (GameObject topBun in topBun)
        {
            topBun.SetActive(false);
        }

        foreach (GameObject wrap in wrap)
        {
            wrap.SetActive(false);
        }

        foreach (GameObject pickle in pickles)
        {
            pickle.SetActive(false);
        }

        foreach (GameObject logo in davreLogo)
        {
            logo.SetActive(false);
        }

        foreach (GameObject logo in ribwichLogo)
        {
            logo.SetActive(false);
        }

        barcode.SetActive(false);
        facility.SetActive(false);
    }
}
