/*
 * An enemy that moves and strikes diagonally; CacheMoves picks a random free diagonal cell ahead
 * of time.
 */
using System.Collections.Generic;
using Gamelogic.Grids;

public class Imp : Enemy {

	private RectPoint? cachedMove;

	public override List<RectPoint> GetMoves() {
		return Steps(RectPoint.DiagonalDirections, true);
	}

	public override List<RectPoint> GetEnemyAttacks() {
		return Steps(RectPoint.DiagonalDirections, false);
	}

	// Picks its destination before any enemy acts.
	public void CacheMoves() {
		var moves = GetMoves();
		cachedMove = moves.Count > 0 ? moves[Helpers.RandomIntFromRange(0, moves.Count)] : (RectPoint?)null;
	}

	public override void AutoMove() {
		// Moves only if it killed no hero and the cached cell is still empty.
		if(!KillFirstPlayerUnit() && cachedMove.HasValue && !HoldsUnit(cachedMove.Value)) {
			Move(cachedMove.Value);
		}
	}
}
