using System.Collections.Generic;
using Gamelogic.Grids;

public class Warrior : Attacker {

	public override List<RectPoint> GetMoves() {
		return AndStay(Line(RectPoint.MainDirections, 2, false));
	}

	// The target and the two cells beside it across the attack direction.
	public override List<RectPoint> GetPointsToDamage(RectPoint target) {
		var dir = DirectionTo(target);
		var across = new RectPoint(dir.Y, dir.X);
		return new List<RectPoint> { target, target + across, target - across };
	}
}
