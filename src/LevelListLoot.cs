/*
 * Declares an empty LevelListLoot class with no members.
 */
using UnityEngine;

public class LevelListLoot
{

}
