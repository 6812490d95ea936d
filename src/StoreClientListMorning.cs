/*
 * Builds the morning clients whose conversations each end the run. Every factory fills in the same
 * identity fields, chains a fixed sequence of localized lines onto mainDialogue, and hangs an end
 * action on the last link of that chain that calls PlayerStore.Instance.ExecuteGameOver with its
 * own reason key. Each factory then calls AddBasicDialog and CompleteClientCreation(false), in
 * that order, before returning the client.
 */
using System;
using UnityEngine;

public class StoreClientListMorning
{
	/// <summary>
	/// Four lines spoken by the same display name. Because SetEndAction is called on whatever the
	/// final NextDialogue/SetText returns, the "mob" game over fires only after the fourth line.
	/// </summary>
	public static StoreClient CreateMobLeader()
	{
		StoreClient storeClient = new StoreClient();
		storeClient.identifier = "morningMobLeader";
		storeClient.displayName = LocHelper.GetLocalizedClientName("name_mob_leader");
		storeClient.clientFaction = "FACTION_LOWER_LEVEL";
		storeClient.spriteName = SpriteDict.GetRandomLowerLevelSpriteName();
		// Set to false here and in every other factory in this class.
		storeClient.dismissable = false;
		storeClient.clientIntent = StoreClient.ClientIntent.DIALOGUE;
		storeClient.mainDialogue.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_morning_mob_1", Array.Empty<object>())).NextDialogue().SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_morning_mob_2", Array.Empty<object>())).NextDialogue().SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_morning_mob_3", Array.Empty<object>())).NextDialogue().SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_morning_mob_4", Array.Empty<object>())).SetEndAction(delegate
		{
			PlayerStore.Instance.ExecuteGameOver("mob");
		});
		// Same two finishing calls in the same order as the other factories; keep that order when
		// adding a new one.
		storeClient.AddBasicDialog();
		storeClient.CompleteClientCreation(false);
		return storeClient;
	}
	/// <summary>
	/// Same shape as the mob leader but with three lines, the security sprite pool and the "sec"
	/// game-over key.
	/// </summary>
	public static StoreClient CreateSecLeader()
	{
		StoreClient storeClient = new StoreClient();
		storeClient.identifier = "morningSecLeader";
		storeClient.displayName = LocHelper.GetLocalizedClientName("name_security_officer");
		storeClient.clientFaction = "FACTION_SECURITY";
		storeClient.spriteName = SpriteDict.GetRandomSecSpriteName();
		storeClient.dismissable = false;
		storeClient.clientIntent = StoreClient.ClientIntent.DIALOGUE;
		storeClient.mainDialogue.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_morning_sec_1", Array.Empty<object>())).NextDialogue().SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_morning_sec_2", Array.Empty<object>())).NextDialogue().SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_morning_sec_3", Array.Empty<object>())).SetEndAction(delegate
		{
			PlayerStore.Instance.ExecuteGameOver("sec");
		});
		storeClient.AddBasicDialog();
		storeClient.CompleteClientCreation(false);
		return storeClient;
	}
	/// <summary>
	/// A single line and then the "hitman" game over, so this client ends the run straight after
	/// its one line.
	/// </summary>
	public static StoreClient CreateULHitman()
	{
		StoreClient storeClient = new StoreClient();
		storeClient.identifier = "morningULHitman";
		storeClient.displayName = LocHelper.GetLocalizedClientName("name_hitman");
		storeClient.clientFaction = "FACTION_UPPER_LEVEL";
		storeClient.spriteName = SpriteDict.GetRandomMercSpriteName();
		storeClient.dismissable = false;
		storeClient.clientIntent = StoreClient.ClientIntent.DIALOGUE;
		storeClient.mainDialogue.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_morning_hitman_1", Array.Empty<object>())).SetEndAction(delegate
		{
			PlayerStore.Instance.ExecuteGameOver("hitman");
		});
		storeClient.AddBasicDialog();
		storeClient.CompleteClientCreation(false);
		return storeClient;
	}
	/// <summary>
	/// Unlike the others, the faction is not set by hand; InitBlackMarket is called after the
	/// sprite is chosen and before the intent is set. The identifier has no "morning" prefix.
	/// </summary>
	public static StoreClient CreateCartelRetired()
	{
		StoreClient storeClient = new StoreClient();
		storeClient.identifier = "cartelRetired";
		storeClient.displayName = LocHelper.GetLocalizedClientName("name_cartel_hitman");
		storeClient.spriteName = SpriteDict.GetRandomShadySpriteName();
		StoreClientFactionSetup.InitBlackMarket(storeClient);
		storeClient.clientIntent = StoreClient.ClientIntent.DIALOGUE;
		storeClient.dismissable = false;
		storeClient.mainDialogue.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_morning_cartel_retired_1", Array.Empty<object>())).SetEndAction(delegate
		{
			PlayerStore.Instance.ExecuteGameOver("cartel_retired");
		});
		storeClient.AddBasicDialog();
		storeClient.CompleteClientCreation(false);
		return storeClient;
	}
}
