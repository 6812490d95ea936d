/*
 * Shows an injector item's appearance from its tags. Integer tags pick the display, body state and
 * color variant, and string tags fill the serial, company and model labels.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class InjectorUI : MonoBehaviour
{
    public TextMeshProUGUI serialTMP;
    public TextMeshProUGUI companyTMP;
    public TextMeshProUGUI modelTMP;
    public List<GameObject> display;
    public List<GameObject> color;
    public List<GameObject> broken;

    public GameObject body;
    void Start()
    {
        
    }

    void Update()
    {
        
    }

    public void OnInit(GameItem gameItem) {
        if(!gameItem.IsTag("INS_INJECTOR_TAG")) return;
        DisableAll();
        int display = gameItem.GetTagReadonly("INJECTOR_INDICATOR").GetInt();
        int body = gameItem.GetTagReadonly("INJECTOR_BODY").GetInt();
        int color = gameItem.GetTagReadonly("INJECTOR_COLOR").GetInt();
        string company = gameItem.GetTagReadonly("INJECTOR_COMPANY").GetString();
        string model = gameItem.GetTagReadonly("INJECTOR_MODEL").GetString();
        string serial = gameItem.GetTagReadonly("INJECTOR_SERIAL").GetString();
        // For each integer tag, -1 means none, and any other value indexes the matching list
        // directly.
        if(display != -1) this.display[display].SetActive(true);
        // Body 0 shows the intact body; a value n above 0 hides it and shows broken[n - 1], so
        // body 2 enables broken[1].
        if(body != -1) {
            this.body.SetActive(true);
            if(body != 0) {
                this.body.SetActive(false);
                broken[body - 1].SetActive(true);
            }
        }
        // A color variant replaces the intact body and is applied after the body step so it wins;
        // a broken overlay chosen above stays visible.
        if(color != -1) {
            this.body.SetActive(false);
            this.color[color].SetActive(true);
        }
        serialTMP.text = serial;
        companyTMP.text = company;
        modelTMP.text = model;
        
    }

    public void DisableAll() {
        body.SetActive(false);
        serialTMP.text = "";
        companyTMP.text = "";
        modelTMP.text = "";
        foreach(var item in(display)) {
            item.SetActive(false);
        }
        foreach(var item in(color)) {
            item.SetActive(false);
        }
        foreach(var item in(broken)) {
            item.SetActive(false);
        }
    }
}
