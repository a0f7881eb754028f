using System.Linq;

public class Dwarf : Enemy {

	/// <summary>
	/// Every enemy with a Dwarf other than itself among its eight neighbours is shielded, every
	/// other enemy is not.
	/// </summary>
	public static void RecheckBuffs() {
		var units = Board.Instance.units;
		foreach(var enemy in units.Where(u => u.isEnemy).ToList()) {
			enemy.SetShielded(units.Any(d => d is Dwarf && d != enemy && Distance(d.cell.point, enemy.cell.point) == 1));
		}
	}
}
