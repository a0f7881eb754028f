using System.Collections.Generic;
using System.Linq;
using Gamelogic.Grids;

/// <summary>
/// Swaps places with a unit up to two cells away in a straight line.
/// </summary>
public class Reaper : Attacker {

	public override List<RectPoint> GetMoves() {
		return AndStay(Steps(all8, true));
	}

	public override bool IsPurple() {
		return true;
	}

	public override List<RectPoint> GetPointsToAttack() {
		return Steps(all8.Concat(all8.Select(d => d + d)), false).Where(HoldsUnit).ToList();
	}

	public override void Attack(RectPoint target) {
		var other = grid[target].actor;
		var from = point;
		Move(target);
		other.Move(from);
	}
}
