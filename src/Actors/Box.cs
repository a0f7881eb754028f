using System.Collections.Generic;
using Gamelogic.Grids;

/// <summary>
/// A block on the enemy side: it never moves or threatens.
/// </summary>
public class Box : Enemy {

	public override List<RectPoint> GetMoves() {
		return new List<RectPoint>();
	}

	public override List<RectPoint> GetEnemyAttacks() {
		return new List<RectPoint>();
	}
}
