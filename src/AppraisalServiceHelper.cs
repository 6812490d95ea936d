/*
 * Grades a player's appraisal estimate for a client's item against the item's correct base value,
 * decides whether the client accepts it, and builds the client dialogue that follows. OnEstimate
 * is the entry point: it checks the hard bounds and the precision grade, raises client impatience
 * on each refusal, and on acceptance pays the fee, puts a written slip on the table and destroys
 * the item. When no non-owned items remain, the accept dialogue is extended to finish the client's
 * business. Impatience is kept on the client blueprint reached through PlayerStore.
 */
using UnityEngine;
public class AppraisalServiceHelper
{
	public static Dialogue GetTooHighDialog()
	{
		Dialogue dialogue = new Dialogue();
		dialogue.SetText("CLIENT", LocHelper.GetLocalizedMechanic("appraisal_too_high_1"))
			.NextDialogue()
			.SetText("CLIENT", LocHelper.GetLocalizedMechanic("appraisal_too_high_2"));
		return dialogue;
	}

	public static Dialogue GetTooLowDialog()
	{
		Dialogue dialogue = new Dialogue();
		dialogue.SetText("CLIENT", LocHelper.GetLocalizedMechanic("appraisal_too_low_1"))
			.NextDialogue()
			.SetText("CLIENT", LocHelper.GetLocalizedMechanic("appraisal_too_low_2"));
		return dialogue;
	}

	public static Dialogue GetPatienceRunOutDialog()
	{
		Dialogue dialogue = new Dialogue();
		dialogue.SetText("CLIENT", LocHelper.GetLocalizedMechanic("appraisal_patience_1"))
			.NextDialogue()
			.SetText("CLIENT", LocHelper.GetLocalizedMechanic("appraisal_patience_2"))
			.SetEndAction(delegate
			{
				PlayerStore.Instance.DismissCurrentClient();
			});
		
		return dialogue;
	}

	public static string SetString(int fee, int baseFee, int percentage, string quality, string slipValue, int estimate, int correctValue)
	{
		// Accuracy shown on the slip is 100 minus the percentage error; an estimate of 120 against
		// a true value of 100 gives 100 - 20 = 80%.
		int num = 100 - Mathf.RoundToInt(Mathf.Abs(estimate - correctValue) * 100f / correctValue);
		slipValue = LocHelper.GetLocalizedMechanic("appraisal_slip_title", quality) + " (" + num + "%)\n" + LocHelper.GetLocalizedUI("ui_appraisal_estimate", estimate) + "\n" + LocHelper.GetLocalizedUI("ui_appraisal_true_value", correctValue) + "\n\n" + LocHelper.GetLocalizedMechanic("appraisal_slip_body", fee, percentage, baseFee);
		return slipValue;
	}

	public static void GiveAppraisalFee(int value, int precision, int correctValue)
	{
		StallWatchdog.Crumb("appraisal fee for estimate " + value);
		int baseFee = AppraisalRankHelper.GetBaseFee();
		int feePercent = AppraisalRankHelper.GetFeePercent(precision);
		// The percentage fee is taken from the player's estimate rather than the correct value,
		// and the base fee is added on top when cash is paid.
		int num = RNG.CalculatePercentage(value, feePercent);
		string text = SetString(num, baseFee, feePercent, GetQualityName(precision), "", value, correctValue);
		PlayerStore.Instance.playerCash += num + baseFee;
		NegociationUIManager.Instance.audioSourceCashRegister.Play();
		PlayerStore.Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.CreatePaperWithText(text, LocHelper.GetLocalizedMechanic("appraisal_slip_name")), isOwend: true);
	}

	private static string GetQualityName(int precision)
	{
		// Grade 1 is the best; 5 and any unlisted value read as the worst quality.
		return precision switch
		{
			1 => LocHelper.GetLocalizedMechanic("appraisal_quality_perfect"),
			2 => LocHelper.GetLocalizedMechanic("appraisal_quality_excellent"),
			3 => LocHelper.GetLocalizedMechanic("appraisal_quality_good"),
			4 => LocHelper.GetLocalizedMechanic("appraisal_quality_mediocre"),
			_ => LocHelper.GetLocalizedMechanic("appraisal_quality_awful"),
		};
	}

	public static Dialogue GetAcceptEstimateDialog(GameItem gameItem, int value)
	{
		int correctBaseValue = AppraisalHelper.GetCorrectBaseValue(gameItem);
		int estimatePrecision = GetEstimatePrecision(correctBaseValue, value);
		// The direction only changes the wording for grades 4 and 5 in BuildAcceptDialogue.
		bool isLow = value < correctBaseValue;
		GiveAppraisalFee(value, estimatePrecision, correctBaseValue);
		return BuildAcceptDialogue(estimatePrecision, isLow);
	}

	/// <summary>
	/// Grades by bands of the correct value: the 95 to 105 thresholds give 1, and each side widens
	/// by 90/110, 85/115 and 75/125 for grades 3, 4 and 5. For example, an estimate at 88% of the
	/// correct value is above the 85 threshold but not above 90, so it gets grade 3; one at 92%
	/// gets 2.
	/// </summary>
	private static int GetEstimatePrecision(int correctValue, int value)
	{
		int num = RNG.CalculatePercentage(correctValue, 95);
		int num2 = RNG.CalculatePercentage(correctValue, 105);
		if (value >= num && value <= num2)
		{
			return 1;
		}
		if (value < num)
		{
			if (value <= RNG.CalculatePercentage(correctValue, 75))
			{
				return 5;
			}
			if (value <= RNG.CalculatePercentage(correctValue, 85))
			{
				return 4;
			}
			if (value <= RNG.CalculatePercentage(correctValue, 90))
			{
				return 3;
			}
			return 2;
		}
		if (value >= RNG.CalculatePercentage(correctValue, 125))
		{
			return 5;
		}
		if (value >= RNG.CalculatePercentage(correctValue, 115))
		{
			return 4;
		}
		if (value >= RNG.CalculatePercentage(correctValue, 110))
		{
			return 3;
		}
		return 2;
	}

	private static Dialogue BuildAcceptDialogue(int precision, bool isLow)
	{
		return precision switch
		{
			1 => BuildClientDialogue("appraisal_accept_perfect_1", "appraisal_accept_thanks"),
			2 => BuildClientDialogue("appraisal_accept_great", "appraisal_accept_thanks"),
			3 => BuildClientDialogue("appraisal_accept_good", "appraisal_accept_thanks"),
			4 => BuildClientDialogue("appraisal_accept_about_right", isLow ? "appraisal_accept_bit_lower" : "appraisal_accept_bit_higher", "appraisal_accept_thanks"),
			_ => BuildClientDialogue("appraisal_accept_hmm", isLow ? "appraisal_accept_lower" : "appraisal_accept_higher", "appraisal_accept_thanks"),
		};
	}

	/// <summary>
	/// The first key fills the root node and each later key gets a new node via NextDialogue; the
	/// root is returned so playback starts from the first line. An empty array returns a root with
	/// no text.
	/// </summary>
	private static Dialogue BuildClientDialogue(params string[] localizationKeys)
	{
		Dialogue dialogue = new Dialogue();
		Dialogue dialogue2 = dialogue;
		for (int i = 0; i < localizationKeys.Length; i++)
		{
			if (i > 0)
			{
				dialogue2 = dialogue2.NextDialogue();
			}
			dialogue2.SetText("CLIENT", LocHelper.GetLocalizedMechanic(localizationKeys[i]));
		}
		return dialogue;
	}

	/// <summary>
	/// Hard bounds applied before any grade check: below the 50 threshold is -1 (too low), above
	/// 150 is 1 (too high), anything between is 0.
	/// </summary>
	public static int IsAppraisalAcceptable(GameItem gameItem, int value)
	{
		int correctBaseValue = AppraisalHelper.GetCorrectBaseValue(gameItem);
		Debug.Log("CorrectValue" + correctBaseValue);
		if (value < RNG.CalculatePercentage(correctBaseValue, 50))
		{
			return -1;
		}
		if (value > RNG.CalculatePercentage(correctBaseValue, 150))
		{
			return 1;
		}
		return 0;
	}

	public static void OnEstimate(GameItem gameItem, int value)
	{
		StallWatchdog.Crumb("appraisal estimate " + gameItem.identifier + " " + value);
		// With no current client the impatience check is skipped.
		StoreClient storeClient = PlayerStore.Instance.currentClientInstance?.GetClientBlueprint();
		if (storeClient != null && storeClient.clientImpatience >= 100)
		{
			DialogUIManager.Instance.StartDialogue(GetPatienceRunOutDialog());
			return;
		}
		int correctBaseValue = AppraisalHelper.GetCorrectBaseValue(gameItem);
		EmporiumAnalytics.TrackAppraisalSent(gameItem, value, correctBaseValue);
		int num = IsAppraisalAcceptable(gameItem, value);
		int estimatePrecision = GetEstimatePrecision(correctBaseValue, value);
		// An estimate inside the hard bounds is still refused, by its direction, when the grade is
		// not accepted at the player's rank.
		if (num == 0 && !AppraisalRankHelper.IsGradeAccepted(estimatePrecision))
		{
			num = ((value < correctBaseValue) ? (-1) : 1);
		}
		AchievementTracker.Instance.CheckMasterAppraiser(estimatePrecision == 1);
		if (num != 0)
		{
			AppraisalRankHelper.OnEstimateRefused(estimatePrecision);
			StoreClient storeClient2 = PlayerStore.Instance.currentClientInstance.GetClientBlueprint();
			// From zero impatience, refusals bring it to 49, 98, then 147, so the third refusal
			// makes the client walk out.
			storeClient2.clientImpatience += 49;
			if (storeClient2.clientImpatience >= 100)
			{
				AppraisalRankHelper.OnCustomerWalkout();
				DialogUIManager.Instance.StartDialogue(GetPatienceRunOutDialog());
				return;
			}
		}
		if (num == -1)
		{
			DialogUIManager.Instance.StartDialogue(GetTooLowDialog());
			return;
		}
		if (num == 1)
		{
			DialogUIManager.Instance.StartDialogue(GetTooHighDialog());
			return;
		}
		// Paying the fee happens here, before the item is destroyed.
		Dialogue dialogue = GetAcceptEstimateDialog(gameItem, value);
		AppraisalRankHelper.OnEstimateAccepted(estimatePrecision);
		gameItem.Destroy();
		if (PlayerStore.Instance.currentClientInstance != null && EmporiumEntry.Instance.GetAllNonOwendItemCount() == 0)
		{
			StoreClient storeClient3 = PlayerStore.Instance.currentClientInstance.GetClientBlueprint();
			storeClient3.CompleteBusiness();
			Dialogue lastDialogue = dialogue;
			// Walks to the tail so the closing step runs only after the whole accept chain.
			for (; lastDialogue.nextDialogue != null; lastDialogue = lastDialogue.nextDialogue)
			{
			}
			if (storeClient3.allDoneDialogue != null)
			{
				lastDialogue.SetNextDialogue(storeClient3.allDoneDialogue);
			}
			else
			{
				// Without a dedicated all-done dialogue, the client is dismissed once the chain
				// ends.
				lastDialogue.SetEndAction(delegate
				{
					PlayerStore.Instance.DismissCurrentClient();
				});
			}
		}
		DialogUIManager.Instance.StartDialogue(dialogue);
	}
}
