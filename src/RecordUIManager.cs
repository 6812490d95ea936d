/*
 * Singleton panel that shows the player's security record. OpenUI activates the panel, plays a
 * sound and then calls Init. Init copies the note, suspected crime, case officer, recommended
 * action, operation, evidence level and projected sentence from PlayerStore's secData into their
 * text fields.
 */
using TMPro;
using UnityEngine;

public class RecordUIManager : MonoBehaviour
{
    public static RecordUIManager Instance { get; private set; }
    public GameObject UIPanel;

    public TextMeshProUGUI officerNoteTMP;
    public TextMeshProUGUI suspectedCrimeTMP;
    public TextMeshProUGUI officerNameTMP;
    public TextMeshProUGUI recommandActionTMP;
    public TextMeshProUGUI activeOperationTMP;
    public TextMeshProUGUI evidenceLevelTMP;
    public TextMeshProUGUI projectSentanceTMP;

    private void Awake()
    {
        // If there is an instance, and it's not me, delete myself.

        if (Instance != null && Instance != this)
        {
            Destroy(this);
        }
        else
        {
            Instance = this;
        }
    }


    public void OpenUI()
    {
        // Open Panel
        UIPanel.SetActive(true);
        EmporiumAudioPlayer.Instance.Play();
        // The texts are filled on every open, so the panel reflects secData as it is at that
        // moment.
        Init();
    }

    public void CloseUI()
    {
        EmporiumAudioPlayer.Instance.Play();
        UIPanel.SetActive(false);
    }

    public void Init()
    {
        SecData secData = PlayerStore.Instance.secData;
        officerNoteTMP.text = secData.note;
        suspectedCrimeTMP.text = secData.GetSuspectedCrimeDisplay();

        // The case officer depends on the total value of the recorded crimes.
        officerNameTMP.text = secData.GetCaseOfficer(secData.GetTotalCrimeValue());

        recommandActionTMP.text = secData.GetAction();
        activeOperationTMP.text = secData.GetOperation();
        evidenceLevelTMP.text = secData.GetEvidenceLevelDisplay();
        projectSentanceTMP.text = secData.GetProjectedSentence();
    }
}
