using System.Collections.Generic;
using System.Linq;
using Gamelogic.Grids;

/// <summary>
/// Sends another unit within two cells to its mirror cell through the board's centre.
/// </summary>
public class Wizard : Attacker {

	public override List<RectPoint> GetMoves() {
		return AndStay(Steps(all8, true));
	}

	public override bool IsPurple() {
		return true;
	}

	public override List<RectPoint> GetPointsToAttack() {
		return Within(2).Where(p => HoldsUnit(p) && !HoldsUnit(Mirror(p))).ToList();
	}

	public override List<RectPoint> GetPointsToDamage(RectPoint target) {
		return new List<RectPoint> { Mirror(target) };
	}

	public override void Attack(RectPoint target) {
		grid[target].actor.Move(Mirror(target));
	}

	private RectPoint Mirror(RectPoint p) {
		return new RectPoint(grid.Width - 1 - p.X, grid.Height - 1 - p.Y);
	}
}
