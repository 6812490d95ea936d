/*
 * Keeps the player's health state and advances it once per night: wound level and stability,
 * withdrawal counters for three addictions, days since the last sentinel injection with permanent
 * accumulated damage, and base luck. OnSleep is the nightly entry point. It resolves wounds,
 * updates liquid luck, counts each active addiction toward withdrawal or cure, adds sentinel
 * damage and may end the game, then may run the weekly lottery draw. The Consume methods push
 * counters below zero to buy days of cover, then re-tag shop items with addiction trade penalties.
 * Addiction and sentinel status come from PlayerStore.Instance.startingPerks, and the static wound
 * methods always act on PlayerStore.Instance.healthData rather than on the instance that calls
 * them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 成瘾系统
/// </summary>
public class HealthData
{
	/// <summary>
	/// 天数差值复位标准
	/// </summary>
	public const int ADDICTION_CURE_DAY = 20;
	/// <summary>
	/// 成瘾停药副作用生效日期
	/// </summary>
	public const int ADDICTION_DEBUFF_DAY = 3;
	/// <summary>
	/// 尼古丁成瘾记录（小于0表示减免天数）
	/// </summary>
	public int daysSinceNicotineConsumption;
	/// <summary>
	/// 酒精成瘾记录（小于0表示减免天数）
	/// </summary>
	public int daysSinceAlcoholConsumption;
	/// <summary>
	/// 毒品成瘾记录（小于0表示减免天数）
	/// </summary>
	public int daysSinceNarcoticConsumption;
	/// <summary>
	/// 药品缓释天数记录（小于0表示减免天数）
	/// </summary>
	public int daysSinceNarcoticRelief = 999;
	/// <summary>
	/// Marks a narcotic relief counter as inactive. OnSleep only increments the counter while it is
	/// below this value, so it never grows past it, and curing the addiction resets the counter to
	/// it.
	/// </summary>
	public const int NO_NARCOTIC_RELIEF = 999;


	/// <summary>
	/// 赛尔蒂娜计算天数
	/// </summary>
	public int daysSinceSentinelInjection;
	/// <summary>
	/// 伤痕堆积
	/// </summary>
	public int sentinelPool;
	/// <summary>
	/// Thresholds for daysSinceSentinelInjection. From day 6 a warning is logged. From day 7, 10
	/// and 14 each night adds 1, 2 or 3 to sentinelPool. A pool of 10 or 15 selects harsher log
	/// text, and a pool of 20 ends the game.
	/// </summary>
	public const int SENTINEL_WARNING_DAY = 6;
	public const int SENTINEL_OVERDUE_DAY = 7;
	public const int SENTINEL_SEVERE_DAY = 10;
	public const int SENTINEL_CRITICAL_DAY = 14;
	public const int SENTINEL_ADVANCED_POOL = 10;
	public const int SENTINEL_FINAL_POOL = 15;
	public const int SENTINEL_DEATH_POOL = 20;

	/// <summary>
	/// Values daysSinceSentinelInjection is set to by each injector condition. The counterfeit
	/// value is a random draw with 3 as the lower argument and 5 as the upper.
	/// </summary>
	public const int IMMUNIVAX_REGULAR_RESET = 0;
	public const int IMMUNIVAX_EXPIRED_RESET = 3;
	public const int IMMUNIVAX_COUNTERFEIT_RESET = 3;

	/// <summary>
	/// 伤势
	/// </summary>
	public int woundState;
	/// <summary>
	/// 表示玩家是否刚刚受伤（夜晚结算时判定严重伤势是否存活）
	/// </summary>
	public bool isWoundedFresh;
	/// <summary>
	/// 伤势是否稳定（是否会转化为终生残疾）
	/// </summary>
	public bool isWoundStable = true;
	/// <summary>
	/// 是否严重残废（5不会，6开始严重残废）
	/// </summary>
	public const int SERIOUS_WOUND_THRESHOLD = 5;
	public bool wentToAfterhoursLastNight;

	/// <summary>
	/// Base luck only. GetLuck adds the lottery and liquid luck bonuses on top of it.
	/// </summary>
	public int luck;
	public int liquidLuckDaysLeft;


	/// <summary>
	/// Returns 0 when there is no store or health data. Otherwise it adds the bonuses to base luck,
	/// so luck 5 with a carried bonus of 2 and an active liquid bonus of 3 gives 10.
	/// </summary>
	public static int GetLuck()
	{
		HealthData healthData = PlayerStore.Instance?.healthData;
		if (healthData == null)
		{
			return 0;
		}

		return healthData.luck + LotteryHelper.GetCarriedLuckBonus() + LiquidLuckHelper.GetActiveLuckBonus(healthData);
	}

	/// <summary>
	/// Uses the combined luck directly as the roll's chance argument, and negative totals are
	/// passed through unchanged.
	/// </summary>
	public static bool RollLuck()
	{
		return RNG.Roll(GetLuck());
	}

	/// <summary>
	/// Only negative luck can succeed, and its magnitude is rolled. Luck -15 rolls 15, while luck
	/// of zero or more always returns false.
	/// </summary>
	public static bool RollBadLuck()
	{
		int luck = GetLuck();
		if (luck >= 0)
		{
			return false;
		}

		return RNG.Roll(-luck);
	}

	/// <summary>
	/// Uses a strict comparison against 5, so a wound level of 6 or more counts as serious.
	/// </summary>
	public static bool IsSeriouslyWounded()
	{
		return PlayerStore.Instance.healthData.woundState > HealthData.SERIOUS_WOUND_THRESHOLD;
	}

	/// <summary>
	/// Order matters: the fresh flag is cleared first, then the cap is applied, then recovery if
	/// stable, else a chance to worsen or stabilize. At most one change in wound level happens per
	/// night.
	/// </summary>
	public static void HandleNightlyWound()
	{
		//清除刚刚受伤标记
		PlayerStore.Instance.healthData.isWoundedFresh = false;

		//伤势为0，没有生病
		if (PlayerStore.Instance.healthData.woundState == 0)
		{
			PlayerStore.Instance.healthData.isWoundStable = true;
			return;
		}

		//伤势上限为10，超出时若不稳定则强制稳定
		if (PlayerStore.Instance.healthData.woundState > 10)
		{
			// Caps the level at 10. If the wound was unstable it is forced stable, dropped to 9,
			// and the method returns before normal recovery. An already stable wound keeps going
			// and recovers from 10 to 6 the same night.
			PlayerStore.Instance.healthData.woundState = 10;
			if (!PlayerStore.Instance.healthData.isWoundStable)
			{
				PlayerStore.Instance.healthData.isWoundStable = true;
				PlayerStore.Instance.AddNightLog(LocHelper.GetLocalizedMechanic("health_wound_stabilized"), "5c6f46");
				PlayerStore.Instance.healthData.woundState--;
				return;
			}
		}

		//伤势稳定，自然恢复
		if (PlayerStore.Instance.healthData.isWoundStable)
		{
			// The level before healing is kept so a drop across the serious threshold can be
			// detected. For example, 7 goes to 3 and logs regained mobility, 3 goes to 0 (clamped
			// from -1) and logs healed, and 4 goes to 0 and also logs healed.
			int woundStateBefore = PlayerStore.Instance.healthData.woundState;
			PlayerStore.Instance.healthData.woundState -= 4;
			if (PlayerStore.Instance.healthData.woundState < 0)
			{
				PlayerStore.Instance.healthData.woundState = 0;
			}

			if (PlayerStore.Instance.healthData.woundState == 0)
			{
				PlayerStore.Instance.healthData.isWoundStable = true;
				PlayerStore.Instance.AddNightLog(LocHelper.GetLocalizedMechanic("health_wound_healed"), "5c6f46");
			}
			else if (woundStateBefore > HealthData.SERIOUS_WOUND_THRESHOLD &&
					 PlayerStore.Instance.healthData.woundState <= HealthData.SERIOUS_WOUND_THRESHOLD)
			{
				PlayerStore.Instance.AddNightLog(LocHelper.GetLocalizedMechanic("health_wound_mobility_regained"), "5c6f46");
			}
			else
			{
				PlayerStore.Instance.AddNightLog(LocHelper.GetLocalizedMechanic("health_wound_minor_healing"), "5c6f46");
			}

			return;
		}

		//伤势不稳定（加重伤势）
		if (RNG.Roll(10))
		{
			// An unstable wound has a roll of 10 to worsen by one. Reaching exactly 6 logs lost
			// mobility and higher levels log worsening. A worsened wound stays unstable.
			PlayerStore.Instance.healthData.woundState++;
			if (PlayerStore.Instance.healthData.woundState == 6)
			{
				PlayerStore.Instance.AddNightLog(LocHelper.GetLocalizedMechanic("health_wound_major_lost_mobility"), "9c3738");
			}
			else if (PlayerStore.Instance.healthData.woundState > 6)
			{
				PlayerStore.Instance.AddNightLog(LocHelper.GetLocalizedMechanic("health_wound_major_worsened"), "9c3738");
			}
			else
			{
				PlayerStore.Instance.AddNightLog(LocHelper.GetLocalizedMechanic("health_wound_minor_worsened"), "9c3738");
			}


		}
		//伤势不稳定（伤势稳定）
		else
		{
			// Reached only when the worsening roll fails. A roll of 50 then makes the wound
			// stable; if it fails as well, the night changes nothing.
			if (RNG.Roll(50))
			{
				PlayerStore.Instance.healthData.isWoundStable = true;
				PlayerStore.Instance.AddNightLog(LocHelper.GetLocalizedMechanic("health_wound_stabilized"), "5c6f46");
			}
		}



	}
	/// <summary>
	/// Wounds stack, and any new wound makes the whole wound unstable. Two minor wounds from 0 give
	/// 4, which is not serious.
	/// </summary>
	public static void ReceiveMinorWound()
	{
		PlayerStore.Instance.healthData.isWoundedFresh = true;
		PlayerStore.Instance.healthData.woundState += 2;
		PlayerStore.Instance.healthData.isWoundStable = false;
		StoreUIManager.Instance.Notify(LocHelper.GetLocalizedMechanic("health_wound_minor_received"), "sec");
	}

	/// <summary>
	/// Adds 5, so a major wound on an unhurt player gives 5, which is not yet serious, while a
	/// major wound on a level of 1 or more gives 6 or more. Both receive methods show a store
	/// notification rather than a night log entry.
	/// </summary>
	public static void ReceiveMajorWound()
	{
		PlayerStore.Instance.healthData.isWoundedFresh = true;
		PlayerStore.Instance.healthData.woundState += 5;
		PlayerStore.Instance.healthData.isWoundStable = false;
		StoreUIManager.Instance.Notify(LocHelper.GetLocalizedMechanic("health_wound_major_received"), "sec");
	}

	public static bool IsNicotineAddicted()
	{
		// The Is checks each scan the perk list by id and stop at the first match. OnSleep, the
		// withdrawal checks and the penalty refresh call them repeatedly, so each call repeats the
		// scan.
		foreach (var item in PlayerStore.Instance.startingPerks)
		{
			if (item.id.Equals("nicotine_addiction"))
			{
				return true;
			}
		}
		return false;
	}

	public static bool IsAlcoholAddicted()
	{
		foreach (var item in PlayerStore.Instance.startingPerks)
		{
			if (item.id.Equals("alcohol_addiction"))
			{
				return true;
			}
		}
		return false;
	}

	public static bool IsNarcoticAddicted()
	{
		foreach (var item in PlayerStore.Instance.startingPerks)
		{
			if (item.id.Equals("narcotic_addiction"))
			{
				return true;
			}
		}
		return false;
	}

	public static bool IsGamblingAddicted()
	{
		foreach (var item in PlayerStore.Instance.startingPerks)
		{
			if (item.id.Equals("gambling_addiction"))
			{
				return true;
			}
		}
		return false;
	}

	public static bool IsSentinel()
	{
		foreach (var item in PlayerStore.Instance.startingPerks)
		{
			if (item.id.Equals("sentinel"))
			{
				return true;
			}
		}
		return false;
	}

	public static bool CanRead()
	{
		// Simply the inverse of the illiterate perk check.
		return !StartingPerk.IsIlliterate();
	}

	public void InitStartingAddictionWithdrawal()
	{
		// Starting each present addiction's counter at 3 makes its withdrawal check true from the
		// first day. The perks must already be assigned before this is called.
		if (IsNicotineAddicted())
		{
			this.daysSinceNicotineConsumption = ADDICTION_DEBUFF_DAY;
		}
		if (IsAlcoholAddicted())
		{
			this.daysSinceAlcoholConsumption = ADDICTION_DEBUFF_DAY;
		}
		if (IsNarcoticAddicted())
		{
			this.daysSinceNarcoticConsumption = ADDICTION_DEBUFF_DAY;
		}
	}

	/// <summary>
	/// The wound and liquid luck updates run before the addiction, sentinel and lottery steps, so
	/// their night log entries come first.
	/// </summary>
	public void OnSleep()
	{
		HandleNightlyWound();
		LiquidLuckHelper.OnSleep(this);
		//更新成瘾记录
		if (IsNicotineAddicted())
		{
			// Each night adds one, and 20 means cured, at which point the perk is removed and the
			// counter reset. A counter of 3 is cured after 17 nights. Consuming sets it negative
			// and restarts the climb, so from -4 it takes 7 nights to reach withdrawal at 3 and 24
			// to reach a cure.
			this.daysSinceNicotineConsumption = this.daysSinceNicotineConsumption + 1;
			if (this.daysSinceNicotineConsumption >= ADDICTION_CURE_DAY)
			{
				StartingPerk.RemovePerk("nicotine_addiction");
				this.daysSinceNicotineConsumption = 0;
				PlayerStore.Instance.AddNightLog(LocHelper.GetLocalizedMechanic("health_addiction_overcome_nicotine"), "5c6f46");
			}
			else if (this.HasNicotineDebuff())
			{
				//触发效果
				PlayerStore.Instance.AddNightLog(LocHelper.GetLocalizedMechanic("health_addiction_withdrawal_nicotine"), "cc7755");
			}
		}
		if (IsAlcoholAddicted())
		{
			this.daysSinceAlcoholConsumption = this.daysSinceAlcoholConsumption + 1;
			if (this.daysSinceAlcoholConsumption >= ADDICTION_CURE_DAY)
			{
				StartingPerk.RemovePerk("alcohol_addiction");
				this.daysSinceAlcoholConsumption = 0;
				PlayerStore.Instance.AddNightLog(LocHelper.GetLocalizedMechanic("health_addiction_overcome_alcohol"), "5c6f46");
			}
			else if (this.HasAlcoholDebuff())
			{
				//触发效果
				PlayerStore.Instance.AddNightLog(LocHelper.GetLocalizedMechanic("health_addiction_withdrawal_alcohol"), "cc7755");
			}
		}
		if (IsNarcoticAddicted())
		{
			this.daysSinceNarcoticConsumption = this.daysSinceNarcoticConsumption + 1;
			// The relief counter ages alongside consumption cover, but only while relief is
			// active, that is, below 999.
			if (this.daysSinceNarcoticRelief < HealthData.NO_NARCOTIC_RELIEF)
			{
				this.daysSinceNarcoticRelief = this.daysSinceNarcoticRelief + 1;
			}
			if (this.daysSinceNarcoticConsumption >= ADDICTION_CURE_DAY)
			{
				StartingPerk.RemovePerk("narcotic_addiction");
				this.daysSinceNarcoticConsumption = 0;
				// A cure also clears any remaining relief, so the two narcotic counters start
				// clean if the addiction returns.
				this.daysSinceNarcoticRelief = HealthData.NO_NARCOTIC_RELIEF;
				PlayerStore.Instance.AddNightLog(LocHelper.GetLocalizedMechanic("health_addiction_overcome_narcotic"), "5c6f46");
			}
			else if (this.HasNarcoticDebuff())
			{
				//触发效果
				PlayerStore.Instance.AddNightLog(LocHelper.GetLocalizedMechanic("health_addiction_withdrawal_narcotic"), "cc7755");
			}
		}
		//更新赛尔蒂娜伤疤
		if (IsSentinel())
		{
			// Trace with no injection from 0: nights 7 to 9 add 1 each for a pool of 3, nights 10
			// to 13 add 2 each for 11, and nights 14 and 15 add 3 each for 17. Night 16 brings the
			// pool to 20, which ends the game.
			this.daysSinceSentinelInjection = this.daysSinceSentinelInjection + 1;
			//伤害计算
			if (this.daysSinceSentinelInjection >= SENTINEL_CRITICAL_DAY)
			{
				PlayerStore.Instance.AddNightLog(LocHelper.GetLocalizedMechanic("health_sentinel_critical"), "9c3738");
				this.sentinelPool = this.sentinelPool + 3;
			}
			else if (this.daysSinceSentinelInjection >= SENTINEL_SEVERE_DAY)
			{
				PlayerStore.Instance.AddNightLog(LocHelper.GetLocalizedMechanic("health_sentinel_severe"), "9c3738");
				this.sentinelPool = this.sentinelPool + 2;
			}
			else if (this.daysSinceSentinelInjection >= SENTINEL_OVERDUE_DAY)
			{
				PlayerStore.Instance.AddNightLog(LocHelper.GetLocalizedMechanic("health_sentinel_moderate"), "9c3738");
				this.sentinelPool = this.sentinelPool + 1;
			}
			else if (this.daysSinceSentinelInjection >= SENTINEL_WARNING_DAY)
			{
				//导致玩家认为下一晚上上会产生更重的伤疤
				PlayerStore.Instance.AddNightLog(LocHelper.GetLocalizedMechanic("health_sentinel_mild"), "cc7755");
			}

			// Death is checked after tonight's damage is added, and the damage log is written only
			// if the player survives.
			if (this.sentinelPool >= SENTINEL_DEATH_POOL)
			{
				PlayerStore.Instance.ExecuteGameOver("sentinel");
			}
			else
			{
				AddSentinelDamageLog();
			}
		}

		// Runs the lottery draw on days whose counter leaves remainder 5 when divided by 7, which
		// is once every seven days.
		if (LotteryHelper.IsLotteryUnlocked() && StoreStation.Instance.dayCounter % 7 == 5)
		{
			LotteryHelper.OnDrawWiningNumber();
		}
	}

	private void AddSentinelDamageLog()
	{
		// A player with no damage gets no entry, even when overdue, because the tier messages
		// above already covered tonight.
		if (sentinelPool <= 0)
		{
			return;
		}

		// The lethal warning shows whenever the next overdue night would reach 20, even right
		// after an injection. A pool of 19 with the counter at 0 still warns, because 19 plus 1
		// reaches 20.
		if (sentinelPool + NextOverdueDamage() >= SENTINEL_DEATH_POOL)
		{
			PlayerStore.Instance.AddNightLog(LocHelper.GetLocalizedMechanicOrDefault(
				"health_sentinel_collapse_lethal",
				"Your body cannot take another missed injection. One more late injection will kill you."),
				"9c3738");
			return;
		}

		// Apart from the lethal case, lasting damage is only reported once the counter reaches the
		// warning day.
		if (daysSinceSentinelInjection < SENTINEL_WARNING_DAY)
		{
			return;
		}

		if (sentinelPool >= SENTINEL_FINAL_POOL)
		{
			PlayerStore.Instance.AddNightLog(LocHelper.GetLocalizedMechanic("health_sentinel_collapse_final"), "9c3738");
		}
		else if (sentinelPool >= SENTINEL_ADVANCED_POOL)
		{
			PlayerStore.Instance.AddNightLog(LocHelper.GetLocalizedMechanic("health_sentinel_collapse_advanced"), "cc7755");
		}
		else
		{
			PlayerStore.Instance.AddNightLog(LocHelper.GetLocalizedMechanicOrDefault(
				"health_sentinel_collapse_light",
				"Your body carries some lasting damage from the disorder. It is not dangerous yet, but it will not go away."),
				"cc7755");
		}
	}

	/// <summary>
	/// Predicts the damage of the next night that would cost anything, which is never before day 7.
	/// A counter of 3 gives day 7 and damage 1, 9 gives day 10 and damage 2, and 13 gives day 14
	/// and damage 3.
	/// </summary>
	private int NextOverdueDamage()
	{
		int nextOverdueDay = UnityEngine.Mathf.Max(daysSinceSentinelInjection + 1, SENTINEL_OVERDUE_DAY);
		if (nextOverdueDay >= SENTINEL_CRITICAL_DAY)
		{
			return 3;
		}
		if (nextOverdueDay >= SENTINEL_SEVERE_DAY)
		{
			return 2;
		}
		return 1;
	}

	public void ConsumeNicotine(int value)
	{
		StoreUIManager.Instance.Notify(LocHelper.GetLocalizedMechanic("health_addiction_suppressed"), "default");
		// Assigns directly, so it replaces any cover left. Narcotic cover instead keeps the longer
		// of the old and new values.
		this.daysSinceNicotineConsumption = -value;
		this.RefreshAddictionPenaltyFeatures();
	}

	public void ConsumeAlcohol(int value)
	{
		StoreUIManager.Instance.Notify(LocHelper.GetLocalizedMechanic("health_addiction_suppressed"), "default");
		this.daysSinceAlcoholConsumption = -value;
		this.RefreshAddictionPenaltyFeatures();
	}

	public void ConsumeNarcotic(int value)
	{
		StoreUIManager.Instance.Notify(LocHelper.GetLocalizedMechanic("health_addiction_suppressed"), "default");
		this.SetNarcoticCover(value);
	}

	public void ConsumeNarcotic(GameItem item)
	{
		// The NARCOTIC_VALUE tag supplies the base cover days. Items without purity data use it
		// unchanged.
		int baseValue = item.GetTagReadonly("NARCOTIC_VALUE").GetInt();
		if (!ChemicalProductHelper.HasChemicalPurity(item))
		{
			ConsumeNarcotic(baseValue);
			return;
		}

		double purity = ChemicalProductHelper.GetPurity(item);
		// Purity below 30 only shows a notification. The counter is not touched and no penalty
		// refresh happens.
		if (purity < 30)
		{
			StoreUIManager.Instance.Notify(LocHelper.GetLocalizedMechanic("health_addiction_suppressed_none"), "default");
			return;
		}

		int purityBonus = GetNarcoticPurityBonus(purity);

		if (purityBonus > 0)
		{
			StoreUIManager.Instance.Notify(LocHelper.GetLocalizedMechanic("health_addiction_suppressed_strong"), "default");
		}
		else if (purityBonus < 0)
		{
			StoreUIManager.Instance.Notify(LocHelper.GetLocalizedMechanic("health_addiction_suppressed_weak"), "default");
		}
		else
		{
			StoreUIManager.Instance.Notify(LocHelper.GetLocalizedMechanic("health_addiction_suppressed"), "default");
		}

		// Example: base 5 at purity 92 gets a bonus of 2, so the cover is 7 and the counter
		// becomes at most -7.
		this.SetNarcoticCover(baseValue + purityBonus);
	}

	/// <summary>
	/// Bonus table: 99 or more gives +3, 90 gives +2, 80 gives +1, 60 gives 0, 45 gives -1, and
	/// anything lower gives -2. Callers have already rejected purity below 30. A small base value
	/// plus a negative bonus can give a cover of zero or less.
	/// </summary>
	private static int GetNarcoticPurityBonus(double purity)
	{

		if (purity >= 99)
		{
			return 3;
		}
		if (purity >= 90)
		{
			return 2;
		}
		if (purity >= 80)
		{
			return 1;
		}
		if (purity >= 60)
		{
			return 0;
		}
		if (purity >= 45)
		{
			return -1;
		}
		return -2;
	}



	public void ConsumeNarcoticRelief(int cover)
	{
		StoreUIManager.Instance.Notify(LocHelper.GetLocalizedMechanic("health_addiction_suppressed"), "default");
		this.SetNarcoticRelief(cover);
	}

	/// <summary>
	/// Same purity handling as the narcotic item path, but the cover comes from the caller and is
	/// applied to the relief counter instead of the consumption counter.
	/// </summary>
	public void ConsumeNarcoticRelief(GameItem item, int cover)
	{
		if (!ChemicalProductHelper.HasChemicalPurity(item))
		{
			ConsumeNarcoticRelief(cover);
			return;
		}

		double purity = ChemicalProductHelper.GetPurity(item);
		if (purity < 30)
		{
			StoreUIManager.Instance.Notify(LocHelper.GetLocalizedMechanic("health_addiction_suppressed_none"), "default");
			return;
		}

		int purityBonus = GetNarcoticPurityBonus(purity);
		if (purityBonus > 0)
		{
			StoreUIManager.Instance.Notify(LocHelper.GetLocalizedMechanic("health_addiction_suppressed_strong"), "default");
		}
		else if (purityBonus < 0)
		{
			StoreUIManager.Instance.Notify(LocHelper.GetLocalizedMechanic("health_addiction_suppressed_weak"), "default");
		}
		else
		{
			StoreUIManager.Instance.Notify(LocHelper.GetLocalizedMechanic("health_addiction_suppressed"), "default");
		}

		this.SetNarcoticRelief(cover + purityBonus);
	}

	private void SetNarcoticRelief(int cover)
	{
		// Keeps whichever cover lasts longer. With a current value of -2 and a cover of 5 the
		// result is -5, while a current -8 stays -8. An inactive 999 always becomes -cover.
		this.daysSinceNarcoticRelief = UnityEngine.Mathf.Min(this.daysSinceNarcoticRelief, -cover);
		this.RefreshAddictionPenaltyFeatures();
	}

	private void SetNarcoticCover(int cover)
	{
		this.daysSinceNarcoticConsumption = UnityEngine.Mathf.Min(this.daysSinceNarcoticConsumption, -cover);
		this.RefreshAddictionPenaltyFeatures();
	}

	public void RefreshAddictionPenaltyFeatures()
	{
		// Without a current client nothing is re-tagged, so items keep whatever penalty features
		// they already had.
		if (PlayerStore.Instance.currentClientInstance == null) return;
		StoreClient.ClientIntent intent = PlayerStore.Instance.currentClientInstance.GetClientBlueprint().clientIntent;
		RefreshAddictionPenaltyFeatures(EmporiumEntry.Instance.frontInvinvElement.childItems, intent);
		RefreshAddictionPenaltyFeatures(EmporiumEntry.Instance.backInvinvElement.childItems, intent);
	}

	private void RefreshAddictionPenaltyFeatures(List<GameItem> items, StoreClient.ClientIntent intent)
	{
		// Both features are removed before any is added, so repeated calls never stack them. Only
		// gambling addiction leaves the total penalty at 0, so no features are added in that case.
		bool active = HasAnyAddiction() && GetTotalAddictionPenalty() != 0;
		foreach (GameItem item in items)
		{
			item.RemoveItemFeatureByID("addictionBuyPenalty");
			item.RemoveItemFeatureByID("addictionSellPenalty");
			if (!active)
			{
				continue;
			}

			// Unowned items get the buy penalty when the client sells, and owned items get the
			// sell penalty when the client buys. With SELLNBUY an item gets whichever penalty
			// matches its ownership.
			if (!GeneralHelper.IsItemOwned(item) &&
				(intent == StoreClient.ClientIntent.SELL || intent == StoreClient.ClientIntent.SELLNBUY))
			{
				item.AddItemFeature(ItemFeatureList.AddictionBuyPenalty());
			}

			if (GeneralHelper.IsItemOwned(item) &&
				(intent == StoreClient.ClientIntent.BUY || intent == StoreClient.ClientIntent.SELLNBUY))
			{
				item.AddItemFeature(ItemFeatureList.AddictionSellPenalty());
			}
		}
	}

	public void ConsumeImmunivax(GameItem gameItem)
	{
		// Only items carrying the genuine injector category feature have any effect; otherwise
		// nothing happens and no message is shown.
		ItemFeature injectorFeature = gameItem.FindItemFeatureByID("CATEGORY_GENUINE_INJECTOR");
		if (injectorFeature == null)
		{
			return;
		}

		ItemCondition condition = injectorFeature.realCondition;
		var feelText = "";
		// The feel text is chosen from the counter before it is reset. A counter of 11 reads much
		// better, 8 reads better, 2 to 6 reads slightly better, and 0 or 1 reads no change.
		if (this.daysSinceSentinelInjection >= SENTINEL_SEVERE_DAY)
		{
			feelText = LocHelper.GetLocalizedMechanic("health_immunivax_feel_much_better");
		}
		else if (this.daysSinceSentinelInjection >= SENTINEL_OVERDUE_DAY)
		{
			feelText = LocHelper.GetLocalizedMechanic("health_immunivax_feel_better");
		}
		else if (this.daysSinceSentinelInjection >= 2)
		{
			feelText = LocHelper.GetLocalizedMechanic("health_immunivax_feel_slightly");
		}
		else
		{
			feelText = LocHelper.GetLocalizedMechanic("health_immunivax_feel_none");
		}

		// Every condition leaves sentinelPool untouched, so past damage is permanent. An expired
		// injector restarts at 3, so the warning day comes after 3 nights instead of 6. An unknown
		// condition leaves the counter unchanged and shows only the feel text.
		string injectorText;
		if (condition.identifier.Equals("genuineInjector"))
		{
			this.daysSinceSentinelInjection = IMMUNIVAX_REGULAR_RESET;
			injectorText = LocHelper.GetLocalizedMechanic("health_immunivax_smooth");
		}
		else if (condition.identifier.Equals("expiredInjector"))
		{
			this.daysSinceSentinelInjection = IMMUNIVAX_EXPIRED_RESET;
			injectorText = LocHelper.GetLocalizedMechanic("health_immunivax_mostly_smooth");
		}
		else if (condition.identifier.Equals("counterfeitInjector"))
		{
			this.daysSinceSentinelInjection = RNG.GetRandomInt(IMMUNIVAX_COUNTERFEIT_RESET, 5);
			injectorText = LocHelper.GetLocalizedMechanic("health_immunivax_off");
		}
		else
		{
			injectorText = "";
		}

		var message = injectorText + feelText;
		StoreUIManager.Instance.Notify(message, "default");
	}

	/// <summary>
	/// 是否出现戒断症状
	/// </summary>
	/// <returns></returns>
	public bool HasNicotineDebuff()
	{
		// Withdrawal starts at 3 days. Zero to two, and any negative cover, mean no symptoms.
		return IsNicotineAddicted() && this.daysSinceNicotineConsumption >= ADDICTION_DEBUFF_DAY;
	}

	public bool HasAlcoholDebuff()
	{
		return IsAlcoholAddicted() && this.daysSinceAlcoholConsumption >= ADDICTION_DEBUFF_DAY;
	}

	public bool HasNarcoticDebuff()
	{
		// Either kind of cover is enough to suppress narcotic withdrawal. A consumption counter of
		// 5 with relief at -2 gives -2, so there are no symptoms. Relief at 999 never affects the
		// result.
		return IsNarcoticAddicted() && UnityEngine.Mathf.Min(this.daysSinceNarcoticConsumption, this.daysSinceNarcoticRelief) >= ADDICTION_DEBUFF_DAY;
	}

	public static bool CanUseSynaprest()
	{
		// Gambling addiction also counts here, unlike in the penalty total.
		return HasAnyAddiction();
	}
	public static bool CanUseImmunivax()
	{
		return IsSentinel();
	}
	public static bool HasAnyAddiction()
	{
		return (IsNicotineAddicted() || IsAlcoholAddicted() || IsNarcoticAddicted() || IsGamblingAddicted());
	}

	public static bool CanUseAlcohol()
	{
		return IsAlcoholAddicted();
	}

	public static bool CanUseNarcotic()
	{
		return IsNarcoticAddicted();
	}

	public static bool CanUseNicotine()
	{
		return IsNicotineAddicted();
	}

	public List<string> GetAddictions()
	{
		// Ids are added in a fixed order, with nicotine first and gambling last.
		var list = new List<string>();
		if (IsNicotineAddicted())
		{
			list.Add("nicotine_addiction");
		}
		if (IsAlcoholAddicted())
		{
			list.Add("alcohol_addiction");
		}
		if (IsNarcoticAddicted())
		{
			list.Add("narcotic_addiction");
		}
		if (IsGamblingAddicted())
		{
			list.Add("gambling_addiction");
		}
		return list;
	}

	public void RemoveOneRandomAddiction()
	{
		var list = GetAddictions();
		if (list.Count > 0)
		{
			// Unity's integer Range excludes the upper bound, so every listed addiction has an
			// equal chance. The notification needs a perk definition, but removal and refresh
			// happen either way. The counter is left as it was, and OnSleep skips it once the perk
			// is gone.
			var id = list[UnityEngine.Random.Range(0, list.Count)];
			if (StartingPerk.GetPerkById(id) != null)
			{
				StoreUIManager.Instance.Notify(LocHelper.GetLocalizedMechanic("health_addiction_cured", StartingPerk.GetPerkById(id).GetLocalizedDisplayName()), "default");
			}
			StartingPerk.RemovePerk(id);
			this.RefreshAddictionPenaltyFeatures();
		}
	}
	public int GetTotalAddictionPenalty()
	{
		// Each active withdrawal adds 8, up to 24. Gambling adds nothing, which is why a gambler
		// with no other withdrawal gets no trade penalty features.
		int result = 0;
		if (this.HasAlcoholDebuff())
		{
			result += 8;
		}
		if (this.HasNarcoticDebuff())
		{
			result += 8;
		}
		if (this.HasNicotineDebuff())
		{
			result += 8;
		}
		return result;
	}

	public void OnHealingItemUsed()
	{
		// Only clears the fresh wound flag. The wound level and stability stay as they were.
		this.isWoundedFresh = false;
	}
}
