/*
 * Shows a cigarette item's appearance by switching on child objects chosen from four integer tags
 * on the item.
 */
using System.Collections.Generic;
using UnityEngine;

public class CigaretteUI : MonoBehaviour {
    public List<GameObject> seals;
    public List<GameObject> letterings;
    public List<GameObject> logos;
    public List<GameObject> boxes;
    void Start() {
        
    }

    void Update() {
        
    }

    public void OnInit(GameItem gameItem) {
        if(!gameItem.IsTag("CIGARETTE_TAG")) return;
        // Everything is hidden first so that parts from a previously shown item do not stay
        // visible.
        DisableAll();
        int seal = gameItem.GetTagReadonly("CIGARETTE_SEAL").GetInt();
        int lettering = gameItem.GetTagReadonly("CIGARETTE_LETTERING").GetInt();
        int logo = gameItem.GetTagReadonly("CIGARETTE_LOGO").GetInt();
        int box = gameItem.GetTagReadonly("CIGARETTE_BOX").GetInt();
        // The first box is always shown as a base, and a tagged box index is enabled on top of it.
        boxes[0].SetActive(true);
        // A value of -1 means no part of that kind; any other value is used directly as a list
        // index, so it must be within that list's range.
        if(seal != -1) seals[seal].SetActive(true);
        if(lettering != -1) letterings[lettering].SetActive(true);
        if(logo != -1) logos[logo].SetActive(true);
        if(box != -1) boxes[box].SetActive(true);
    }

    public void DisableAll() {
        foreach (var item in seals) {
            item.SetActive(false);
        }
        foreach (var item in letterings) {
            item.SetActive(false);
        }
        foreach (var item in logos) {
            item.SetActive(false);
        }
        foreach (var item in boxes) {
            item.SetActive(false);
        }
    }
}
