/*
 * Runs an in-base time cycle for every humanoid on the ship. Each character goes through 40 turns
 * of combat effects, survival updates and turn endings, then the action queue advances once for
 * that character and the character is validated.
 */
using System.Collections.Generic;

public class GCIHelper {

	public const int NUM_TURN_PASSED_ON_CYCLE = 40;

	public static void OnNextInBaseTurn(GameCharacterItem GCI) {
		for (var i = 0; i < NUM_TURN_PASSED_ON_CYCLE; i++) {
			// The death check sits inside the loop, so a character who dies partway through the
			// cycle skips its remaining turns.
			if (GCI.isDead) {
				continue;
			}

			GCI.UpdateCombatEffect();
			Survival.UpdateSurvival(GCI, true);
			GCI.EntityTurnDone();
		}

		ActionQueue.current.Next();

	}

	public static void OnNextInBaseTurnAllGCI() {
		var list = FindAllInBaseGCI();
		for (var i = 0; i < list.Count; i++) {
			var GCI = list[i];
			OnNextInBaseTurn(GCI);
			GCI.Validate();
		}
	}

	public static List<GameCharacterItem> FindAllInBaseGCI() {
		var list = GameMaster.current.shipManager.ship.FindAllChildrenType<GameItem>();
		var _GCI = new List<GameCharacterItem>();
		// The list is walked from the end, so characters come out in reverse order.
		for (var i = list.Count - 1; i >= 0; i--) {
			if (list[i].IsTag("humanoid")) {
				_GCI.Add((GameCharacterItem) list[i]);
			}
		}

		return _GCI;
	}

	public static void BasicFullHeal(GameCharacterItem gci) {
		// Heals only the missing amount, and does nothing when health is already at its maximum.
		var v = gci.maxHealth - gci.health;
		if (v > 0) {
			gci.HealEntity(v);
		}
	}

	public static void Bandage(GameCharacterItem gci) {
		gci.RemoveEffectByID("bleed_light");
		gci.RemoveEffectByID("bleed_heavy");
	}
}
