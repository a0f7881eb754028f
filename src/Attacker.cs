using System.Collections.Generic;
using System.Linq;
using Gamelogic.Grids;

public class Attacker : Actor {

	/// <summary>
	/// Cells holding a target; by default an enemy on an orthogonal neighbour.
	/// </summary>
	public virtual List<RectPoint> GetPointsToAttack() {
		return Steps(RectPoint.MainDirections, false).Where(HoldsEnemy).ToList();
	}

	public virtual List<RectPoint> GetPointsToDamage(RectPoint target) {
		return new List<RectPoint> { target };
	}

	/// <summary>
	/// Kills every enemy on the damage cells.
	/// </summary>
	public virtual void Attack(RectPoint target) {
		foreach(var victim in GetPointsToDamage(target).Where(HoldsEnemy).Select(p => grid[p].actor).ToList()) {
			victim.Kill();
		}
	}
}
