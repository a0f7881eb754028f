using System.Collections.Generic;
using System.Linq;
using Gamelogic.Grids;

public class Paladin : Actor {

	public override List<RectPoint> GetMoves() {
		return AndStay(Steps(all8, true));
	}

	// After it moves, exhausted allies beside it are ready again, except Wizards.
	public override void Move(RectPoint p) {
		base.Move(p);
		foreach(var ally in Steps(all8, false).Select(q => grid[q].actor).Where(a => a != null && !a.isEnemy && a.exhausted && !(a is Wizard)).ToList()) {
			ally.Refresh();
		}
	}
}
