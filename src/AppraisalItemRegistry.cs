/*
 * Keeps the registry of appraisal item types. Each type pairs an id with a random-item factory, a
 * type test, a correct-value function, an unlock rank and a guide item id. The list starts with
 * three built-in entries the first time it is read, and Register and RemoveAll can then extend or
 * trim it. Rank queries filter the list by unlockRank. The blocking methods combine that filter
 * with the player's appraisalBlacklist, so the settings window and the offered pool agree on which
 * types may appear at a given rank.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class AppraisalItemRegistry
{
	public const string HAND = "hand";

	public const string RIBWICH = "ribwich";

	public const string PLASMA_FUEL = "plasma_fuel";

	private static List<AppraisalItemType> types;

	/// <summary>
	/// Built lazily on first read. Every method, Register included, goes through this property, so
	/// registering before any query still keeps the three built-in entries.
	/// </summary>
	private static List<AppraisalItemType> Types => types ?? (types = CreateVanilla());

	private static List<AppraisalItemType> CreateVanilla()
	{
		return new List<AppraisalItemType>
		{
			new AppraisalItemType
			{
				id = "hand",
				itemId = "hand",
				unlockRank = 0,
				createRandom = PreBuiltItemHelper.CreateHandRandom,
				isType = (GameItem item) => item.IsTag("HAND_TAG"),
				getCorrectValue = AppHandHelper.GetCorrectValue,
				guideItemId = "hand_guide"
			},
			new AppraisalItemType
			{
				id = "ribwich",
				itemId = "ribwich",
				unlockRank = 1,
				createRandom = PreBuiltItemHelper.CreateRibwichRandom,
				isType = (GameItem item) => item.IsTag("RIBWICH_TAG"),
				getCorrectValue = RibwichHelper.GetCorrectValue,
				guideItemId = "ribwich_guide"
			},
			new AppraisalItemType
			{
				id = "plasma_fuel",
				itemId = "plasma_fuel",
				unlockRank = 2,
				createRandom = () => PreBuiltItemHelper.CreatePlasmaRandom(300),
				isType = (GameItem item) => item.IsTag("PLASMA_CELL_TAG"),
				getCorrectValue = PlasmaHelper.GetCorrectValue,
				guideItemId = "fuel_guide"
			}
		};
	}

	public static IReadOnlyList<AppraisalItemType> GetAll()
	{
		return Types;
	}

	public static AppraisalItemType Get(string id)
	{
		return Types.FirstOrDefault((AppraisalItemType t) => t.id == id);
	}

	public static AppraisalItemType Find(GameItem item)
	{
		// List order decides when several types match an item. The result is null when none match.
		return Types.FirstOrDefault((AppraisalItemType t) => t.Matches(item));
	}

	public static void Register(AppraisalItemType type)
	{
		// Invalid input is logged and ignored rather than thrown. isType and guideItemId are not
		// required here.
		if (type == null || string.IsNullOrEmpty(type.id) || type.createRandom == null || type.getCorrectValue == null)
		{
			Debug.LogError("[AppraisalItemRegistry] An appraisal item needs an id, a createRandom and a getCorrectValue");
			return;
		}
		// Clamped to 0–3 so that no type needs a rank the player cannot reach.
		type.unlockRank = Mathf.Clamp(type.unlockRank, 0, 3);
		// Removing any entry with the same id first turns a repeat registration into a
		// replacement, and the new entry moves to the end of the list.
		Types.RemoveAll((AppraisalItemType t) => t.id == type.id);
		Types.Add(type);
	}

	public static int RemoveAll(string source)
	{
		return Types.RemoveAll((AppraisalItemType t) => t.source == source);
	}

	public static AppraisalItemType GetLowestRankType()
	{
		return Types.OrderBy((AppraisalItemType t) => t.unlockRank).FirstOrDefault();
	}

	public static List<AppraisalItemType> GetUnlocked(int rank)
	{
		return Types.Where((AppraisalItemType t) => t.unlockRank <= rank).ToList();
	}

	public static List<AppraisalItemType> GetUnlockedAt(int rank)
	{
		return Types.Where((AppraisalItemType t) => t.unlockRank == rank).ToList();
	}

	/// <summary>
	/// Returns the highest unlockRank among the types unlocked at this rank, or 0 when none are.
	/// </summary>
	public static int GetNewestUnlockRank(int rank)
	{
		List<AppraisalItemType> unlocked = GetUnlocked(rank);
		if (unlocked.Count == 0)
		{
			return 0;
		}
		return unlocked.Max((AppraisalItemType t) => t.unlockRank);
	}

	/// <summary>
	/// A type can be blocked only after it is unlocked. Below rank 3 it must also be older than the
	/// newest unlock. For example, at rank 2 with unlock ranks 0, 1 and 2, the rank-2 type returns
	/// false and the others return true.
	/// </summary>
	public static bool CanBlock(AppraisalItemType type, int rank)
	{
		if (type.unlockRank > rank)
		{
			return false;
		}
		if (rank >= 3)
		{
			return true;
		}
		return type.unlockRank < GetNewestUnlockRank(rank);
	}

	public static bool IsBlocked(AppraisalItemType type, int rank)
	{
		List<string> appraisalBlacklist = PlayerStore.Instance.appraisalBlacklist;
		// A stored id counts only while CanBlock holds, so a blacklisted type that is currently
		// the newest unlock is still offered.
		return appraisalBlacklist != null && appraisalBlacklist.Contains(type.id) && CanBlock(type, rank);
	}

	public static bool IsLastAllowed(AppraisalItemType type, int rank)
	{
		if (IsBlocked(type, rank))
		{
			return false;
		}
		// This type is itself unblocked here, so the count is at least 1, and the method returns
		// true exactly when it is the only allowed type left.
		return GetUnlocked(rank).Count((AppraisalItemType t) => !IsBlocked(t, rank)) <= 1;
	}

	public static List<AppraisalItemType> GetPool(int rank)
	{
		List<AppraisalItemType> unlocked = GetUnlocked(rank);
		List<AppraisalItemType> allowed = unlocked.Where((AppraisalItemType t) => !IsBlocked(t, rank)).ToList();
		// Falls back to every unlocked type when all are blocked, so the pool is empty only when
		// nothing is unlocked at this rank.
		List<AppraisalItemType> result = ((allowed.Count > 0) ? allowed : unlocked);
		return result;
	}
}
