/// <summary>
/// A monster spawner: at the start of each enemy turn a free cell gets a random enemy of the
/// current world, which waits its first turn like every new unit.
/// </summary>
public class ControlPoint : CellTerrain {

	public void StartTurn() {
		if(cell.isOccupied) {
			return;
		}
		var types = GenerationValues.EnemyTypesAtRank();
		Board.Instance.SpawnActor(types[Helpers.RandomIntFromRange(0, types.Count)], cell);
	}
}
