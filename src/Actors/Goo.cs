/*
 * An enemy that keeps only the base move nearest any hero.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gamelogic.Grids;

public class Goo : Enemy {

	// The free orthogonal step nearest a player unit.
	public override List<RectPoint> GetMoves() {
		var heroes = Board.Instance.units.Where(u => !u.isEnemy).Select(u => u.cell.point).ToList();
		// Distance is Manhattan; with no heroes every distance is 0 and the first base move is
		// kept, and ties also keep the earlier move because OrderBy is stable.
		return base.GetMoves().OrderBy(p => heroes.Select(h => Math.Abs(h.X - p.X) + Math.Abs(h.Y - p.Y)).DefaultIfEmpty(0).Min()).Take(1).ToList();
	}
}
