using System.Collections.Generic;
using System.Linq;
using Gamelogic.Grids;

public class Weaver : Attacker {

	public override List<RectPoint> GetMoves() {
		return AndStay(Line(RectPoint.DiagonalDirections, 2, false));
	}

	// The first unit along each orthogonal line of three, if it is an enemy.
	public override List<RectPoint> GetPointsToAttack() {
		return Line(RectPoint.MainDirections, 3, true).Where(HoldsEnemy).ToList();
	}
}
