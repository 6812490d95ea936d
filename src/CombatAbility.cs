/*
 * Contract for a combat ability entry: display name and short description, an accuracy bonus, a
 * list of effects, an overwatch flag, a primary target and an always-accurate check. It also holds
 * shared string keys and an accuracy constant.
 */
using System.Collections.Generic;
using UnityEngine;

public interface CombatAbility : DirectoryEntry
{
    string name { get; set; }
    string shortDescription { get; set; }
    int bonusAccuracy { get; set; }
    List<CombatAbilityEffect> effects { get; set; }
    bool triggerOverwatch { get; set; }
    CombatAbilityEffect.TargetType GetPrimaryTarget();
    bool IsAlwaysAccurate();

    const string ACTION_FREE_MODE = "action_free_mode";

    /// <summary>
    /// This value is lowercase, unlike the uppercase proficiency keys below, so an ordinal string
    /// comparison never matches it against any of them.
    /// </summary>
    const string NONE_PROFICIENCY = "none";

    /// <summary>
    /// Each proficiency key has a twin equal to the base key plus the _CURRENT constant. For
    /// example, MEDICAL_PROFICIENCY + _CURRENT gives MEDICAL_PROFICIENCY_CURRENT.
    /// </summary>
    const string MEDICAL_PROFICIENCY = "MEDICAL_PROFICIENCY";
    const string MEDICAL_PROFICIENCY_CURRENT = "MEDICAL_PROFICIENCY_CURRENT";

    const string TECHNICAL_PROFICIENCY = "TECHNICAL_PROFICIENCY";
    const string TECHNICAL_PROFICIENCY_CURRENT = "TECHNICAL_PROFICIENCY_CURRENT";

    const string TACTICAL_PROFICIENCY = "TACTICAL_PROFICIENCY";
    const string TACTICAL_PROFICIENCY_CURRENT = "TACTICAL_PROFICIENCY_CURRENT";

    const string GHETTO_PROFICIENCY = "GHETTO_PROFICIENCY";
    const string GHETTO_PROFICIENCY_CURRENT = "GHETTO_PROFICIENCY_CURRENT";

    const string PROFICIENCY = "proficiency";
    const string _CURRENT = "_CURRENT";

    const int ALWAYSACCURATE = 1000;
}
