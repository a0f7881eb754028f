/*
 * An enemy threatening up to two orthogonal cells each way, including the first unit it meets.
 */
using System.Collections.Generic;
using Gamelogic.Grids;

public class Lancer : Enemy {

	public override List<RectPoint> GetEnemyAttacks() {
		return Line(RectPoint.MainDirections, 2, true);
	}
}
