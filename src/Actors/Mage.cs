/*
 * A hero that moves to a free cell within two king steps, or stays, and attacks enemies exactly
 * two away.
 */
using System.Collections.Generic;
using System.Linq;
using Gamelogic.Grids;

public class Mage : Attacker {

	public override List<RectPoint> GetMoves() {
		return AndStay(Within(2).Where(p => !HoldsUnit(p)).ToList());
	}

	public override List<RectPoint> GetPointsToAttack() {
		// Only distance 2 counts, so (x+2, y+1) qualifies while adjacent cells do not.
		return Within(2).Where(p => Distance(p, point) == 2 && HoldsEnemy(p)).ToList();
	}

	// The target and its orthogonal neighbours.
	public override List<RectPoint> GetPointsToDamage(RectPoint target) {
		return RectPoint.MainDirections.Select(d => target + d).Prepend(target).ToList();
	}
}
