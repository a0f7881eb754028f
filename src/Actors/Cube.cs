public class Cube : Enemy {

	public bool splitFirstTurn = true;

	// Killed while not just split, it leaves a new Cube on a random free orthogonal neighbour.
	public override void Kill() {
		var free = GetMoves();
		bool split = !shielded && !splitFirstTurn && free.Count > 0;
		base.Kill();
		if(split) {
			Board.Instance.SpawnActor(ActorType.Cube, grid[free[Helpers.RandomIntFromRange(0, free.Count)]]);
		}
	}
}
