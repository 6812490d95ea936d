/*
 * Shows exactly one berry object, chosen from the item's condition and visual variant tags.
 */
using UnityEngine;

public class InsBerryUI : MonoBehaviour {

    public GameObject normal;
    public GameObject under1;
    public GameObject under2;
    public GameObject over1;
    public GameObject mold;
    public GameObject small;

    void Start()
    {
        
    }

    void Update() {
        
    }

    public void OnInit(GameItem gameItem) {
        if(!gameItem.IsTag("BERRY_TAG")) return;
        DisableAll();
        int condition = gameItem.GetTagReadonly("BERRY_CONDITION_INT").GetInt();
        int variant = gameItem.GetTagReadonly("BERRY_VISUAL_VARIANT_INT").GetInt();

        // Condition -2 shows mold and 2 shows small; any value other than -2, -1 and 2 falls
        // through to normal.
        switch(condition) {
            case -2: mold.SetActive(true); break;
            case -1: {
                // Only condition -1 reads the variant: 1 selects under2, 2 selects over1, and any
                // other value selects under1.
                if(variant == 1) under2.SetActive(true);
                else if(variant == 2) over1.SetActive(true);
                else under1.SetActive(true); 
                } break;
            case 2: small.SetActive(true); break;
            default: normal.SetActive(true); break;
        }
    }

    public void DisableAll() {
        normal.SetActive(false);
        under1.SetActive(false);
        under2.SetActive(false);
        over1.SetActive(false);
        mold.SetActive(false);
        small.SetActive(false);
    }
}
