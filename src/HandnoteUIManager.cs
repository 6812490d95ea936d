/*
 * Shows a handwritten note panel filled from three string tags of a GameItem, and hides it again.
 * Opening plays the pickup sound and closing plays the drop sound, both taken from the
 * PaperUIManager singleton. Awake keeps the first component as the static Instance and destroys
 * any later duplicate.
 */
using TMPro;
using UnityEngine;

public class HandnoteUIManager : MonoBehaviour
{
    //references
    public GameObject panel;
    public TextMeshProUGUI title;
    public TextMeshProUGUI body;
    public TextMeshProUGUI sign;
    public TMP_FontAsset fontNotebook;
    public TMP_FontAsset fontSundayFriday;

    //singleton
    public static HandnoteUIManager Instance { get; private set; }

    private void Awake()
    {
        if (Instance != null && Instance != this)
        {
            // Destroy(this) removes only this duplicate component; its GameObject stays in the
            // scene.
            Destroy(this);
        }
        else
        {
            Instance = this;
        }
    }
    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void OpenPanel(GameItem gameItem)
    {
        // The three tags are read and their strings applied before the sound plays and the panel
        // becomes visible, so the note never shows the previous item's text.
        title.text = gameItem.GetTagReadonly("HANDNOTE_TITLE").GetString();
        body.text = gameItem.GetTagReadonly("HANDNOTE_BODY").GetString();
        sign.text = gameItem.GetTagReadonly("HANDNOTE_SIGN").GetString();
        PaperUIManager.Instance.audioSourcePickup.Play();
        panel.SetActive(true);
    }

    public void ClosePanel()
    {
        PaperUIManager.Instance.audioSourceDrop.Play();
        panel.SetActive(false);
    }
}
