using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows an item's log tag text as lines split on '/', one pooled text element per line.
/// </summary>
public class LogUIManager : MonoBehaviour
{
    public const string LOG_CONTENT_TAG = "LOG_CONTENT_TAG";
    public static LogUIManager Instance { get; private set; }
    public GameObject UIPanel;

    public GameObject ScrollViewContent;
    public GameObject recorderElementPrefab;
    private List<TextMeshProUGUI> elementList;
    public AudioSource openAudio;
    public AudioSource closeAudio;

    public ScrollRect scrollRect;

    void Awake()
    {
        // Basic singleton, only allow there to be one instance
        if (Instance != null && Instance != this)
        {
            Destroy(this);
        }
        else
        {
            Instance = this;
        }
    }

    private void Start()
    {
        // The pool is only built in Start, so OpenUI cannot run before Start has run.
        InitElement();
    }
    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Create the pool of text elements used to show the log lines
    /// </summary>
    public void InitElement()
    {
        // Create list of copy of recorderElementPrefab
        elementList = new List<TextMeshProUGUI>();
        // Do this 100 times
        for (int i = 0; i < 100; i++)
        {
            var elem = Instantiate(recorderElementPrefab, ScrollViewContent.transform);
            var textElem = elem.GetComponent<TextMeshProUGUI>();
            //Add to the list 
            elementList.Add(textElem);
            elem.gameObject.SetActive(false); // set to false, awaiting to be called 
        }
    }
    public void OpenUI(GameItem gameItem)
    {
        // When opening a computer, tell TutorialUIManager
        TutorialUIManager.Instance.OnRecorderOpen();
        // An empty log string still splits into one empty line, which is shown as a blank row.
        string[] inputLog = gameItem.GetTagReadonly(LOG_CONTENT_TAG).GetString().Split('/');
        UIPanel.SetActive(true);

        // Open audio
        openAudio.Play();

        // Remove all the child text
        foreach (TextMeshProUGUI child in elementList)
        {
            child.gameObject.SetActive(false);
        }

        // foreach line in the input log, show a UI element with its text set to that line
        int it = 0; // to use indexing
        foreach (string x in inputLog)
        {
            // Lines beyond the pool size are dropped without notice.
            if (it >= elementList.Count)
            {
                break;
            }
            elementList[it].gameObject.SetActive(true);
            // Each line is shown with a leading space.
            elementList[it].text = " " + x;
            it++;
        }

        // Assures the scroll view is on the bottom/latest 
        scrollRect.normalizedPosition = new Vector2(0, 0);
    }

    public void CloseUI()
    {
        closeAudio.Play();
        UIPanel.SetActive(false);
    }

    public void Toggle(GameItem gameItem)
    {
        if (UIPanel.activeSelf)
        {
            CloseUI();
        }
        else
        {
            OpenUI(gameItem);
        }
    }
}
