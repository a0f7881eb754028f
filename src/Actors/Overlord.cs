/*
 * Moves and threatens through the all8 direction set, unlike Enemy's orthogonal default.
 */
using System.Collections.Generic;
using Gamelogic.Grids;

public class Overlord : Enemy {

	public override List<RectPoint> GetMoves() {
		return Steps(all8, true);
	}

	public override List<RectPoint> GetEnemyAttacks() {
		return Steps(all8, false);
	}
}
