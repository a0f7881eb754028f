/*
 * A hero that moves two cells orthogonally or one diagonally and attacks an enemy one or two
 * orthogonal cells away.
 */
using System.Collections.Generic;
using System.Linq;
using Gamelogic.Grids;

public class Cavalry : Attacker {

	private static readonly RectPoint[] twoSteps = RectPoint.MainDirections.Select(d => d + d).ToArray();

	public override List<RectPoint> GetMoves() {
		return AndStay(Steps(twoSteps.Concat(RectPoint.DiagonalDirections), true));
	}

	public override List<RectPoint> GetPointsToAttack() {
		return Steps(RectPoint.MainDirections.Concat(twoSteps), false).Where(HoldsEnemy).ToList();
	}

	// Both cells of the line towards the target.
	public override List<RectPoint> GetPointsToDamage(RectPoint target) {
		// From (3,3) against (3,5) or (3,4), dir is (0,1), so (3,4) and (3,5) are both damaged.
		var dir = DirectionTo(target);
		return new List<RectPoint> { point + dir, point + dir + dir };
	}
}
