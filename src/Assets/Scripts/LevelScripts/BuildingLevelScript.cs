/*
 * Declares a LevelScript subclass that adds no members of its own.
 */
using UnityEngine;

public class BuildingLevelScript : LevelScript
{
}
