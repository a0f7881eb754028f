using System.Collections.Generic;
using System.Linq;
using Gamelogic.Grids;

/// <summary>
/// Pushes a unit beside it one cell further, if that cell is on the grid and free.
/// </summary>
public class ForceMage : Attacker {

	public override List<RectPoint> GetMoves() {
		return AndStay(Line(RectPoint.MainDirections, 2, false));
	}

	public override bool IsPurple() {
		return true;
	}

	public override List<RectPoint> GetPointsToAttack() {
		return Steps(RectPoint.MainDirections, false).Where(HoldsUnit).ToList();
	}

	public override void Attack(RectPoint target) {
		var beyond = target + DirectionTo(target);
		if(grid.Contains(beyond) && !HoldsUnit(beyond)) {
			grid[target].actor.Move(beyond);
		}
	}
}
