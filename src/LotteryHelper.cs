/*
 * Holds the rules and shared state for two gambling mechanics: scratcher statistics tied to the
 * Gambler's Coin item, and a 6-of-49 numbered lottery. Tickets carry their data as tags (number,
 * edition, spawn luck, winning number, match count). PlayerStore holds the counters, the current
 * edition and the per-edition list of issued numbers. Initialising a ticket records its number
 * against the current edition. A draw then gathers owned tickets of that edition, picks a winning
 * number biased by luck, checks each ticket, advances the edition and clears the issued numbers.
 * Winning tickets keep their prize as item value until redeemed for cash.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class LotteryHelper
{

	// Gambler's Coin

	public const string GAMBLERS_COIN_ID = "gamblers_coin";
	public const string GAMBLERS_COIN_TAG = "GAMBLERS_COIN_TAG";
	public const int GAMBLERS_COIN_LUCK = 5;
	public const float GAMBLERS_COIN_SCRATCH_RADIUS_MULTIPLIER = 1.33f;
	public const int GAMBLERS_COIN_SCRATCH_COUNT = 10;
	/// <summary>
	/// Multiplier for the scratch radius. UpdateScratchRadius rewrites it to the coin multiplier or
	/// 1.0, so it is only as current as the last call.
	/// </summary>
	public static float scratchRadiusMultiplier = 1.0f;

	// Scratcher Stats

	public const string SCRATCHER_WINNINGS_COUNTED_TAG = "SCRATCHER_WINNINGS_COUNTED_TAG";

	/// <summary>
	/// Searches the inventory window first, then the dossier, for an owned coin. A missing entry
	/// instance or inventory window returns false, while a missing dossier only skips the second
	/// search.
	/// </summary>
	public static bool IsCarryingGamblersCoin()
	{
		if (EmporiumEntry.Instance == null)
			return false;
		if (EmporiumEntry.Instance.invWindow == null)
			return false;
		if (GraphUtils.FindAllChildrenType<GameItem>(EmporiumEntry.Instance.invWindow).Exists(IsOwnedCoin))
			return true;
		return EmporiumEntry.Instance.dossier != null
			&& GraphUtils.FindAllChildrenType<GameItem>(EmporiumEntry.Instance.dossier).Exists(IsOwnedCoin);
	}

	private static bool IsOwnedCoin(GameItem item)
	{
		return item.identifier == GAMBLERS_COIN_ID && GeneralHelper.IsItemOwned(item);
	}

	public static int GetCarriedLuckBonus()
	{
		if (!IsCarryingGamblersCoin())
			return 0;
		return GAMBLERS_COIN_LUCK;
	}

	public static void UpdateScratchRadius()
	{
		scratchRadiusMultiplier = IsCarryingGamblersCoin() ? GAMBLERS_COIN_SCRATCH_RADIUS_MULTIPLIER : 1.0f;
	}

	/// <summary>
	/// Unlike OnScratcherFinished there is no per-ticket guard here, so every call adds to the
	/// started count.
	/// </summary>
	public static void OnScratcherStarted()
	{
		PlayerStore.Instance.scratchersStartedTotal++;
	}

	/// <summary>
	/// The tag makes this count once per ticket: a repeat call for the same ticket adds neither to
	/// the finished count nor to the winnings, so the tooltip's average counts each ticket once.
	/// </summary>
	public static void OnScratcherFinished(GameItem ticket, int reward)
	{
		if (ticket.IsTag(SCRATCHER_WINNINGS_COUNTED_TAG))
			return;
		ticket.EnableTag(SCRATCHER_WINNINGS_COUNTED_TAG);
		PlayerStore.Instance.scratchersFinishedTotal++;
		PlayerStore.Instance.scratcherWinningsTotal += reward;
	}

	/// <summary>
	/// Grants the coin once, after at least 10 scratchers have been started. The flag is set before
	/// spawning, so later checks return early. GiveStartingGamblersCoin sets the same flag, so a
	/// player who starts with the coin never earns it here.
	/// </summary>
	public static void CheckGamblersCoinReward()
	{
		PlayerStore store = PlayerStore.Instance;
		if (store.isGamblersCoinRewardGiven || store.scratchersStartedTotal < GAMBLERS_COIN_SCRATCH_COUNT)
			return;
		store.isGamblersCoinRewardGiven = true;
		store.AddDirectSellingItemToTable(ItemSpawner.Spawn(GAMBLERS_COIN_ID));
	}

	public static void GiveStartingGamblersCoin()
	{
		GraphUtils.EmporiumTryAdd(EmporiumEntry.Instance.invElement, DirectoryMaster.Item(GAMBLERS_COIN_ID));
		PlayerStore.Instance.isGamblersCoinRewardGiven = true;
	}

	public static void CreateGamblersCoinTooltip(RichTextBuilder builder, GameItem item)
	{
		if (item.identifier != GAMBLERS_COIN_ID)
			return;
		PlayerStore store = PlayerStore.Instance;
		builder.AddLine(LocHelper.GetLocalizedMechanic("mech_gamblers_coin_tickets", store.scratchersStartedTotal), true, RenderHandler.ColorPalette.LightGreen);
		if (store.scratchersFinishedTotal > 0)
		{
			// Mean winnings per finished ticket: 47 over 10 finished gives 4.7. The "0.#" format
			// drops a zero decimal, so 5.0 shows as "5". The count check above prevents division
			// by zero.
			float average = (float)store.scratcherWinningsTotal / store.scratchersFinishedTotal;
			builder.AddLine(LocHelper.GetLocalizedMechanic("mech_gamblers_coin_average", average.ToString("0.#")), true, RenderHandler.ColorPalette.LightGreen);
		}
	}

	// Lottery

	public const string LOTTERY_TICKET_TAG = "LOTTERY_TICKET_TAG";
	public const string LOTTERY_PAPER_TAG = "LOTTERY_PAPER_TAG";
	public const string LOTTERY_NUMBER_TAG = "LOTTERY_NUMBER_TAG";
	public const string LOTTERY_EDITION_TAG = "LOTTERY_EDITION_TAG";
	public const string LOTTERY_WINNING_NUMBER_TAG = "LOTTERY_WINNING_NUMBER_TAG";
	public const string LOTTERY_MATCH_COUNT_TAG = "LOTTERY_MATCH_COUNT_TAG";
	public const string LOTTERY_IS_WINNING_TAG = "LOTTERY_IS_WINNING_TAG";
	public const string LOTTERY_SPAWN_LUCK_INT = "LOTTERY_SPAWN_LUCK_INT";
	public const int STARTING_EDITION = 1405;
	public const int LOTTERY_TICKET_PRICE = 25;
	public const int MATCH_6_PRIZE = 1000000;
	public const int MATCH_5_PRIZE = 100000;
	public const int MATCH_4_PRIZE = 2500;
	public const int MATCH_3_PRIZE = 300;
	public const int MATCH_2_PRIZE = 35;
	/// <summary>
	/// Upper bound on tries to find a number not yet issued in the current edition.
	/// </summary>
	public const int MAX_ATTEMPTS = 100;
	public const int LOTTERY_CONTENT_UNLOCK_DAY = 14;

	/// <summary>
	/// Records the player's luck when the ticket is created, so a later draw can still use it if
	/// luck has dropped since; see GetEffectiveDrawLuck.
	/// </summary>
	public static void StampSpawnLuck(GameItem gameItem)
	{
		int luck = HealthData.GetLuck();
		gameItem.ModifyTag(LOTTERY_SPAWN_LUCK_INT, state => { state.Enable().SetInt(luck); });
	}

	public static bool HasSpawnLuck(GameItem gameItem)
	{
		return gameItem.IsTag(LOTTERY_SPAWN_LUCK_INT);
	}

	/// <summary>
	/// Tickets without the tag report 0, the same as neutral luck.
	/// </summary>
	public static int GetSpawnLuck(GameItem gameItem)
	{
		if (!HasSpawnLuck(gameItem))
			return 0;
		return gameItem.GetTagReadonly(LOTTERY_SPAWN_LUCK_INT).GetInt();
	}

	public static void SetSpawnLuck(GameItem gameItem, int luck)
	{
		gameItem.ModifyTag(LOTTERY_SPAWN_LUCK_INT, state => { state.Enable().SetInt(luck); });
	}
	public static void InitLotteryTicket(GameItem gameItem)
	{
		gameItem.EnableTag(LOTTERY_TICKET_TAG);
		StampSpawnLuck(gameItem);
		int edition = GetCurrentEdition();
		gameItem.ModifyTag(LOTTERY_EDITION_TAG, state => { state.Enable().SetInt(edition); });
		gameItem.SetGameItemType("LOTTERY");
		string newNumber = null;
		var i = 0;
		// Retries until the number is not already issued in this edition. There are 13,983,816
		// possible combinations. If all MAX_ATTEMPTS tries collide, newNumber stays null, and that
		// value is still written to the tag and tracked.
		while (i < MAX_ATTEMPTS)
		{
			i++;
			var candidate = GenerateLotteryTicket();
			if (!IsLotteryNumberTaken(edition, candidate))
			{
				newNumber = candidate;
				break;
			}
		}

		if (newNumber == null)
			Debug.LogWarning("Failed to generate a unique lottery number after 100 attempts.");
		gameItem.ModifyTag(LOTTERY_NUMBER_TAG, state => { state.Enable().SetString(newNumber); });
		TrackLotteryNumber(edition, newNumber);
	}

	/// <summary>
	/// Builds a ticket sharing exactly match numbers with the given space-separated winning number,
	/// to exercise each prize tier. Unlike InitLotteryTicket it neither stamps spawn luck nor sets
	/// the LOTTERY item type, and it also sets the winning number tag.
	/// </summary>
	public static void InitLotteryTicketDebug(GameItem gameItem, string winningNumber, int match)
	{
		gameItem.EnableTag(LOTTERY_TICKET_TAG);
		int edition = GetCurrentEdition();
		gameItem.ModifyTag(LOTTERY_EDITION_TAG, state => { state.Enable().SetInt(edition); });

		// Clamp match between 0 and 6
		match = Mathf.Clamp(match, 0, 6);

		// Parse the winning numbers
		int[] winningNumbers = winningNumber.Split(' ').Select(int.Parse).ToArray();

		// Get all numbers between 1 and 49 that are NOT in the winning numbers
		List<int> availableNumbers = Enumerable.Range(1, 49).ToList();
		foreach (int number in winningNumbers)
		{
			availableNumbers.Remove(number);
		}

		List<int> ticketNumbers = new List<int>();

		// Add matched numbers (from winning numbers)
		if (match > 0)
		{
			ticketNumbers.AddRange(winningNumbers.Take(match));
		}

		// Add random non-winning numbers to fill the rest
		System.Random rng = RNG.random;
		// Draws with replacement and skips repeats until six distinct numbers are held. Winning
		// numbers were removed from the pool, so no extra match can appear. For match 2, the first
		// two winning numbers are kept and four non-winning numbers are added.
		while (ticketNumbers.Count < 6)
		{
			int randomIndex = rng.Next(availableNumbers.Count);
			int selectedNumber = availableNumbers[randomIndex];

			if (!ticketNumbers.Contains(selectedNumber))
			{
				ticketNumbers.Add(selectedNumber);
			}
		}

		// Sort the ticket numbers
		ticketNumbers.Sort();
		// "D2" pads to two digits (3 becomes "03"), the same format GenerateLotteryTicket uses, so
		// string comparisons in the tooltip line up.
		string ticketString = string.Join(" ", ticketNumbers.Select(n => n.ToString("D2")));
		gameItem.ModifyTag(LOTTERY_NUMBER_TAG, state => { state.Enable().SetString(ticketString); });
		gameItem.ModifyTag(LOTTERY_EDITION_TAG, state => { state.Enable().SetInt(edition); });
		TrackLotteryNumber(edition, ticketString);
		gameItem.ModifyTag(LOTTERY_WINNING_NUMBER_TAG, state => { state.Enable().SetString(winningNumber); });
	}

	/// <summary>
	/// Creates an edition's list on first use. Duplicate numbers are not rejected here.
	/// </summary>
	public static void TrackLotteryNumber(int edition, string lotteryNumber)
	{
		if (!PlayerStore.Instance.takenLotteryNumbers.ContainsKey(edition))
		{
			PlayerStore.Instance.takenLotteryNumbers[edition] = new List<string>();
		}

		PlayerStore.Instance.takenLotteryNumbers[edition].Add(lotteryNumber);
	}

	public static bool IsLotteryNumberTaken(int edition, string lotteryNumber)
	{
		if (!PlayerStore.Instance.takenLotteryNumbers.ContainsKey(edition))
		{
			return false;
		}

		return PlayerStore.Instance.takenLotteryNumbers[edition].Contains(lotteryNumber);
	}

	/// <summary>
	/// Shuffles 1..49 from the end with random swaps, takes the first six and sorts them. Sorting
	/// and two-digit padding give one canonical string per combination, such as "04 12 19 23 38
	/// 47", so equal combinations compare equal as strings in IsLotteryNumberTaken.
	/// </summary>
	public static string GenerateLotteryTicket()
	{
		int[] numbers = Enumerable.Range(1, 49).ToArray();


		for (int i = numbers.Length - 1; i > 0; i--)
		{
			int j = RNG.GetRandomIntExculsive(0, i + 1);
			(numbers[i], numbers[j]) = (numbers[j], numbers[i]);
		}

		// Take first 6 and sort
		int[] result = numbers.Take(6).OrderBy(n => n).ToArray();

		return string.Join(" ", result.Select(n => n.ToString("D2")));
	}

	public static void CreateLotteryTicketTooltip(RichTextBuilder builder, GameItem item)
	{
		if (!item.IsTag(LOTTERY_TICKET_TAG))
			return;

		int edition = item.GetTagReadonly(LOTTERY_EDITION_TAG).GetInt();
		builder.AddLine(LocHelper.GetLocalizedMechanic("mech_lottery_edition_tooltip", edition), true, RenderHandler.ColorPalette.LightYellow);

		string ticketNumber = item.GetTagReadonly(LOTTERY_NUMBER_TAG).GetString();
		string winningNumber = item.GetTagReadonly(LOTTERY_WINNING_NUMBER_TAG).GetString();

		// An empty winning number means this ticket's edition has not been drawn yet; draws set
		// this tag on each ticket they check.
		if (string.IsNullOrEmpty(winningNumber))
		{
			// Draw hasn't happened yet, show numbers in cyan
			builder.AddLine(' ' + ticketNumber, true, RenderHandler.ColorPalette.LightCyan);
			return;
		}

		// Parse ticket numbers and winning numbers
		string[] ticketNumbers = ticketNumber.Split(' ');
		// Matches are compared as strings, which works only because ticket and winning numbers
		// share the same two-digit format.
		var winningNumbersSet = new HashSet<string>(winningNumber.Split(' '));
		builder.Add(" ");
		// Color each number in the ticket based on if it matches
		for (int i = 0; i < ticketNumbers.Length; i++)
		{
			string number = ticketNumbers[i];

			RenderHandler.ColorPalette color = winningNumbersSet.Contains(number)
				? RenderHandler.ColorPalette.LightGreen
				: RenderHandler.ColorPalette.LightRed;

			builder.Add(number, color);

			// Add space between numbers (except after the last one)
			if (i < ticketNumbers.Length - 1)
			{
				builder.Add(" ");
			}
		}

		builder.AddLine();
	}



	/// <summary>
	/// Only owned tickets of the current edition take part. Afterwards the edition advances and
	/// issued numbers are cleared, so tickets made later belong to the next draw and the uniqueness
	/// check starts over. Tickets from older editions are left untouched.
	/// </summary>
	public static void OnDrawWiningNumber()
	{
		int edition = GetCurrentEdition();
		var lotteryTickets = new List<GameItem>();
		foreach (var item in EmporiumEntry.Instance.GetAllOwnedItems(false, true))
		{
			if (item.IsTag(LOTTERY_TICKET_TAG) && item.GetTagReadonly(LOTTERY_EDITION_TAG).GetInt() == edition)
				lotteryTickets.Add(item);
		}

		string winningNumber = DrawWinningNumberWithLuck(lotteryTickets);
		PlayerStore.Instance.currentWinningLotteryNumber = winningNumber;
		Debug.Log("Winning Lottery Number: " + winningNumber + " (Edition " + edition + ")");

		foreach (var item in lotteryTickets)
		{
			item.ModifyTag(LOTTERY_WINNING_NUMBER_TAG, state => { state.Enable().SetString(winningNumber); });
			CheckTicket(item, winningNumber);
		}

		PlayerStore.Instance.currentLotteryEdition++;
		PlayerStore.Instance.takenLotteryNumbers.Clear();
	}

	/// <summary>
	/// Luck works as rerolls. The first draw is the baseline. Each extra draw replaces the current
	/// choice only if its total prize across all tickets is strictly higher (positive luck) or
	/// strictly lower (negative luck). A night log is added only when the final total differs from
	/// the baseline.
	/// </summary>
	public static string DrawWinningNumberWithLuck(List<GameItem> tickets)
	{
		string drawnNumber = GenerateLotteryTicket();
		if (tickets.Count == 0)
			return drawnNumber;

		int luck = GetEffectiveDrawLuck(tickets);
		if (luck == 0)
			return drawnNumber;

		int extraDrawCount = GetExtraDrawCount(luck);
		if (extraDrawCount == 0)
			return drawnNumber;

		int baselinePrize = GetTotalPrize(tickets, drawnNumber);

		int chosenPrize = baselinePrize;
		for (int i = 0; i < extraDrawCount; i++)
		{
			string candidateNumber = GenerateLotteryTicket();
			int candidatePrize = GetTotalPrize(tickets, candidateNumber);
			bool prizeWonBetter = candidatePrize > chosenPrize;
			bool prizeWonWorse = candidatePrize < chosenPrize;


			if (luck > 0 && prizeWonBetter || luck < 0 && prizeWonWorse)
			{
				drawnNumber = candidateNumber;
				chosenPrize = candidatePrize;
			}
		}
		if (chosenPrize > baselinePrize)
		{
			PlayerStore.Instance.AddNightLog(LocHelper.GetLocalizedMechanic("mech_lottery_luck_good"), "5c6f46");
		}
		else if (chosenPrize < baselinePrize)
		{
			PlayerStore.Instance.AddNightLog(LocHelper.GetLocalizedMechanic("mech_lottery_luck_bad"), "9c3738");
		}

		Debug.Log("Lottery luck " + luck + ": " + extraDrawCount + " extra draw(s), prize " + baselinePrize + " -> " + chosenPrize);
		return drawnNumber;
	}

	/// <summary>
	/// Starts from current luck and raises it to the highest stamped spawn luck, so a ticket bought
	/// while lucky keeps that luck. Stamps can never pull the result below current luck.
	/// </summary>
	static int GetEffectiveDrawLuck(List<GameItem> tickets)
	{
		var luck = HealthData.GetLuck();
		foreach (var item in tickets)
		{
			if (HasSpawnLuck(item))
				luck = Mathf.Max(luck, GetSpawnLuck(item));
		}
		return luck;
	}

	/// <summary>
	/// Each full 100 of absolute luck gives one extra draw, and the remainder goes to RNG.Roll for
	/// one more. For example, luck -230 gives 2, or 3 if RNG.Roll(30) succeeds.
	/// </summary>
	static int GetExtraDrawCount(int luck)
	{
		var absoluteLuck = Mathf.Abs(luck);
		var count = absoluteLuck / 100;
		if (RNG.Roll(absoluteLuck % 100))
			count++;
		return count;
	}

	static int GetTotalPrize(List<GameItem> tickets, string winningNumber)
	{
		int total = 0;
		foreach (var item in tickets)
		{
			total += GetPrizeForMatches(CountMatches(item, winningNumber));
		}
		return total;
	}

	/// <summary>
	/// Both strings must be space-separated integers, since int.Parse throws on any other token.
	/// Each ticket number found in the winning set counts once.
	/// </summary>
	public static int CountMatches(GameItem ticket, string winningNumber)
	{
		string ticketNumber = ticket.GetTagReadonly(LOTTERY_NUMBER_TAG).GetString();
		int[] ticketNumbers = ticketNumber.Split(' ').Select(int.Parse).ToArray();
		int[] winningNumbers = winningNumber.Split(' ').Select(int.Parse).ToArray();
		return ticketNumbers.Count(n => winningNumbers.Contains(n));
	}

	public static int GetPrizeForMatches(int matches)
	{
		switch (matches)
		{
			case 6:
				return MATCH_6_PRIZE;
			case 5:
				return MATCH_5_PRIZE;
			case 4:
				return MATCH_4_PRIZE;
			case 3:
				return MATCH_3_PRIZE;
			case 2:
				return MATCH_2_PRIZE;
			default:
				return 0;
		}
	}

	/// <summary>
	/// Debug draw: makes seven tickets with 0 to 6 matches against a fresh winning number and puts
	/// them in the back inventory. It then checks all owned current-edition tickets as
	/// OnDrawWiningNumber does, but with no luck bias.
	/// </summary>
	public static void OnDrawWiningNumberDebug()
	{
		string winningNumber = GenerateLotteryTicket();
		PlayerStore.Instance.currentWinningLotteryNumber = winningNumber;
		for (int i = 0; i <= 6; i++)
		{
			var lotteryTicket = DirectoryMaster.Item("lottery_ticket");
			InitLotteryTicketDebug(lotteryTicket, winningNumber, i);
			GraphUtils.TryAcceptAll(EmporiumEntry.Instance.backInvinvElement, lotteryTicket);
		}

		var all = EmporiumEntry.Instance.GetAllOwnedItems(false, true);
		int edition = GetCurrentEdition();
		foreach (var item in all)
		{

			if (item.IsTag(LOTTERY_TICKET_TAG) && item.GetTagReadonly(LOTTERY_EDITION_TAG).GetInt() == edition)
			{
				item.ModifyTag(LOTTERY_WINNING_NUMBER_TAG, state => { state.Enable().SetString(winningNumber); });

				CheckTicket(item, winningNumber);
			}
		}

		PlayerStore.Instance.currentLotteryEdition++;
		PlayerStore.Instance.takenLotteryNumbers.Clear();
	}

	/// <summary>
	/// Winners keep the prize as item value and get the winning tag, which redemption requires.
	/// Losers get the old sprite and name, value 1, and lose the LOTTERY type. Items without the
	/// ticket tag are ignored.
	/// </summary>
	public static void CheckTicket(GameItem item, string winningNumber)
	{
		if (!item.IsTag(LOTTERY_TICKET_TAG))
			return;

		int matches = CountMatches(item, winningNumber);
		item.ModifyTag(LOTTERY_MATCH_COUNT_TAG, state => { state.Enable().SetInt(matches); });

		int prize = GetPrizeForMatches(matches);

		if (prize > 0)
		{
			item.SetValue(prize);
			// Mark ticket as winning
			item.EnableTag(LOTTERY_IS_WINNING_TAG);
		}
		else
		{
			item.SetSpriteAndShape("Items/items_amenities", "lottery_old");
			item.name = LocHelper.GetLocalizedItem("item_lottery_ticket_old_name");
			item.SetValue(1);
			// Remove from game as is no longer involved
			item.RemoveGameItemType("LOTTERY");
		}
	}

	/// <summary>
	/// Needs a positive value as well as the winning tag.
	/// </summary>
	public static bool CanRedeemPrize(GameItem gameItem)
	{
		return gameItem.IsTag(LOTTERY_IS_WINNING_TAG) && gameItem.unitValue > 0;
	}

	/// <summary>
	/// Reads the prize before Destroy, then pays it as cash. Returns false with no side effects
	/// when the ticket cannot be redeemed.
	/// </summary>
	public static bool TryRedeemPrize(GameItem gameItem)
	{
		if (!CanRedeemPrize(gameItem))
		{
			return false;
		}

		int prize = (int)gameItem.unitValue;

		gameItem.Destroy();
		// Give player money
		PlayerStore.Instance.ModCash(prize, true);
		EmporiumAudioPlayer.Instance.audioRegister.Play();
		// Show notification
		ReputationUIManager.Instance.Notify(LocHelper.GetLocalizedMechanic("mech_lottery_redeemed", prize), "default");

		return true;
	}

	public static void CreateLotteryRedeemTooltip(RichTextBuilder builder, GameItem item)
	{
		if (!item.IsTag(LOTTERY_TICKET_TAG))
			return;

		if (CanRedeemPrize(item))
		{
			builder.AddLine(" " + LocHelper.GetLocalizedMechanic("mech_tooltip_lottery_redeem"), true, RenderHandler.ColorPalette.LightBlue);
		}
	}

	public static int GetCurrentEdition()
	{
		return PlayerStore.Instance.currentLotteryEdition;
	}

	public static bool IsLotteryUnlocked()
	{
		// With the gambling addiction perk it is open from the start; otherwise only once the day
		// counter exceeds 14.
		return StartingPerk.IsGamblingAddiction() || StoreStation.Instance.dayCounter > LOTTERY_CONTENT_UNLOCK_DAY;
	}
}
