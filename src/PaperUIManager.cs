/*
 * Drives the paper-like overlay panels: letters, contracts, deeds, guides, cards, slips and a
 * paged book reader. Most panels use a pair of open and close methods that toggle a GameObject and
 * play the pickup or drop sound. The book reader keeps its position in the book item's
 * CURRENT_BOOK_PAGE tag, where -1 marks the index page, and BookOnFlipPage redraws from that tag
 * and the book data found by BOOK_ID. Before sleep, CloseAllPaperUIForSleep records which children
 * of paperUIGroup were open, and RestorePaperUIClosedForSleep reopens them afterwards with some
 * exclusions.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PaperUIManager : MonoBehaviour {
    /// <summary>
    /// Assigned in Awake to the business card's StoreUI when its identifier is empty.
    /// </summary>
    public const string JOE_CARD_UI_ID = "joe_card";
    public GameObject paperUIGroup;
    public AudioSource audioSourcePickup;
    public AudioSource audioSourceDrop;

    public GameObject panel;
    public Image panelImage;

    public TextMeshProUGUI title;
    public TextMeshProUGUI body;
    public TextMeshProUGUI signature;


    public Sprite paperBack1;
    public Sprite paperBack2;

    public GameObject contractPanel;
    public GameObject deedPanel;
    public GameObject introPanel;

    public GameObject bookPanel;
    public TextMeshProUGUI bookTitle;
    public TextMeshProUGUI bookSubtitle;
    public TextMeshProUGUI bookBody;
    public TextMeshProUGUI bookPage;

    public int bookCurrentPage;

    /// <summary>
    /// Static, so it is shared by all instances; null means no book is open and makes the
    /// parameterless BookOnFlipPage do nothing.
    /// </summary>
    public static GameItem currentBook;

    public Button leftButton;
    public Button rightButton;

    public GameObject indexGroup;
    public List<TextMeshProUGUI> indexElements;

    //Procurement Slip
    public GameObject slipPanel;

    public TextMeshProUGUI procurementHeader;
    public TextMeshProUGUI procurementClient;
    public TextMeshProUGUI procurementBody;
    public TextMeshProUGUI procurementDueDate;

    //General Slip UI
    public GameObject generalSlipPanel;
    public TextMeshProUGUI generalSlipTitle;
    public TextMeshProUGUI generalSlipBody;
    //Joes Wild Business Card
    public GameObject JoeWildBusinessCard;

    //Resturant Stuff
    public GameObject  cigaretteGuidePanel;
    public GameObject  foodStampGuidePanel;

    public GameObject injectorGuidePanel;

    public GameObject wantedPanel;


    //ZONE 99

    public GameObject secCardPanel;
    public GameObject cardBrewer;
    public GameObject cardChem;
    public GameObject cardPharma;
    public GameObject cardMining;
    

    public GameObject cigaretteColorPanel;

    public GameObject codeBookPanel;

    public GameObject cardRev;

    public GameObject secSlip;

    public GameObject lotteryInfo;

    public GameObject augIdGuide;

    public static PaperUIManager Instance { get; private set; }
    /// <summary>
    /// The identifier step below runs even on a duplicate whose component was just destroyed; it
    /// only fills an empty identifier, so a value already set in the inspector is kept.
    /// </summary>
    private void Awake() {
        if (Instance != null && Instance != this) {
            Destroy(this);
        } else {
            Instance = this;
        }

        StoreUI storeUI;
        if (JoeWildBusinessCard != null && JoeWildBusinessCard.TryGetComponent<StoreUI>(out storeUI) && string.IsNullOrEmpty(storeUI.identifier)) {
            storeUI.identifier = JOE_CARD_UI_ID;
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
    /// pageType 1 and 2 pick the background sprite, and any other value keeps the sprite the image
    /// already has; an omitted signature blanks the previous one.
    /// </summary>
    public void OpenUI(string title, string body, string signature = "", int pageType = 1) {
        audioSourcePickup.Play();
        panel.SetActive(true);
        if (pageType == 1){
            panelImage.sprite = paperBack1;
        }else if (pageType == 2) {
            panelImage.sprite = paperBack2;
        }
        this.title.text = title;
        this.body.text = body;
        this.signature.text = signature;
    }
    public void CloseUI() {

        audioSourceDrop.Play();
        panel.SetActive(false);
    }
    public void OpenContract() {
        audioSourcePickup.Play();
        contractPanel.SetActive(true);
    }

    public void CloseContract() {
        audioSourceDrop.Play();
        contractPanel.SetActive(false);
    }

    public void OpenDeed() {
        audioSourcePickup.Play();
        deedPanel.SetActive(true);
    }

    public void CloseDeed() {
        audioSourceDrop.Play();
        deedPanel.SetActive(false);
    }

    /// <summary>
    /// Clearing currentBook stops later page redraws from touching the closed book.
    /// </summary>
    public void CloseBook() {
        audioSourceDrop.Play();
        bookPanel.SetActive(false);
        currentBook = null;

    }

    /// <summary>
    /// Opens at the page already stored in the item's tag, so a book reopens where it was left, or
    /// on the index if the tag holds -1.
    /// </summary>
    public void OpenBook(GameItem gameItem) {
        audioSourcePickup.Play();
        bookPanel.SetActive(true);
        PaperUIManager.currentBook = gameItem;
        BookOnFlipPage();
    }

    /// <summary>
    /// For page 0 this shows subtitle[0] and body[0] with the label "Page 1"; each arrow button is
    /// shown only when BookHelper allows a flip in that direction.
    /// </summary>
    public void BookOnFlipPage() {
        if (currentBook == null) {
            return;
        }
        int page = currentBook.GetTagReadonly("CURRENT_BOOK_PAGE").GetInt();

        // -1 is the index marker, and OpenIndex draws that view instead of a text page.
        if (page==-1) {
            OpenIndex();
            return;
        }

        CloseIndex();

        var bookData = StoreBookData.GetBookById(PaperUIManager.currentBook.GetTagReadonly("BOOK_ID").GetString());
        bookTitle.text = bookData.title;
        bookSubtitle.text = bookData.subtitle[page];
        bookBody.text = bookData.body[page];

        if (BookHelper.CanFlipLeft(currentBook)) {
            leftButton.gameObject.SetActive(true);
        } else {
            leftButton.gameObject.SetActive(false);
        }
        if (BookHelper.CanFlipRight(currentBook)) {
            rightButton.gameObject.SetActive(true);
        } else {

            rightButton.gameObject.SetActive(false);
        }
        bookPage.text = "Page " + (currentBook.GetTagReadonly("CURRENT_BOOK_PAGE").GetInt()+1).ToString();

    }
    /// <summary>
    /// Used by index entries to jump to a page: it writes the page into the book's tag and redraws,
    /// and a value of -1 also passes the check and ends on the index view.
    /// </summary>
    public void BookOnFlipPage(int page) {
        var bookData = StoreBookData.GetBookById(PaperUIManager.currentBook.GetTagReadonly("BOOK_ID").GetString());
        // The tag is written and the page redrawn only when page < pageCount. Otherwise nothing
        // changes.
        if (page < bookData.pageCount) {
            currentBook.ModifyTag("CURRENT_BOOK_PAGE", delegate (TagState state) { state.Enable().SetInt(page); }, false);
            BookOnFlipPage();
        }
    }


    /// <summary>
    /// Jumps from the index to the first page, page 0.
    /// </summary>
    public void BookIndexClick() {
        currentBook.ModifyTag("CURRENT_BOOK_PAGE", delegate (TagState state) { state.Enable().SetInt(0); }, false);
        BookOnFlipPage();
        audioSourceDrop.Play();
    }

    /// <summary>
    /// Stepping left from page 0 gives -1, which opens the index directly instead of looking up a
    /// text page.
    /// </summary>
    public void BookLeftClick() {
        if (BookHelper.CanFlipLeft(currentBook)) {
            int page = currentBook.GetTagReadonly("CURRENT_BOOK_PAGE").GetInt() - 1;
            currentBook.ModifyTag("CURRENT_BOOK_PAGE", delegate (TagState state) { state.Enable().SetInt(page); }, false);
            if (page == -1) {
                OpenIndex();
            } else {
                BookOnFlipPage();
            }
            
            audioSourceDrop.Play();
        }
    }
    /// <summary>
    /// From the index, -1 plus one lands on page 0; whether a further page exists is decided by
    /// BookHelper.CanFlipRight.
    /// </summary>
    public void BookRightClick() {
        if (BookHelper.CanFlipRight(currentBook)) {
            int page = currentBook.GetTagReadonly("CURRENT_BOOK_PAGE").GetInt() + 1;
            currentBook.ModifyTag("CURRENT_BOOK_PAGE", delegate (TagState state) { state.Enable().SetInt(page); }, false);
            BookOnFlipPage();
            audioSourceDrop.Play();
        }
    }

    public void OnIndexClick(int page) {
        BookOnFlipPage(page);
        audioSourceDrop.Play();
    }

    public void CloseIndex() {
        indexGroup.SetActive(false);
    }
    /// <summary>
    /// Also writes -1 into the tag, so calling it from any page leaves the book marked as open on
    /// its index.
    /// </summary>
    public void OpenIndex() {
        audioSourceDrop.Play();
        bookSubtitle.text = "";
        bookBody.text = "";
        currentBook.ModifyTag("CURRENT_BOOK_PAGE", delegate (TagState state) { state.Enable().SetInt(-1); }, false);

        var bookData = StoreBookData.GetBookById(currentBook.GetTagReadonly("BOOK_ID").GetString());
        bookTitle.text = bookData.title;

        if (BookHelper.CanFlipLeft(currentBook)) {
            leftButton.gameObject.SetActive(true);
        } else {
            leftButton.gameObject.SetActive(false);
        }
        if (BookHelper.CanFlipRight(currentBook)) {
            rightButton.gameObject.SetActive(true);
        } else {

            rightButton.gameObject.SetActive(false);
        }


        indexGroup.SetActive(true);
        foreach (TextMeshProUGUI element in indexElements) {
            element.gameObject.SetActive(false);
        }

        // Requires indexElements to hold at least pageCount entries; with three pages the first
        // three entries read "Page 1: ", "Page 2: " and "Page 3: " followed by each subtitle, and
        // the rest stay hidden.
        for (int i = 0; i < bookData.pageCount; i++) {
            indexElements[i].gameObject.SetActive(true);
            indexElements[i].text = "Page " + (i + 1).ToString() + ": " + bookData.subtitle[i];
        }

        bookPage.text = "Index Page";
    }


    public void OpenSlipUI(GameItem gameItem) {
        audioSourcePickup.Play();
        slipPanel.SetActive(true);

        procurementHeader.text = gameItem.GetTagReadonly("PROCUREMENT_HEADER").GetString();
        procurementClient.text = "By " + gameItem.GetTagReadonly("PROCUREMENT_CLIENT_NAME").GetString();
        // The reward tag is read as an integer, so a reward of 150 shows as "150 Credits" under
        // the order text.
        procurementBody.text = "Order:\n    " + gameItem.GetTagReadonly("PROCUREMENT_ORDER_BODY").GetString() + "\n    " +
            "\nReward:\n    " + gameItem.GetTagReadonly("PROCUREMENT_FINAL_REWARD").GetInt().ToString() + " Credits";

        // 0 gives "Due today", 1 gives "Due tomorrow", and any other value such as 3 gives "Due in
        // 3 Days".
        var day = gameItem.GetTagReadonly("PROCUREMENT_DAY").GetInt();
        if (day == 0) {
            procurementDueDate.text = "Due today";
        } else if (day == 1) {
            procurementDueDate.text = "Due tomorrow";
        } else {
            procurementDueDate.text = "Due in " + gameItem.GetTagReadonly("PROCUREMENT_DAY").GetInt().ToString() + " Days";
        }
    }

    public void CloseSlipUI() {
        audioSourceDrop.Play();
        slipPanel.SetActive(false);
    }



    public void OpenGeneralSlipUI(GameItem gameItem) {
        audioSourcePickup.Play();
        generalSlipPanel.SetActive(true);

        generalSlipTitle.text = gameItem.GetTagReadonly("SLIP_TITLE").GetString();
        generalSlipBody.text = gameItem.GetTagReadonly("SLIP_BODY").GetString();
    }

    public void CloseGeneralSlipUI() {
        audioSourceDrop.Play();
        generalSlipPanel.SetActive(false);
    }


    /// <summary>
    /// Only opening plays a sound here; the drop sound on close comes from OnJoeCardClosed.
    /// </summary>
    public void ToggleJoeCard() {

        if (JoeWildBusinessCard.activeSelf) {
            JoeWildBusinessCard.SetActive(false);
        } else {
            JoeWildBusinessCard.SetActive(true);
            audioSourcePickup.Play();
        }
    }

    /// <summary>
    /// Plays only when the drop source is assigned and both active and enabled.
    /// </summary>
    public void OnJoeCardClosed() {
        if (audioSourceDrop != null && audioSourceDrop.isActiveAndEnabled) {
            audioSourceDrop.Play();
        }
    }

    public void OpenCigaretteGuide() {
        cigaretteGuidePanel.SetActive(true);
        audioSourcePickup.Play();
    }
    public void CloseCigaretteGuide() {
        cigaretteGuidePanel.SetActive(false);
        audioSourceDrop.Play();
    }

    public void OpenStampGuide() {
        foodStampGuidePanel.SetActive(true);
        audioSourcePickup.Play();
    }
    public void CloseStampGuide() {
        foodStampGuidePanel.SetActive(false);
        audioSourceDrop.Play();
    }

    public void OpenInjectorGuide() {
        injectorGuidePanel.SetActive(true);
        audioSourcePickup.Play();
    }
    public void CloseInjectorGuide() {
        injectorGuidePanel.SetActive(false);
        audioSourceDrop.Play();
    }

    public void OpenWantedPaper() {
        wantedPanel.SetActive(true);
        audioSourcePickup.Play();
    }
    public void CloseWantedPaper() {
        wantedPanel.SetActive(false);
        audioSourceDrop.Play();
    }



    public void OpenSecCard() {
        secCardPanel.SetActive(true);
        audioSourcePickup.Play();
    }


    public void CloseSecCard() {
        secCardPanel.SetActive(false);
        audioSourceDrop.Play();
    }

    public void OpenCigaretteColor() {
        cigaretteColorPanel.SetActive(true);
        audioSourcePickup.Play();
    }


    public void CloseCigaretteColor() {
        cigaretteColorPanel.SetActive(false);
        audioSourceDrop.Play();
    }

    public void OpenCodeBook() {
        codeBookPanel.SetActive(true);
        audioSourcePickup.Play();
    }


    public void CloseCodeBook() {
        codeBookPanel.SetActive(false);
        audioSourceDrop.Play();
    }



    // SEC


    public void OpenBrewerCard() {
        cardBrewer.SetActive(true);
        audioSourcePickup.Play();
    }

    public void CloseBrewerCard() {
        cardBrewer.SetActive(false);
        audioSourceDrop.Play();
    }
    public void OpenMiningCard() {
        cardMining.SetActive(true);
        audioSourcePickup.Play();
    }

    public void CloseMiningCard() {
        cardMining.SetActive(false);
        audioSourceDrop.Play();
    }

    public void OpenChemCard() {
        cardChem.SetActive(true);
        audioSourcePickup.Play();
    }

    public void CloseChemCard() {
        cardChem.SetActive(false);
        audioSourceDrop.Play();
    }
    public void OpenPharmaCard() {
        cardPharma.SetActive(true);
        audioSourcePickup.Play();
    }

    public void ClosePharmaCard() {
        cardPharma.SetActive(false);
        audioSourceDrop.Play();
    }



    /// <summary>
    /// Only the ids "card_rev" and "sec_slip" do anything, and other ids are ignored; the checks
    /// are separate, but an id can match only one of them.
    /// </summary>
    public void OpenCard(string id, GameItem gameItem=null) {
        if (id.Equals("card_rev")) {
            cardRev.SetActive(true);
            audioSourcePickup.Play();
        }

        if (id.Equals("sec_slip")) {
            secSlip.SetActive(true);
            var slip = secSlip.GetComponent<SecuritySlip>();

            // The slip panel is shown even without an item or a SecuritySlip component; only its
            // Init is skipped.
            if (slip != null && gameItem != null) {
                slip.Init(gameItem);
            }
            
            audioSourcePickup.Play();
        }
    }


    public void CloseCard(string id) {
        if (id.Equals("card_rev")) {
            cardRev.SetActive(false);
            audioSourceDrop.Play();
        }


        if (id.Equals("sec_slip")) {
            secSlip.SetActive(false);
            audioSourceDrop.Play();
        }
    }


    /// <summary>
    /// Deactivates every direct child of paperUIGroup, whatever panel it is.
    /// </summary>
    public void CloseAllPaperUI() {
        foreach (Transform paperUI in paperUIGroup.transform) {
            paperUI.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Holds the children of paperUIGroup that were active when CloseAllPaperUIForSleep last ran;
    /// each restore empties it again.
    /// </summary>
    readonly List<GameObject> closedForSleep = new List<GameObject>();

    /// <summary>
    /// Recording has to happen before CloseAllPaperUI, because afterwards no child is active.
    /// </summary>
    public void CloseAllPaperUIForSleep() {
        closedForSleep.Clear();
        foreach (Transform paperUI in paperUIGroup.transform) {
            if (paperUI.gameObject.activeSelf) {
                closedForSleep.Add(paperUI.gameObject);
            }
        }

        CloseAllPaperUI();
    }

    /// <summary>
    /// Skips recorded objects that have been destroyed or are already active again. The end-of-day
    /// UI and the store's blocking background are never reopened, and when morning is true the
    /// notebook, newspaper and negotiation panels stay closed as well.
    /// </summary>
    public void RestorePaperUIClosedForSleep(bool morning) {
        foreach (GameObject paperUI in closedForSleep) {
            if (paperUI != null && !paperUI.activeSelf) {
                if (EndOfDayUIManager.Instance != null && paperUI == EndOfDayUIManager.Instance.UI) {
                    continue;
                }
                if (StoreUIManager.Instance != null && paperUI == StoreUIManager.Instance.backgroundBlocking) {
                    continue;
                }
                if (morning &&
                    ((NotebookUIManager.Instance != null && paperUI == NotebookUIManager.Instance.panelObject)
                    || (NewsUIManager.Instance != null && paperUI == NewsUIManager.Instance.uiGameObject)
                    || (NegociationUIManager.Instance != null && paperUI == NegociationUIManager.Instance.uiObject))) {
                    continue;
                }
                paperUI.SetActive(true);
            }
        }
        // After the list is cleared, a second restore without a new sleep reopens nothing.
        closedForSleep.Clear();
    }


    public void OpenLotteryInfo() {
        lotteryInfo.SetActive(true);
        audioSourcePickup.Play();
    }

    public void CloseLotteryInfo() {
        lotteryInfo.SetActive(false);
        audioSourceDrop.Play();
    }

    /// <summary>
    /// The guide is optional; with no object assigned the call does nothing, including the sound.
    /// </summary>
    public void OpenAugIdGuide() {
        if (augIdGuide != null) {
            augIdGuide.SetActive(true);
            audioSourcePickup.Play();
        }
    }

    public void CloseAugIdGuide() {
        if (augIdGuide != null) {
            augIdGuide.SetActive(false);
            audioSourceDrop.Play();
        }
    }
}
