    /// <summary>
    /// Target behaviour that lets an item tagged as a sharp melee weapon target a character item,
    /// appending a "tickles" message to the overlay log when it is used.
    /// </summary>
    public class TestTargetBehaviour : ItemTargetBehaviour
    {
        public override bool? CanTarget(GameItem source, GameItem target)
        {
            if (source.IsTag(MeleeWeaponItemDirectory.MELEE_SHARP_WEAPON_TAG) && target is GameCharacterItem)
            {
                return true;
            }
            // For every other source and target pair, this returns false rather than null.
            return false;
        }

        public override bool? OnTarget(GameItem source, GameItem target)
        {
            OverlayHandler.current.AppendLog(source.GetDisplayName(false) + " tickles " + target.GetDisplayName(false) + "!", true);
            return null;
        }

        /// <summary>
        /// Builds tooltip text such as "Use Knife to tickle Guard" from the two display names.
        /// </summary>
        public override string TargetTooltip(GameItem source, GameItem target)
        {
            return "Use " + source.GetDisplayName(false) + " to tickle " + target.GetDisplayName(false);
        }
    }
