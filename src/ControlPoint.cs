using System.Collections.Generic;

/// <summary>
/// A monster spawner: at the start of each enemy turn a free cell gets a random enemy of the
/// current world, which waits its first turn like every new unit.
/// </summary>
public class ControlPoint : CellTerrain {

	public void StartTurn() {
		if(cell.isOccupied) {
			return;
		}
		var types = new List<ActorType>();
		for(int i = GenerationValues.FIRST_ENEMY_ACTOR_TYPE; i <= GenerationValues.LAST_ENEMY_ACTOR_TYPE; i++) {
			if(GenerationValues.NumOfType((ActorType)i) > 0) {
				types.Add((ActorType)i);
			}
		}
		Board.Instance.SpawnActor(types[Helpers.RandomIntFromRange(0, types.Count)], cell);
	}
}
