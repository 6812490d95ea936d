/*
 * Declares HumanCreature as a Creature subclass with no members of its own.
 */
using System;
using UnityEngine;
using QFSW.QC;
using RNGNeeds;
using Random = System.Random;
using UnityEngine.EventSystems;
using TMPro;
using UnityEngine.Localization;



public class HumanCreature : Creature
{

}
