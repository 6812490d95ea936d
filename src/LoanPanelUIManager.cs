/*
 * Fills the loan contract panel with the mortgage terms. A nonzero propertyBoughtAt counts as a
 * locked-in offer, whose stored amount, down payment, weeks and rate are shown, with fixed
 * fallbacks when a stored field is zero; otherwise the store's current quote is shown.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LoanPanelUIManager : MonoBehaviour
{
    public static LoanPanelUIManager Instance { get; private set; }

    public GameObject panel;
    public TextMeshProUGUI body;

    void Awake()
    {
        // Only allow one instance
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

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void OpenUI()
    {
        panel.SetActive(true);
        PaperUIManager.Instance.audioSourcePickup.Play();

        PlayerStore store = PlayerStore.Instance;
        bool hasLockedInOffer = store.propertyBoughtAt != 0;

        int amount = hasLockedInOffer ? store.propertyBoughtAt : store.GetStoreBuyPrice(true);
        int downpay = !hasLockedInOffer ? store.GetMortgageDownPayment() : (store.mortgageDownPaid != 0 ? store.mortgageDownPaid : 3000);
        int weeks = !hasLockedInOffer ? PlayerStore.GetMortgageWeeks() : (store.mortgageTotalWeeks != 0 ? store.mortgageTotalWeeks : 14);
        int interestWeekly = !hasLockedInOffer ? Difficulty.Rules.mortgageInterestRate : (store.mortgageInterestRateTaken != 0 ? store.mortgageInterestRateTaken : 100);
        // A nonzero stored weekly payment is used even without a locked-in offer; only a zero one
        // is recalculated from the amount, rate and weeks.
        int payment = store.mortgageWeeklyPayment != 0 ? store.mortgageWeeklyPayment : PlayerStore.CalculateWeeklyPayment(amount, interestWeekly, weeks);

        // Divides by 52 and prints up to three decimals in invariant culture, so a rate of 100
        // shows as 1.923 with a dot in any locale.
        string interestText = (interestWeekly / 52.0f).ToString("0.###", System.Globalization.CultureInfo.InvariantCulture);
        body.text = "\n" + LocHelper.GetLocalizedUI("ui_loan_contract_amount", amount) + "\n"
                    + LocHelper.GetLocalizedUI("ui_loan_contract_down_payment", downpay) + "\n"
                    + LocHelper.GetLocalizedUI("ui_loan_contract_interest", interestWeekly, interestText) + "\n"
                    + LocHelper.GetLocalizedUI("ui_loan_contract_repayment", weeks, payment) + "\n";
    }

    public void CloseUI()
    {
        panel.SetActive(false);
        PaperUIManager.Instance.audioSourceDrop.Play();
    }
}
