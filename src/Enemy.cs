/*
 * On its automatic turn an enemy kills the first player unit on its threat cells, and moves to a
 * random legal cell only when there is none to kill.
 */
using System.Collections.Generic;
using System.Linq;
using Gamelogic.Grids;

public class Enemy : Actor {

	/// <summary>
	/// Threat cells, on the grid only; by default the orthogonal neighbours.
	/// </summary>
	public virtual List<RectPoint> GetEnemyAttacks() {
		return Steps(RectPoint.MainDirections, false);
	}

	public override List<RectPoint> GetMoves() {
		return Steps(RectPoint.MainDirections, true);
	}

	public virtual void AutoMove() {
		if(!KillFirstPlayerUnit()) {
			MoveRandomly();
		}
	}

	protected bool KillFirstPlayerUnit() {
		var targets = GetEnemyAttacks().Where(p => HoldsUnit(p) && !grid[p].actor.isEnemy).ToList();
		if(targets.Count > 0) {
			// Only one unit dies per turn, even with several targets: the first in threat-cell
			// order.
			grid[targets[0]].actor.Kill();
		}
		return targets.Count > 0;
	}

	protected void MoveRandomly() {
		var moves = GetMoves();
		if(moves.Count > 0) {
			Move(moves[Helpers.RandomIntFromRange(0, moves.Count)]);
		}
	}
}
