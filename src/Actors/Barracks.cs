/// <summary>
/// A prisoner: a block on the enemy side that, hit by a hero, joins the party.
/// </summary>
public class Barracks : Box {

	// Unless shielded, it becomes a new, exhausted player unit on its cell; this is not an enemy kill.
	public override void Kill() {
		if(shielded) {
			return;
		}
		Remove();
		Board.Instance.SpawnActor(Game.Instance.AddNewPlayerUnit(), cell).Exhaust();
	}
}
