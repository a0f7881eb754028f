using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Match generation figures for the current rank and world.
/// </summary>
public static class GenerationValues {

	public const int FIRST_ENEMY_ACTOR_TYPE = (int)ActorType.Orc;
	public const int LAST_ENEMY_ACTOR_TYPE = (int)ActorType.Overlord;

	private static int Rank {
		get { return RankManager.Instance.currentRank; }
	}

	public static int MinPlayerUnitActorType() {
		return (int)(Game.darkWorld ? ActorType.Barbarian : ActorType.Warrior);
	}

	public static int MaxPlayerUnitActorType() {
		return (int)(Game.darkWorld ? ActorType.Reaper : ActorType.Paladin);
	}

	/// <summary>
	/// The world's k-th enemy (0..4) appears from rank k + 1, one more every three ranks up to
	/// three, and the first enemy type always has one extra.
	/// </summary>
	public static int NumOfType(ActorType type) {
		int k = (int)type - (int)(Game.darkWorld ? ActorType.Ghost : ActorType.Orc);
		int n = Rank - k;
		if(k < 0 || k > 4 || n <= 0) {
			return 0;
		}
		return Math.Min(3, 1 + (n - 1) / 3) + (k == 0 ? 1 : 0);
	}

	public static int NumCaptains() {
		return Math.Min(3, 1 + Rank / 4);
	}

	public static int NumMonsterSpawners() {
		return Math.Min(3, Rank / 3);
	}

	public static int NewGamePlayerUnits() {
		return 3;
	}

	public static int MaxPlayerUnits() {
		return 3;
	}

	public static int NewGameMovesRemaining() {
		return 8;
	}

	public static int LevelClearMovesRemaining() {
		return 5;
	}

	public static void NewGamePrint() {
		Debug.Log("New game: {0} units, {1} turns", NewGamePlayerUnits(), NewGameMovesRemaining());
		PrintParams();
	}

	/// <summary>
	/// The enemy types that appear at this rank in the current world.
	/// </summary>
	public static List<ActorType> EnemyTypesAtRank() {
		return Enumerable.Range(FIRST_ENEMY_ACTOR_TYPE, LAST_ENEMY_ACTOR_TYPE - FIRST_ENEMY_ACTOR_TYPE + 1)
			.Select(i => (ActorType)i).Where(t => NumOfType(t) > 0).ToList();
	}

	public static void PrintParams() {
		var counts = EnemyTypesAtRank().Select(t => t + " " + NumOfType(t));
		Debug.Log("Rank {0}: {1}; captains {2}, spawners {3}", Rank, string.Join(", ", counts), NumCaptains(), NumMonsterSpawners());
	}
}
