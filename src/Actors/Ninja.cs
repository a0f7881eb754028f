/*
 * A player attacker that moves by the eight knight-jump offsets, run through Steps and AndStay;
 * its attack damages two cells, the target and one further out along the same direction.
 */
using System.Collections.Generic;
using Gamelogic.Grids;

public class Ninja : Attacker {

	private static readonly RectPoint[] knightJumps = {
		new RectPoint(1, 2), new RectPoint(2, 1), new RectPoint(2, -1), new RectPoint(1, -2),
		new RectPoint(-1, -2), new RectPoint(-2, -1), new RectPoint(-2, 1), new RectPoint(-1, 2)
	};

	public override List<RectPoint> GetMoves() {
		return AndStay(Steps(knightJumps, true));
	}

	// The target and the next cell beyond it.
	public override List<RectPoint> GetPointsToDamage(RectPoint target) {
		return new List<RectPoint> { target, target + DirectionTo(target) };
	}
}
