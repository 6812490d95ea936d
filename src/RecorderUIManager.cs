/*
 * Shows the dialogue history as a scrolling list built from pooled UI objects. Start pre-creates
 * 100 hidden text elements and 50 hidden separators. RefreshUI hides them all, then walks
 * PlayerStore's dialogHistory and shows one text element per line or one separator per "---"
 * entry. Each shown object is moved to the end of the content, so the on-screen order matches the
 * history. Scrolling snaps to the bottom only if the view was already there.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class RecorderUIManager : MonoBehaviour
{
    public static RecorderUIManager Instance { get; private set; }
    public GameObject UIPanel;
    public GameObject ScrollViewContent;
    public GameObject recorderElementPrefab;
    public GameObject seperatorPrefab;

    private List<TextMeshProUGUI> elementList;
    private List<GameObject> seperatorList;

    public AudioSource openAudio;
    public AudioSource closeAudio;

    public ScrollRect scrollRect;

    private void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(this);
        }
        else
        {
            Instance = this;
        }
    }

    void Start()
    {
        InitElement();
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void InitElement()
    {
        elementList = new List<TextMeshProUGUI>();
        for (int i = 0;  i < 100; i++)
        {
            // The pool sizes are fixed here; history beyond 100 lines or 50 separators is not
            // displayed.
            GameObject dialogueInstance = Instantiate(recorderElementPrefab, ScrollViewContent.transform);
            
            TextMeshProUGUI dialogueTMP = dialogueInstance.GetComponent<TextMeshProUGUI>();
            elementList.Add(dialogueTMP);

            dialogueInstance.SetActive(false);
        }

        seperatorList = new List<GameObject>();
        for (int i = 0; i < 50; i++)
        {
            GameObject seperatorInstance = Instantiate(seperatorPrefab, ScrollViewContent.transform);
            seperatorList.Add(seperatorInstance);
            seperatorInstance.SetActive(false);
        }
    }

    public void OpenUI()
    {
        TutorialUIManager.Instance.OnRecorderOpen();
        UIPanel.SetActive(true);
        openAudio.Play();
        RefreshUI();
        scrollRect.normalizedPosition = new Vector2(0f, 0f);
    }

    public void RefreshUI()
    {
        // Refreshing is skipped while the panel is hidden, so OpenUI activates the panel before
        // calling it.
        if (!UIPanel.activeSelf) return;

        Canvas.ForceUpdateCanvases();
        // The scroll position is read before the list changes. A tolerance of 0.05 still counts
        // the view as at the bottom when it is slightly off.
        bool wasAtBottom = scrollRect.verticalNormalizedPosition <= 0.05f;

        foreach (TextMeshProUGUI element in elementList)
        {
            element.gameObject.SetActive(false);
        }

        foreach (GameObject seperator in seperatorList)
        {
            seperator.SetActive(false);
        }

        // populate
        int dialogueIndex = 0;
        int seperatorIndex = 0;
        foreach (string dialogue in PlayerStore.Instance.dialogHistory)
        {
            if (dialogue.Equals("---"))
            {
                // Entries that overflow the pool log an error and are skipped, and the rest of the
                // history is still processed.
                if (seperatorIndex >= seperatorList.Count) Debug.LogError("Not enough seperator elements in RecorderUIManager!");
                else
                {
                    seperatorList[seperatorIndex].SetActive(true);
                    seperatorList[seperatorIndex].transform.SetAsLastSibling();
                    seperatorIndex++;
                }
            } else
            {
                if (dialogueIndex >= elementList.Count) Debug.LogError("Not enough dialogue elements in RecorderUIManager!");
                else
                {
                    elementList[dialogueIndex].gameObject.SetActive(true);
                    elementList[dialogueIndex].transform.SetAsLastSibling();
                    // Each line is shown with one leading space added.
                    elementList[dialogueIndex].text = " " + dialogue;
                    dialogueIndex++;
                }
            }
        }

        if (wasAtBottom) StartCoroutine(SnapToBottomNextFrame());
    }

    /// <summary>
    /// Waits one frame so the new layout has sizes before scrolling to the bottom; snapping earlier
    /// would use the old content height.
    /// </summary>
    private IEnumerator SnapToBottomNextFrame()
    {
        yield return null;
        Canvas.ForceUpdateCanvases();
        LayoutRebuilder.ForceRebuildLayoutImmediate(scrollRect.content);
        scrollRect.verticalNormalizedPosition = 0f;
        Canvas.ForceUpdateCanvases();
    }

    public void CloseUI()
    {
        closeAudio.Play();
        UIPanel.SetActive(false);
    }

    public void Toggle()
    {
        if (UIPanel.activeSelf)
        {
            CloseUI();
        } else
        {
            OpenUI();
        }
    }

    public void AddSeperator()
    {
        // The separator goes into the shared history through DialogUIManager, not straight into
        // this list.
        DialogUIManager.Instance.UpdateDialogHistory("---");
    }

    public void ClearAllElement()
    {
        // Only the stored history is cleared; the visible elements stay until the next RefreshUI.
        PlayerStore.Instance.dialogHistory.Clear();
    }

}
