using System.Collections.Generic;
using System.Linq;
using Gamelogic.Grids;

public class Beholder : Enemy {

	public override List<RectPoint> GetMoves() {
		return new List<RectPoint>();
	}

	public override List<RectPoint> GetEnemyAttacks() {
		return Line(RectPoint.MainDirections, 8, true);
	}

	// It acts only through its beam, which fires before any enemy moves.
	public override void AutoMove() {
	}

	// Before any enemy moves, kills the first unit of either side in each direction; a Beholder
	// killed by an earlier beam fires nothing.
	public void FireBeam() {
		if(dying) {
			return;
		}
		foreach(var victim in GetEnemyAttacks().Where(HoldsUnit).Select(p => grid[p].actor).ToList()) {
			victim.Kill();
		}
	}
}
