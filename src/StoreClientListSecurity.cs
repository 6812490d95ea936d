/*
 * Builds security-faction clients, each finished by CompleteSecClient. The sentence officer
 * decides only when its conversation starts which branch to graft onto mainDialogue: evidence
 * gone, fine, arrest or execution. That choice comes from the evidence level and total crime value
 * in PlayerStore.Instance.secData. The other officers revoke gun permits by reputation tier or
 * announce an all-clear that may lock the shotgun. Shared state is secData, security reputation
 * and player cash, all read when the dialogue runs rather than when the client is built.
 */
using System;

public class StoreClientListSecurity
{
	public const string SECURITY_OFFICER_ID = "securityOfficer";

	/// <summary>
	/// Total crime below this is fined; at exactly 300 the arrest branch is taken instead.
	/// </summary>
	public const int FINE_MAX_CRIME = 300;

	/// <summary>
	/// Total crime from 300 up to 1499 leads to arrest; 1500 or more leads to execution.
	/// </summary>
	public const int ARREST_MAX_CRIME = 1500;

	/// <summary>
	/// Appends three lines after the first segment. Their end action costs 20 security reputation,
	/// sets secData.state to 0 and sends the client away.
	/// </summary>
	public static void SetEvidenceGoneDialogue(StoreClient storeClient)
	{
		storeClient.mainDialogue.NextDialogue().SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_sec_evidence_gone_1", Array.Empty<object>())).NextDialogue().SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_sec_evidence_gone_2", Array.Empty<object>())).NextDialogue().SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_sec_evidence_gone_3", Array.Empty<object>()))
			.SetEndAction(delegate
			{
				StoreReputation.ModSecReputation(-20);
				PlayerStore.Instance.secData.state = 0;
				DialogUIManager.Instance.CurrentClientLeave(1f);
			});
	}

	public static StoreClient CreateSecurityOfficer()
	{
		StoreClient storeClient = new StoreClient();
		storeClient.identifier = SECURITY_OFFICER_ID;
		storeClient.displayName = LocHelper.GetLocalizedClientName("name_security_officer");
		storeClient.spriteName = SpriteDict.GetRandomSecSpriteName();
		storeClient.clientFaction = "FACTION_SECURITY";
		storeClient.dismissable = false;
		storeClient.clientIntent = StoreClient.ClientIntent.DIALOGUE;
		// This intro text is only a placeholder until the start action runs. The fine branch sets
		// the same key again, while the arrest and execution branches overwrite it with their own
		// intro.
		storeClient.mainDialogue.SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_sec_fine_intro", Array.Empty<object>())).SetStartAction(delegate
		{
			SecData secData = PlayerStore.Instance.secData;
			int totalCrimeValue = secData.GetTotalCrimeValue();
			// Evidence below 95 wins over any crime value: evidence 94 with crime 1000 still takes
			// the evidence-gone branch. Crime of zero or less does the same.
			if (secData.evidenceLevel < 95 || totalCrimeValue <= 0)
			{
				// This branch passes the blueprint of the current client instance; the other
				// branches use the captured storeClient.
				SetEvidenceGoneDialogue(PlayerStore.Instance.currentClientInstance.GetClientBlueprint());
			}
			else if (totalCrimeValue < FINE_MAX_CRIME)
			{
				GraftFineDialogue(storeClient);
			}
			else if (totalCrimeValue < ARREST_MAX_CRIME)
			{
				GraftArrestDialogue(storeClient);
			}
			else
			{
				GraftExecutionDialogue(storeClient);
			}
		});
		storeClient.CompleteSecClient();
		storeClient.isSentenceOfficer = true;
		// If the officer is dismissed while secData.state is nonzero and the case would still
		// hold, the state is reset and SendOfficer is called again.
		storeClient.OnDismiss = delegate
		{
			SecData secData = PlayerStore.Instance.secData;
			if (secData.state != 0 && secData.evidenceLevel >= 95 && secData.GetTotalCrimeValue() > 0)
			{
				secData.state = 0;
				secData.SendOfficer();
			}
		};
		return storeClient;
	}

	/// <summary>
	/// Builds a pay branch and a refuse branch. Their choice conditions are cash &gt;= fine and
	/// cash &lt; fine, which are exact complements, so for any cash amount exactly one choice is
	/// offered.
	/// </summary>
	private static void GraftFineDialogue(StoreClient storeClient)
	{
		storeClient.mainDialogue.SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_sec_fine_intro", Array.Empty<object>()));
		Dialogue dialogue = new Dialogue();
		Dialogue dialogue2 = new Dialogue();
		dialogue.SetText("PLAYER", LocHelper.GetLocalizedDialogue("dialog_sec_fine_choice_pay", PlayerStore.Instance.secData.GetFineValue())).NextDialogue().SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_sec_fine_pay_1", Array.Empty<object>())).SetEndAction(delegate
		{
			StoreReputation.ModSecReputation(-10);
			// The fine is read again when this runs, not captured at graft time. Crime is reset
			// only after the leave call.
			PlayerStore.Instance.ModCash(-PlayerStore.Instance.secData.GetFineValue(), true);
			DialogUIManager.Instance.CurrentClientLeave(1f);
			PlayerStore.Instance.secData.ResetCrime();
		});
		dialogue2.SetText("PLAYER", LocHelper.GetLocalizedDialogue("dialog_sec_fine_choice_refuse", Array.Empty<object>())).NextDialogue().SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_sec_fine_refuse_1", Array.Empty<object>())).NextDialogue().SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_sec_fine_refuse_2", Array.Empty<object>()))
			.SetEndAction(delegate
			{
				// Checks cash again at the end of the refusal. If the player can now cover the
				// fine, it is taken as if paid; otherwise the run ends with "arrest".
				if (PlayerStore.Instance.playerCash >= PlayerStore.Instance.secData.GetFineValue())
				{
					StoreReputation.ModSecReputation(-10);
					PlayerStore.Instance.ModCash(-PlayerStore.Instance.secData.GetFineValue(), true);
					DialogUIManager.Instance.CurrentClientLeave(1f);
					PlayerStore.Instance.secData.ResetCrime();
				}
				else
				{
					PlayerStore.Instance.ExecuteGameOver("arrest");
				}
			});
		// dialogue3 is the threat line at the end of the chain, and both choices hang off it.
		Dialogue dialogue3 = storeClient.mainDialogue.NextDialogue().SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_sec_fine_crime", PlayerStore.Instance.secData.GetBiggestCrime())).NextDialogue().SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_sec_fine_amount", PlayerStore.Instance.secData.GetFineValue()))
			.NextDialogue()
			.SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_sec_fine_threat", Array.Empty<object>()));
		dialogue3.AddChoice(DirectoryMaster.Item("$", true), "", "", dialogue, delegate
		{
		}, () => PlayerStore.Instance.playerCash >= PlayerStore.Instance.secData.GetFineValue());
		dialogue3.AddChoice(DirectoryMaster.Item("$", true), "", "", dialogue2, delegate
		{
		}, () => PlayerStore.Instance.playerCash < PlayerStore.Instance.secData.GetFineValue());
	}

	/// <summary>
	/// Replaces the intro, then three lines that always end with the "arrest" game over; there is
	/// no choice to avoid it.
	/// </summary>
	private static void GraftArrestDialogue(StoreClient storeClient)
	{
		storeClient.mainDialogue.SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_sec_arrest_intro", Array.Empty<object>()));
		storeClient.mainDialogue.NextDialogue().SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_sec_arrest_crime", PlayerStore.Instance.secData.GetBiggestCrime())).NextDialogue().SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_sec_arrest_1", Array.Empty<object>()))
			.NextDialogue()
			.SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_sec_arrest_2", Array.Empty<object>()))
			.SetEndAction(delegate
			{
				PlayerStore.Instance.ExecuteGameOver("arrest");
			});
	}

	/// <summary>
	/// Same as the arrest branch, but shorter and ending with the "execution" key.
	/// </summary>
	private static void GraftExecutionDialogue(StoreClient storeClient)
	{
		storeClient.mainDialogue.SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_sec_exec_intro", Array.Empty<object>()));
		storeClient.mainDialogue.NextDialogue().SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_sec_exec_crime", PlayerStore.Instance.secData.GetBiggestCrime())).NextDialogue().SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_sec_exec_1", Array.Empty<object>()))
			.SetEndAction(delegate
			{
				PlayerStore.Instance.ExecuteGameOver("execution");
			});
	}

	public static StoreClient CreateRevokePermitOfficer()
	{
		StoreClient storeClient = new StoreClient();
		storeClient.identifier = "securityOfficerRevokePermit";
		storeClient.displayName = LocHelper.GetLocalizedClientName("name_security_officer");
		storeClient.spriteName = SpriteDict.GetRandomSecSpriteName();
		storeClient.clientFaction = "FACTION_SECURITY";
		storeClient.dismissable = false;
		storeClient.clientIntent = StoreClient.ClientIntent.DIALOGUE;
		// The rest of the chain is built in the start action, so the shotgun line is inserted only
		// when WouldPermitRevocationTakeGun is true at that moment.
		storeClient.mainDialogue.SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_sec_revoke_1", Array.Empty<object>())).SetStartAction(delegate
		{
			bool num = Shotgun.WouldPermitRevocationTakeGun();
			Dialogue dialogue = storeClient.mainDialogue.NextDialogue().SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_sec_revoke_2", Array.Empty<object>()));
			if (num)
			{
				dialogue = dialogue.NextDialogue().SetText("CLIENT", LocHelper.GetLocalizedOrDefault("Dialogue", "dialog_sec_revoke_shotgun", "That includes the shotgun. Hand it over.", Array.Empty<object>()));
			}
			dialogue.NextDialogue().SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_sec_revoke_3", Array.Empty<object>())).SetEndAction(delegate
			{
				if (PermitHelper.IsGunPermitI() && StoreReputation.GetSecReputation() < 0)
				{
					PermitHelper.OnPermitRevoked(1, "FIREARM");
				}
				if (PermitHelper.IsGunPermitII() && StoreReputation.GetSecReputation() < 30)
				{
					PermitHelper.OnPermitRevoked(2, "FIREARM");
				}
				if (PermitHelper.IsGunPermitIII() && StoreReputation.GetSecReputation() < 60)
				{
					PermitHelper.OnPermitRevoked(3, "FIREARM");
				}
				DialogUIManager.Instance.CurrentClientLeave(1f);
			});
		});
		storeClient.CompleteSecClient();
		return storeClient;
	}

	public static StoreClient CreateAugAllClearOfficer()
	{
		StoreClient storeClient = new StoreClient
		{
			identifier = "securityOfficerAugAllClear",
			displayName = LocHelper.GetLocalizedClientName("name_security_officer"),
			spriteName = SpriteDict.GetRandomSecSpriteName(),
			clientFaction = "FACTION_SECURITY",
			dismissable = false,
			clientIntent = StoreClient.ClientIntent.DIALOGUE
		};
		// Created before the chain so the closures below can refer to it and SetNextDialogue can
		// link it.
		Dialogue dialogue = new Dialogue();
		storeClient.mainDialogue.SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_sec_aug_all_clear_1", Array.Empty<object>())).NextDialogue().SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_sec_aug_all_clear_2", Array.Empty<object>()))
			.SetEndAction(delegate
			{
				if (!PermitHelper.IsGunPermitI())
				{
					Shotgun.LockShotgun();
				}
			})
			.SetNextDialogue(dialogue);
		dialogue.SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_sec_aug_all_clear_3", Array.Empty<object>())).SetStartAction(delegate
		{
			if (PermitHelper.IsGunPermitI())
			{
				dialogue.SetText("CLIENT", LocHelper.GetLocalizedOrDefault("Dialogue", "dialog_sec_aug_all_clear_keep", "Your weapon permit covers the shotgun. Keep it, for self defence.", Array.Empty<object>()));
			}
		}).SetEndAction(delegate
		{
			DialogUIManager.Instance.CurrentClientLeave(1f);
		});
		storeClient.CompleteSecClient();
		return storeClient;
	}
}
