/*
 * Fills the slip's title and body text from the item's string tags of the same names.
 */
using DG.Tweening;
using UnityEngine;
using TMPro;

public class SecuritySlip : MonoBehaviour
{
    public TextMeshProUGUI title;
    public TextMeshProUGUI body;

    private void Start() { }

    private void Update() { }

    public void Init(GameItem item)
    {
        title.text = item.GetTagReadonly("title").GetString();
        body.text = item.GetTagReadonly("body").GetString();
    }
}
