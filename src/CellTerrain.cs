/*
 * Base behaviour for an object placed on a board cell.
 */
using UnityEngine;

public class CellTerrain : MonoBehaviour {

	public StoneShiftCell cell;
}
