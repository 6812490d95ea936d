/*
 * Holds the appraiser rank ladder and everything that depends on rank: fee percent per grade,
 * progress per estimate, promotion threshold and cost, customer attraction chance, and each rank's
 * certificate item. Estimate and walkout events feed AddProgress, which fills
 * PlayerStore.appraisalProgress up to the threshold and schedules a promotion day. On or after
 * that day, HandlePromotionClient adds the offer client. Promote or SetRank then change the level,
 * reset progress, swap the owned certificate, and place guide items for newly unlocked types.
 * Certificates open the item window when activated and describe their rank in a tooltip.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class AppraisalRankHelper
{
	/// <summary>
	/// feePercent and progress are indexed by grade minus one, from grade 1 (perfect) to grade 5
	/// (awful). A fee percent of 0 means that grade is refused at this rank.
	/// </summary>
	public class Rank
	{
		public int baseFee;

		public int[] feePercent;

		public float[] progress;

		/// <summary>
		/// Added to progress when a customer walks out, so negative values cost progress.
		/// </summary>
		public float walkoutProgress;

		/// <summary>
		/// Progress needed to become promotion-ready. It is 0 on the top rank, where
		/// GetProgressPercent reports 100.
		/// </summary>
		public float progressToPromote;

		/// <summary>
		/// Multiplier on the player's appraisal join cost, giving the price of promotion to this
		/// rank.
		/// </summary>
		public float costShare;

		public int attractionChance;

		/// <summary>
		/// The identifier GetCertificateRank compares items against to find their rank.
		/// </summary>
		public string certificateId;
	}

	public const int RANK_JUNIOR = 0;

	public const int RANK_APPRAISER = 1;

	public const int RANK_SENIOR = 2;

	public const int RANK_MASTER = 3;

	public const string PROMOTION_CLIENT_ID = "appraisalBoardPromotion";

	public const int PROMOTION_RETRY_DAYS = 7;

	public const int GRADE_PERFECT = 1;

	public const int GRADE_EXCELLENT = 2;

	public const int GRADE_GOOD = 3;

	public const int GRADE_MEDIOCRE = 4;

	public const int GRADE_AWFUL = 5;

	/// <summary>
	/// Indexed by rank 0–3, and every lookup clamps first. The top rank's progress array is all
	/// zeros, so estimates there change nothing.
	/// </summary>
	private static readonly Rank[] Ranks = new Rank[4]
	{
		new Rank
		{
			baseFee = 20,
			feePercent = new int[5] { 15, 12, 10, 8, 5 },
			progress = new float[5] { 10f, 7f, 5f, 4f, 3f },
			walkoutProgress = 0f,
			progressToPromote = 100f,
			costShare = 1f,
			attractionChance = 33,
			certificateId = "cert1"
		},
		new Rank
		{
			baseFee = 40,
			feePercent = new int[5] { 18, 15, 12, 10, 0 },
			progress = new float[5] { 10f, 7f, 5f, 4f, -3f },
			walkoutProgress = -5f,
			progressToPromote = 150f,
			costShare = 1.25f,
			attractionChance = 42,
			certificateId = "cert2"
		},
		new Rank
		{
			baseFee = 60,
			feePercent = new int[5] { 21, 18, 15, 0, 0 },
			progress = new float[5] { 10f, 7f, 5f, -3f, -4f },
			walkoutProgress = -5f,
			progressToPromote = 250f,
			costShare = 1.5f,
			attractionChance = 48,
			certificateId = "cert3"
		},
		new Rank
		{
			baseFee = 100,
			feePercent = new int[5] { 25, 21, 0, 0, 0 },
			progress = new float[5],
			walkoutProgress = 0f,
			progressToPromote = 0f,
			costShare = 1.75f,
			attractionChance = 55,
			certificateId = "cert4"
		}
	};

	public const string APPRAISAL_CUSTOMER_ID = "scavAppraisalRandom";

	public static int GetRank()
	{
		// Clamping keeps a stored level outside 0–3 mapped to a valid rank.
		return Mathf.Clamp(PlayerStore.Instance.appraiserLevel, 0, 3);
	}

	public static Rank GetRankData(int rank)
	{
		return Ranks[Mathf.Clamp(rank, 0, 3)];
	}

	public static Rank Current => GetRankData(GetRank());

	public static string GetRankName(int rank)
	{
		return rank switch
		{
			0 => LocHelper.GetLocalizedMechanic("mech_appraisal_rank_junior"), 
			1 => LocHelper.GetLocalizedMechanic("mech_appraisal_rank_appraiser"), 
			2 => LocHelper.GetLocalizedMechanic("mech_appraisal_rank_senior"), 
			_ => LocHelper.GetLocalizedMechanic("mech_appraisal_rank_master"), 
		};
	}

	public static bool IsGradeAccepted(int grade)
	{
		// A grade is accepted when its fee percent is positive. For example, at rank 2 grades 4
		// and 5 have 0 and are refused.
		return GetFeePercent(GetRank(), grade) > 0;
	}

	private static int GetFeePercent(int rank, int grade)
	{
		// The grade is clamped to 1–5 and then shifted to a zero-based index.
		return GetRankData(rank).feePercent[Mathf.Clamp(grade, 1, 5) - 1];
	}

	public static int GetBaseFee()
	{
		return Current.baseFee;
	}

	public static int GetFeePercent(int grade)
	{
		return GetFeePercent(GetRank(), grade);
	}

	public static int GetBaseAttractionChance()
	{
		return Current.attractionChance;
	}

	public static int GetAttractionChance()
	{
		// Each missed day adds half the base chance, capped at 100. Base 42 with 2 missed days
		// gives 42*4/2 = 84. Integer division truncates, so base 33 with 1 missed day gives 99/2 =
		// 49.
		return Mathf.Min(100, Current.attractionChance * (2 + GetDaysMissed()) / 2);
	}

	public static int GetDaysMissed()
	{
		return PlayerStore.Instance?.storeClientManager?.appraisalDaysMissed ?? 0;
	}

	public static void OnCustomerRolled(List<(string id, int count, string excludeId)> prediction, HashSet<string> spawnedIds)
	{
		// The counter changes only when the appraisal customer was among the predicted entries. If
		// that customer spawned, the counter resets to 0; otherwise it grows by one.
		if (PlayerStore.Instance?.storeClientManager != null && prediction.Exists(((string id, int count, string excludeId) entry) => entry.id == "scavAppraisalRandom"))
		{
			PlayerStore.Instance.storeClientManager.appraisalDaysMissed = (spawnedIds.Contains("scavAppraisalRandom") ? 0 : (GetDaysMissed() + 1));
		}
	}

	public static int GetPromotionCost(int toRank)
	{
		// Rounded to the nearest integer. For example, a join cost of 200 for rank 1 (share 1.25)
		// gives 250.
		return Mathf.RoundToInt((float)PlayerStore.Instance.GetAppraisalJoinCost() * GetRankData(toRank).costShare);
	}

	public static bool CanProgress()
	{
		return GetRank() < 3 && !PlayerStore.Instance.appraisalPromotionDeclined;
	}

	public static float GetThreshold()
	{
		return Current.progressToPromote;
	}

	public static bool IsPromotionReady()
	{
		return CanProgress() && PlayerStore.Instance.appraisalProgress >= (double)GetThreshold();
	}

	public static int GetProgressPercent()
	{
		float threshold = GetThreshold();
		if (threshold <= 0f)
		{
			return 100;
		}
		return Mathf.Clamp(Mathf.FloorToInt((float)PlayerStore.Instance.appraisalProgress * 100f / threshold), 0, 100);
	}

	private static void AddProgress(float raw)
	{
		// Skipped for a zero change, when progression is over, or once already ready. Progress
		// therefore stays at the threshold until promotion.
		if (raw != 0f && CanProgress() && !IsPromotionReady())
		{
			// Gains and losses are scaled by separate difficulty multipliers.
			float change = ((raw > 0f) ? (raw * Difficulty.Rules.appraisalProgressGainMultiplier) : (raw * Difficulty.Rules.appraisalProgressLossMultiplier));
			double threshold = GetThreshold();
			// Kept within 0 and the threshold. For example, threshold 150 with progress 148 and a
			// gain of 7 stores 150.
			PlayerStore.Instance.appraisalProgress = Math.Max(0.0, Math.Min(threshold, PlayerStore.Instance.appraisalProgress + (double)change));
			if (PlayerStore.Instance.appraisalProgress >= threshold)
			{
				// Reaching the threshold schedules the promotion offer for the next day.
				PlayerStore.Instance.appraisalPromotionDay = StoreStation.Instance.dayCounter + 1;
			}
		}
	}

	public static void OnEstimateAccepted(int grade)
	{
		AddProgress(Current.progress[Mathf.Clamp(grade, 1, 5) - 1]);
	}

	public static void OnEstimateRefused(int grade)
	{
		// A refusal can only cost progress. Positive entries become 0, while negative ones still
		// apply, such as -3 for grade 5 at rank 1.
		AddProgress(Mathf.Min(0f, Current.progress[Mathf.Clamp(grade, 1, 5) - 1]));
	}

	public static void OnCustomerWalkout()
	{
		AddProgress(Current.walkoutProgress);
	}

	public static void HandlePromotionClient(StoreClientManager manager)
	{
		if (!PlayerStore.Instance.isAppraisalIntroduced || !IsPromotionReady())
		{
			return;
		}
		int appraisalPromotionDay = PlayerStore.Instance.appraisalPromotionDay;
		// A day of -1 means nothing is scheduled. While still ready, the offer client is added on
		// every call from the scheduled day onward.
		if (appraisalPromotionDay >= 0 && StoreStation.Instance.dayCounter >= appraisalPromotionDay)
		{
			manager.AddClient(StoreClientListAppraisal.CreatePromotionOffer());
		}
	}

	public static void Promote()
	{
		// Resetting progress and clearing the day lets AddProgress count again against the new
		// rank's threshold.
		int newRank = Mathf.Min(3, GetRank() + 1);
		PlayerStore.Instance.appraiserLevel = newRank;
		PlayerStore.Instance.appraisalProgress = 0.0;
		PlayerStore.Instance.appraisalPromotionDay = -1;
		ReplaceCertificate(newRank);
		// Only types whose unlock rank equals the new rank get their guide item, and only when the
		// player has none of that id counted.
		foreach (AppraisalItemType type in AppraisalItemRegistry.GetUnlockedAt(newRank))
		{
			if (!string.IsNullOrEmpty(type.guideItemId) && EmporiumEntry.Instance.GetItemCountById(type.guideItemId) <= 0)
			{
				PlayerStore.Instance.AddDirectSellingItemToTable(type.guideItemId);
			}
		}
	}

	public static bool PromotionUnlocksItems(int toRank)
	{
		return AppraisalItemRegistry.GetUnlockedAt(toRank).Count > 0;
	}

	/// <summary>
	/// Unlike Promote, this also marks appraisal as introduced, clears the declined flag, and
	/// places guide items for every type unlocked at or below the rank.
	/// </summary>
	public static void SetRank(int rank)
	{
		rank = Mathf.Clamp(rank, 0, 3);
		PlayerStore.Instance.isAppraisalIntroduced = true;
		PlayerStore.Instance.appraiserLevel = rank;
		PlayerStore.Instance.appraisalProgress = 0.0;
		PlayerStore.Instance.appraisalPromotionDay = -1;
		PlayerStore.Instance.appraisalPromotionDeclined = false;
		ReplaceCertificate(rank);
		foreach (AppraisalItemType type in AppraisalItemRegistry.GetUnlocked(rank))
		{
			if (!string.IsNullOrEmpty(type.guideItemId) && EmporiumEntry.Instance.GetItemCountById(type.guideItemId) <= 0)
			{
				PlayerStore.Instance.AddDirectSellingItemToTable(type.guideItemId);
			}
		}
	}

	public static void DeclinePromotionForNow()
	{
		// Progress stays at the threshold, so HandlePromotionClient offers again once this later
		// day arrives.
		PlayerStore.Instance.appraisalPromotionDay = StoreStation.Instance.dayCounter + PROMOTION_RETRY_DAYS;
	}

	public static void DeclinePromotionForGood()
	{
		// Makes CanProgress false, which stops progress and offers until SetRank clears the flag.
		PlayerStore.Instance.appraisalPromotionDeclined = true;
		PlayerStore.Instance.appraisalPromotionDay = -1;
	}

	public static void InitCertificate(GameItem item, int rank)
	{
		rank = Mathf.Clamp(rank, 0, 3);
		item.SetSpriteAndShape("Items/items_misc", GetRankData(rank).certificateId);
		// Rank 0 keeps its own flavor text; higher ranks get a shared flavor text after the
		// switch.
		switch (rank)
		{
		case 0:
			item.name = LocHelper.GetLocalizedItem("item_cert1_name");
			item.flavorText = LocHelper.GetLocalizedItem("item_cert1_flavor");
			break;
		case 1:
			item.name = LocHelper.GetLocalizedItem("item_cert2_name");
			break;
		case 2:
			item.name = LocHelper.GetLocalizedItem("item_cert3_name");
			break;
		default:
			item.name = LocHelper.GetLocalizedItem("item_cert4_name");
			break;
		}
		if (rank > 0)
		{
			item.flavorText = LocHelper.GetLocalizedItem("item_appraisal_cert_flavor");
		}
		item.shortDescription = LocHelper.GetLocalizedItem("item_cert1_desc");
		item.unitValue = 0L;
		item.EnableTag("IMPORTANT_TAG", enable: false);
		item.SetGameItemType("DOCUMENT");
		AudioHelper.InitPaperSheet(item);
		// Only an owned certificate can be activated, and activating it opens the appraisal item
		// window.
		item.canActivateSlotItemFunc = (GameItem self, GameInventory inventory, SlotMarker slotMarker) => GeneralHelper.IsItemOwned(self);
		item.mayActivateSlotItemFunc = (GameItem self, GameInventory inventory, SlotMarker slotMarker) => GeneralHelper.IsItemOwned(self);
		item.onActivateSlotItemFunc = delegate
		{
			AppraisalItemsWindow.Open();
		};
	}

	public static int GetCertificateRank(GameItem item)
	{
		if (item == null)
		{
			return -1;
		}
		// Returns -1 for null or for any item that matches no rank's certificateId.
		for (int i = 0; i <= 3; i++)
		{
			if (item.identifier == Ranks[i].certificateId)
			{
				return i;
			}
		}
		return -1;
	}

	public static bool IsCertificate(GameItem item)
	{
		return GetCertificateRank(item) >= 0;
	}

	public static GameItem CreateCertificate(int rank)
	{
		GameItem gameItem = DirectoryMaster.Item(GetRankData(rank).certificateId);
		GeneralHelper.SetItemOwned(gameItem, own: true);
		return gameItem;
	}

	private static List<GameItem> FindOwnedCertificates()
	{
		// Searches the emporium items plus the hireling inventory, then keeps owned certificates
		// only.
		List<GameItem> items = EmporiumEntry.Instance.GetAllItems();
		if (EmporiumEntry.Instance.hirelingInv != null)
		{
			items.AddRange(GraphUtils.FindAllChildrenType<GameItem>(EmporiumEntry.Instance.hirelingInv));
		}
		return items.Where((GameItem item) => IsCertificate(item) && GeneralHelper.IsItemOwned(item)).ToList();
	}

	public static GameItem GetDisplayedCertificate()
	{
		return EmporiumEntry.Instance.showcaseElement.childItems.FirstOrDefault(IsCertificate);
	}

	private static void ReplaceCertificate(int rank)
	{
		List<GameItem> certificates = FindOwnedCertificates();
		// The new certificate goes into the inventory that holds the first old one. It goes to the
		// main inventory instead when there is no old one, or when the old one sits in the
		// trashcan window.
		GraphNodeStorage graphNodeStorage = ((certificates.Count > 0) ? certificates[0].parentInventory : null);
		GraphNodeStorage trashcanWindowNode = ((EmporiumEntry.Instance.trashcan != null && EmporiumEntry.Instance.trashcan.contentWindow != null) ? EmporiumEntry.Instance.trashcan.contentWindow.child : null);
		if (graphNodeStorage == null || graphNodeStorage == trashcanWindowNode)
		{
			graphNodeStorage = EmporiumEntry.Instance.invElement;
		}
		// Every owned certificate found is destroyed before the new one is added, so one
		// certificate remains.
		GameItem item = CreateCertificate(rank);
		foreach (GameItem oldCertificate in certificates)
		{
			oldCertificate.Destroy();
		}
		GraphUtils.EmporiumTryAdd(graphNodeStorage, item);
	}

	public static void ReissueLostCertificate()
	{
		// Reissues at the current rank only after the introduction, and only when no owned
		// certificate is found anywhere searched.
		if (PlayerStore.Instance.isAppraisalIntroduced && FindOwnedCertificates().Count <= 0)
		{
			GraphUtils.EmporiumTryAdd(EmporiumEntry.Instance.invElement, CreateCertificate(GetRank()));
		}
	}

	private static string GradeName(int grade)
	{
		return grade switch
		{
			1 => LocHelper.GetLocalizedMechanic("appraisal_quality_perfect"), 
			2 => LocHelper.GetLocalizedMechanic("appraisal_quality_excellent"), 
			3 => LocHelper.GetLocalizedMechanic("appraisal_quality_good"), 
			4 => LocHelper.GetLocalizedMechanic("appraisal_quality_mediocre"), 
			_ => LocHelper.GetLocalizedMechanic("appraisal_quality_awful"), 
		};
	}

	public static void CreateCertificateTooltip(RichTextBuilder builder, GameItem item)
	{
		if (!IsCertificate(item))
		{
			return;
		}
		int certificateRank = GetCertificateRank(item);
		Rank rankData = GetRankData(certificateRank);
		RenderHandler.ColorPalette color = RenderHandler.ColorPalette.LightCyan;
		builder.AddLine(" ");
		builder.AddLine(LocHelper.GetLocalizedMechanic("mech_appraisal_cert_base_fee", rankData.baseFee), ignoreEmpty: true, color);
		for (int i = 1; i <= 5; i++)
		{
			int feePercent = GetFeePercent(certificateRank, i);
			// Grades with a 0 percent fee are listed as refused and drawn in red.
			string gradeLine = ((feePercent > 0) ? LocHelper.GetLocalizedMechanic("mech_appraisal_cert_grade_fee", GradeName(i), feePercent) : LocHelper.GetLocalizedMechanic("mech_appraisal_cert_grade_refused", GradeName(i)));
			builder.AddLine(LocHelper.BulletLine(gradeLine), ignoreEmpty: true, (feePercent > 0) ? color : RenderHandler.ColorPalette.Red);
		}
		bool isCurrentRank = certificateRank == GetRank();
		// Only the current rank's certificate shows the chance raised by missed days; other ranks
		// show their base chance.
		int chance = (isCurrentRank ? GetAttractionChance() : rankData.attractionChance);
		builder.AddLine(LocHelper.GetLocalizedMechanic("mech_appraisal_cert_chance", chance), ignoreEmpty: true, color);
		// The ramp note appears only while days are being missed and the chance has not reached
		// 100.
		if (isCurrentRank && GetDaysMissed() > 0 && chance < 100)
		{
			builder.AddLine(LocHelper.GetLocalizedMechanicOrDefault("mech_appraisal_cert_chance_ramp", "Rises every day without one, from {0}%", rankData.attractionChance), ignoreEmpty: true, color);
		}
		builder.AddLine(LocHelper.GetLocalizedMechanic("mech_appraisal_cert_qualified"), ignoreEmpty: true, color);
		foreach (AppraisalItemType type in AppraisalItemRegistry.GetUnlocked(certificateRank))
		{
			builder.AddLine(LocHelper.BulletLine(type.GetDisplayName()), ignoreEmpty: true, color);
		}
		if (certificateRank == GetRank())
		{
			// A ready promotion replaces the percentage line. Neither line appears once
			// progression is over.
			if (IsPromotionReady())
			{
				builder.AddLine(LocHelper.GetLocalizedMechanic("mech_appraisal_cert_progress_ready"), ignoreEmpty: true, RenderHandler.ColorPalette.LightGreen);
			}
			else if (CanProgress())
			{
				builder.AddLine(LocHelper.GetLocalizedMechanic("mech_appraisal_cert_progress", GetProgressPercent()), ignoreEmpty: true, RenderHandler.ColorPalette.LightGreen);
			}
			builder.AddLine(LocHelper.GetLocalizedMechanic("mech_appraisal_cert_activate"), ignoreEmpty: true, color);
		}
	}
}
