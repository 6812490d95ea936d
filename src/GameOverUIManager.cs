using Febucci.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GameOverUIManager : MonoBehaviour
{
    public static GameOverUIManager Instance { get; private set; }

    public GameObject uiPanel;
    public TextMeshProUGUI reason;
    public TextMeshProUGUI description;
    public GameObject darkScreen;
    public TypewriterByCharacter typewriterByCharacter;
    public RectTransform rectTransform;
    public GameObject continuePlayButton;

    private bool canKeepPlaying;
    private string endingId = "";

    private void Awake()
    {
        // Destroys only this component, leaving the GameObject and its other components in place.
        if (Instance != null && Instance != this)
        {
            Destroy(this);
            return;
        }
        Instance = this;
    }

    /// <summary>
    /// Still counts as showing after the panel is hidden for the run summary.
    /// </summary>
    public bool IsShowing => (uiPanel != null && uiPanel.activeSelf) || RunSummaryUI.IsOpen;

    /// <summary>The endingId the current game over came from ("" = the default).</summary>
    public void SetEnding(string ending) => endingId = ending ?? "";

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Shows the game over screen with the given reason and description; the "keep playing"
    /// button appears only when allowed and no run summary can be opened.
    /// </summary>
    public void DisplayUI(string givenReason, string givenDescription, bool showContinuePlay = false)
    {
        uiPanel.SetActive(true);

        darkScreen.SetActive(true);
        Image dim = darkScreen.GetComponent<Image>();
        if (dim != null)
        {
            dim.color = Color.black;
        }

        reason.text = givenReason;
        // Two leading spaces are added, and the typewriter replays that same text.
        description.text = "  " + givenDescription;

        typewriterByCharacter.ShowText(description.text);
        // Moves the panel last among its siblings so it draws above them.
        rectTransform.SetAsLastSibling();

        // Gameover BGM takes over: the cassette player pauses for the game over.
        MachineCassettePlayer.PauseForGameOver();
        StoreSoundPlayer.Instance.StartGameOverMusic();

        // Kept for the run summary, which offers Keep Playing itself; the button is hidden
        // whenever a summary can open.
        canKeepPlaying = showContinuePlay;
        continuePlayButton.SetActive(showContinuePlay && !RunSummaryUI.CanOpen());
    }

    /// <summary>Opens the run-summary screen for this game over (with "Keep Playing" if Continue Play
    /// is allowed); the real go-to-main-menu runs from its button. Falls back to it if nothing opens.</summary>
    public void OnMenuButtonClick()
    {
        if (RunSummaryUI.CanOpen())
        {
            // Panel hidden before opening; if Open fails it is reshown and the main menu path runs
            // anyway.
            uiPanel.SetActive(false);
            if (RunSummaryUI.Open(endingId, canKeepPlaying, GoToMainMenu, ContinuePlayClick)) return;
            uiPanel.SetActive(true);   // couldn't open → straight to main menu
        }
        GoToMainMenu();
    }

    public void GoToMainMenu()
    {
        Debug.Log("Main menu Button Clicked");
        StoreSoundPlayer.Instance.StopGameOverMusic();
        uiPanel.SetActive(false);
        darkScreen.SetActive(false);
        StoreUIManager.Instance.escapeUIManager.OnMainMenu();
    }

    public void ContinuePlayClick()
    {
        StoreSoundPlayer.Instance.StopGameOverMusic();
        uiPanel.SetActive(false);
        darkScreen.SetActive(false);
    }
}
