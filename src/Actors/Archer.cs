using System.Collections.Generic;
using Gamelogic.Grids;

public class Archer : Enemy {

	public override List<RectPoint> GetEnemyAttacks() {
		return Line(RectPoint.MainDirections, 3, true);
	}

	// Shoots before any enemy moves, unless a beam killed it first.
	public void FireArrow() {
		if(!dying) {
			KillFirstPlayerUnit();
		}
	}

	public override void AutoMove() {
		MoveRandomly();
	}
}
