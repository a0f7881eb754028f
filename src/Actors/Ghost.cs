/*
 * An enemy that moves by jumping two cells orthogonally onto a free cell.
 */
using System.Collections.Generic;
using System.Linq;
using Gamelogic.Grids;

public class Ghost : Enemy {

	public override List<RectPoint> GetMoves() {
		return Steps(RectPoint.MainDirections.Select(d => d + d), true);
	}
}
