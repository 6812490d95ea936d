using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LabelerBlueUIManager : MonoBehaviour
{
    public static LabelerBlueUIManager Instance { get; private set; }
    public GameObject panel;
    public TMP_InputField inputField;

    private int itemCharacterLimit = -1;
    private GameItem curItem = null;
    private System.Action<string> onTextDone = null;
    private System.Action onTextClear = null;

    void Awake()
    {
        // Only allow one instance
        if (Instance != null && Instance != this)
        {
            // Destroy(this) removes only this component; its GameObject and the panel it refers to
            // remain.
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

    /// <summary>
    /// Free-text mode: the result goes to the callbacks and no item is touched. A characterLimit of
    /// 0 or less keeps the remembered default limit.
    /// </summary>
    public void OpenUI(string initial, System.Action<string> onDone, System.Action onClear, int characterLimit = 0)
    {
        panel.SetActive(true);

        // Set variables
        curItem = null;  // just to make sure it has no effect for the item processing
        onTextDone = onDone;
        onTextClear = onClear;

        // -1 means the default has not been captured yet. It is read once, before any override, so
        // later opens can restore it. Example: default 30, OpenUI(..., 10) sets 10, and a later
        // OpenUI(item) sets 30 again.
        if (itemCharacterLimit < 0)  // if item character limit were never determined, determine it
        {
            itemCharacterLimit = inputField.characterLimit;  // remember the default
        }

        // If additional limit is 0, no additional character limit applied, use default character limit
        // If additional limit is more than 0, use the additional character limit
        inputField.characterLimit = (characterLimit > 0) ? characterLimit : itemCharacterLimit;

        inputField.text = (initial != null) ? initial : "";
        inputField.Select();
        inputField.ActivateInputField();
        StartEdit();
    }

    public void OpenUI(GameItem gameItem)
    {
        panel.SetActive(true);

        // Store the passed gameItem
        curItem = gameItem;
        onTextDone = null;   // empty the variable to avoid further processing
        onTextClear = null;  // empty the variable to avoid further processing

        // If free-text mode has never run, no default was captured, and the field keeps whatever
        // limit it has.
        if (itemCharacterLimit >= 0)
        {
            inputField.characterLimit = itemCharacterLimit;
         }


        if (GeneralHelper.HasCustomName(gameItem))
        {
            // Fill the at the start
            inputField.text = GeneralHelper.GetCustomName(gameItem);
        }
        else
        {
            inputField.text = "";
        }

        inputField.Select();
        inputField.ActivateInputField();
        StartEdit();
    }

    public void CloseUI()
    {
        EmporiumAudioPlayer.Instance.Play();
        panel.SetActive(false);
        curItem = null;
        onTextDone = null;   // empty the variable to avoid further processing
        onTextClear = null;  // empty the variable to avoid further processing
    }

    /// <summary>
    /// Without an item, clearing is passed to the callback. With an item, its custom name is
    /// removed and the open window's title is refreshed.
    /// </summary>
    public void OnClearButtonClick()
    {
        inputField.text = "";
        if (curItem == null)
        {
            onTextClear?.Invoke();
        }
        else
        {
            GeneralHelper.RemoveCustomName(curItem);
            RefreshOpenWindowTitle();
        }
    }

    /// <summary>
    /// The value argument is not used; the field's current text is read instead. StopTyping pairs
    /// with the StartTyping in StartEdit.
    /// </summary>
    public void OnEditEnd(string value)
    {
        StoreUIManager.Instance.StopTyping();
        if (curItem == null)
        {
            onTextDone?.Invoke(inputField.text);
        }
        else
        {
            GeneralHelper.SetCustomName(curItem,inputField.text);
            RefreshOpenWindowTitle();
        }
    }

    private void RefreshOpenWindowTitle()
    {
        if (curItem == null)
        {
            return;
        }

        // Only a visible content window gets the new title.
        if (curItem.contentWindow != null
            && curItem.contentWindow.IsVisible())
        {
            curItem.contentWindow.SetTitle(curItem.GetDisplayName(preferCustomName: true));
        }
    }

    public void StartEdit()
    {
        StoreUIManager.Instance.StartTyping();
    }
}
