/*
 * A hero that steps to any free neighbour or stays put, and whose attack on an adjacent enemy
 * damages all eight surrounding cells.
 */
using System.Collections.Generic;
using System.Linq;
using Gamelogic.Grids;

public class Barbarian : Attacker {

	public override List<RectPoint> GetMoves() {
		return AndStay(Steps(all8, true));
	}

	public override List<RectPoint> GetPointsToAttack() {
		return Steps(all8, false).Where(HoldsEnemy).ToList();
	}

	// All eight cells around it.
	public override List<RectPoint> GetPointsToDamage(RectPoint target) {
		return Steps(all8, false);
	}
}
