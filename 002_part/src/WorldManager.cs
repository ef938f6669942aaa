/*
 * Declares the bit flags a map tile can carry and the stages a tutorial placeable steps through.
 */
using UnityEngine;

[System.Serializable]
[System.FlagsAttribute]
public enum TileFlags : int
{
	None                    = 0x0000,
	NoSpawn                 = 0x0001,
	NoBuild                 = 0x0002,
	OutOfBounds             = 0x0004,
	Road                    = 0x0008,

	/// <summary>
	/// Holds the number of single-bit flags above rather than a flag bit.
	/// </summary>
	NumFlags                = 4
};

public enum TutorialPlaceableStates : int
{
	Idle,
	BuildingCompleted,
	WaitCollectCompleted,
	CollectingCompleted,
	RecipeSelectionCompleted,
	ProducingCompleted
}
