/*
 * Runs one match as a scene singleton: it builds the player's starting units from a shuffled
 * roster of unit types, sets up the board, counts turns (or seconds in timed Endless), and reacts
 * to each player move. When every player unit is exhausted, EndTurn builds a DOTween sequence that
 * plays enemy actions one at a time, 0.3 seconds apart, then hands control back in EnemyTurnOver.
 * A floor counts as cleared once no captain is left on the board; FloorCleared then advances the
 * floor or ends the game, and GameOver sends the result to rank processing, tutorial progression
 * or the main menu through popups. The static mode fields are set before the scene loads and are
 * read again by Start and NewGame. Input is gated by the shared flags inputDisabled, isEnemyTurn
 * and gameOver.
 */
using System.Collections.Generic;
using DG.Tweening;
using System.Linq;
using System;
using UnityEngine;

public class Game : Singleton<Game>
{

	#region Variables

	public List<ActorType> playerUnitInventory = new List<ActorType> ();
	public static GameMode gameMode = GameMode.Ranked;

	public int currentLevel = 1;
	public int movesRemaining = 10;
	public int secondsRemaining = 60;

	public static bool rerollsDisabled = false;
	public static bool firstRerollCheck = true;

	public tk2dTextMesh scoreTextMesh; // referenced in inspector
	public tk2dTextMesh turnsTextMesh;
	public StoneShiftCell selectedCell;
	public StoneShiftCell previousCell;

	public bool inputDisabled;

	private float mSecondTick;

	public List<ActorType> playerUnitShuffler = new List<ActorType> ();
	public int playerUnitShufflerIndex;

	public bool speedUpMode;
	private float slowdownTimeLeft;

	public AudioClip victoryClip;
	public AudioClip defeatClip;

	public PingPongMover helpPingPong;

	public tk2dTextMesh versionText;

	public bool gameInProgress;
	public GameObject scrollObject;
	public tk2dTextMesh scrollText;

	public tk2dTextMesh retryText;
	public GameObject androidHud;
	public GameObject[] androidObjects;

	public tk2dUIItem undoButton;
	public tk2dUIItem helpButton;
	public tk2dUIItem resetButton;

	public GameObject helpObject;
	public GameObject goalObject;
	public static List<ActorType> practicePlayerUnits = new List<ActorType> ();
	public static int practiceRank = 1;
	public static int overrideLevel = -1;
	public static bool darkWorld = true;
	public static bool timed = false;
	public static bool noAds = true;

	private int currentFloorTurn = 0;
	public int unitsKilledThisTurn;

	private List<CellTerrain> cellTerrainToCheck = new List<CellTerrain> ();
	public GameObject dividerObject;

	public bool gameOver;

	private bool isEnemyTurn;
	private bool firstMove;
	private Sequence enemyTurn;
	private List<Actor> enemiesToMove;
	private List<Actor> preMoveActors;

	#endregion

	#region execution
	private void Start ()
	{
		// workaround to deal with tk2dui
		foreach (var android in androidObjects) {
			android.SetActive (true);
		}
		androidHud.gameObject.SetActive (false);
		androidHud.gameObject.SetActive (true);
		// The Android objects are active only while the HUD is toggled, then hidden again.
		foreach (var android in androidObjects) {
			android.SetActive (false);
		}
		UpdateUndoButton ();
		// The help hint stops bouncing for players above rank 1 or inside a tutorial level;
		// otherwise a first-time popup is shown, chosen by mode.
		if (Singleton <RankManager>.Instance.currentRank > 1 || LoadedLevel ()) {
			helpPingPong.enabled = false;
		} else {
			if (gameMode == GameMode.Placement) {
				Singleton <PopupManager>.Instance.ShowPopupOneButton ("The Militia placment match is used to estimate what rank you should be at.\nGet as far as you can without running out of turns or units, and you will be placed at that rank.");
			} else if (RankedMatch ()) {
				Singleton <PopupManager>.Instance.ShowPopupOneButton ("Welcome to Militia! Help is on the right. Tap your units (black) to move and attack.");
			}
		}

		versionText.text = string.Format ("v {0}" , "1.19b" );
		NewGame ();
		// The retry hint appears only when a tutorial level is loaded.
		retryText.gameObject.SetActive (LoadedLevel ());

	}

	private bool RankedMatch ()
	{
		return gameMode == GameMode.Ranked;
	}

	public void HandleFloorStarted ()
	{
		// Moves a leftover enemy-turn sequence to its 100-second point so it does not carry on
		// into the new floor.
		if(enemyTurn != null)
		{
		enemyTurn.Goto (100f);
		}
		// With firstMove set, the next HandleMoveMade counts as the first turn of this floor.
		firstMove = true;
		currentFloorTurn = 0;
		unitsKilledThisTurn = 0;
	}

	private void OnEnable ()
	{
		// Each handler added here is removed in OnDisable, so re-enabling never subscribes a
		// handler twice.
		undoButton.OnClick += TryRewindMove;
		helpButton.OnClick += HandleHelpButton;
		resetButton.OnClick += HandleEscapeButton;
	}

	private void OnDisable ()
	{
		undoButton.OnClick -= TryRewindMove;
		helpButton.OnClick -= HandleHelpButton;
		resetButton.OnClick -= HandleEscapeButton;
	}

	public static bool LoadedLevel ()
	{
		return gameMode == GameMode.Level;
	}

	// reset the game to default values
	public void NewGame ()
	{
		rerollsDisabled = false;
		firstRerollCheck = true;
		isEnemyTurn = false;
		mSecondTick = 0;
		// The divider stays visible only when the saved value is exactly 1; any other value hides
		// it.
		dividerObject.gameObject.SetActive (SaveManager.GetInt ("dividerEnabled") == 1);
		CreatePlayerUnitShuffler ();
		if (LoadedLevel ()) {
			LoadLevel ();
			// Tutorial levels return here, so the run counters, inventory and music below are left
			// as they are.
			return;
		}
		goalObject.SetActive (Singleton <RankManager>.Instance.currentRank == 1 && gameMode == GameMode.Ranked);
		scrollObject.gameObject.SetActive (false);
		Singleton <MusicManager>.Instance.PlayNextClip ();
		Singleton <MusicManager>.Instance.PlayNextClip ();
		GenerationValues.NewGamePrint ();
		Singleton <RankManager>.Instance.HideRankDisplay ();
		currentLevel = 1;
		secondsRemaining = 60;
		movesRemaining = GenerationValues.NewGameMovesRemaining ();
		playerUnitInventory.Clear ();
		// The starting inventory begins with the practice units, then random roster units are
		// added until it reaches the count GenerationValues asks for.
		playerUnitShuffler.Shuffle ();
		playerUnitInventory.AddRange (practicePlayerUnits);
		while (playerUnitInventory.Count < GenerationValues.NewGamePlayerUnits()) {
			AddNewPlayerUnit ();
		}
		Singleton <Board>.Instance.SetupBoard ();
		// The board must be set up first, because the reroll check reads the units placed on it.
		Singleton <Game>.Instance.CheckForReroll ();

	}

	private void LoadLevel ()
	{
		Singleton <Board>.Instance.SetupBoard ();
	}

	private void CreatePlayerUnitShuffler ()
	{
		playerUnitShuffler.Clear ();
		// The range is inclusive at both ends: a minimum of 3 and a maximum of 6 give the four
		// types 3, 4, 5 and 6.
		for (int i = GenerationValues.MinPlayerUnitActorType (); i <= GenerationValues.MaxPlayerUnitActorType(); i++) {
			playerUnitShuffler.Add ((ActorType) i);
		}
	}

	// spawn a new random unit + return it's actortype
	public ActorType AddNewPlayerUnit ()
	{
		// The index always moves forward first, so two calls in a row never return the same roster
		// slot.
		NextPlayerUnit ();
		// cycle the shuffler index if it would cause a duplicate
		if (playerUnitInventory.Count < playerUnitShuffler.Count) {
			while (playerUnitInventory.Contains (playerUnitShuffler [playerUnitShufflerIndex])) {
				NextPlayerUnit ();
			}
		}
		playerUnitInventory.Add (playerUnitShuffler [playerUnitShufflerIndex]);
		return playerUnitShuffler [playerUnitShufflerIndex];
	}

	private void NextPlayerUnit ()
	{
		playerUnitShufflerIndex++;
		// Wraps to the start, so the roster is walked as a cycle.
		if (playerUnitShufflerIndex >= playerUnitShuffler.Count) {
			playerUnitShufflerIndex = 0;
		}
	}

	private void EnableInput ()
	{
		inputDisabled = false;
	}

	public void CheckForReroll ()
	{
		// Nothing happens with an empty inventory or once rerolls are disabled.
		if (playerUnitInventory.Count <= 0 || rerollsDisabled) {
			return;
		}
		// A reroll is needed only when the player has no offensive unit but has at least one
		// non-offensive one; only that first non-offensive unit is swapped.
		if (!Singleton <Board>.Instance.units.Any (x => !x.isEnemy && x.isOffensiveUnit) && Singleton <Board>.Instance.units.Any (x => !x.isEnemy && !x.isOffensiveUnit)) {
			// In Practice, a bad draw found on the first check turns rerolls off for the rest of
			// the game instead of being rerolled.
			if (firstRerollCheck && gameMode == GameMode.Practice) {
				rerollsDisabled = true;
				firstRerollCheck = false;
				return;
			}
			Actor actor = Singleton <Board>.Instance.units.First (x => !x.isEnemy && !x.isOffensiveUnit);

			// The cell is read before the actor is removed and destroyed, so the replacement
			// spawns on the same cell.
			StoneShiftCell cell = actor.cell;
			// The swap goes ahead only if the actor was found both on the board and in the
			// inventory.
			if (Singleton <Board>.Instance.units.Remove (actor) && playerUnitInventory.Remove (actor.type)) {
				cell.RemoveActor ();
				bool wasExhausted = actor.exhausted;
				Destroy (actor.gameObject);
				ActorType type = GetRandomOffensiveActorType ();
				playerUnitInventory.Add (type);
				actor = Singleton <Board>.Instance.SpawnActor (type, cell);
				// Carries over the exhausted state, so a reroll cannot give back a spent move.
				if (wasExhausted) {
					actor.Exhaust ();
				}
			}
		}
		firstRerollCheck = false;
		// The inventory is rebuilt from the board, which overrides the adds and removes made
		// above.
		UpdateInventory ();
	}

	public void UpdateInventory ()
	{
		// Only non-enemy units on the board count; one entry is added per unit, duplicates
		// included.
		playerUnitInventory.Clear ();
		foreach (Actor unit in Singleton <Board>.Instance.units) {
			if (!unit.isEnemy) {
				playerUnitInventory.Add (unit.type);
			}
		}
	}

	private ActorType GetRandomOffensiveActorType ()
	{
		List<ActorType> offensiveTypes = new List<ActorType> ();
		// Light and dark worlds each draw from their own pair of offensive types.
		if (darkWorld) {
			offensiveTypes.Add (ActorType.Barbarian);
			offensiveTypes.Add (ActorType.Weaver);
		} else {
			offensiveTypes.Add (ActorType.Warrior);
			offensiveTypes.Add (ActorType.Cavalry);
		}

		offensiveTypes.Shuffle ();

		return offensiveTypes.First ();

	}

	private bool TimedMode ()
	{
		return gameMode == GameMode.Endless && timed;
	}

	private void Tick ()
	{
		// GameOver sets currentLevel to 0, so the clock stops once the run is over.
		if (TimedMode () && !isEnemyTurn && currentLevel > 0) {
			secondsRemaining--;

			// Clamped so the displayed time never goes negative before GameOver runs.
			if (secondsRemaining < 0) {
				secondsRemaining = 0;
			}
			UpdateScoreText ();

			if (secondsRemaining <= 0) {
				GameOver ("You failed to clear out the ruffians before reinforcements arrived. Retreat!", false);
			}
		}
	}

	private void Update ()
	{
		mSecondTick += Time.deltaTime;
		// Subtracting one second instead of resetting keeps the remainder: 0.95 plus a 0.1 frame
		// gives 1.05, one tick, and 0.05 carried over. At most one tick fires per frame.
		if (mSecondTick >= 1.0f) {
			Tick ();
			mSecondTick--;
		}
			if (Input.GetKeyDown (KeyCode.R)) {
				HandleResetButton();
			}
			if (Input.GetButtonDown ("Menu")) {
				HandleEscapeButton ();
			}
			
		DebugInput ();
		// The slowdown countdown runs only while input is disabled.
		if (inputDisabled) {
			if (slowdownTimeLeft > 0) {
				// Unscaled time is used because the time scale is 0.25 here, and scaled time would
				// make the slowdown last four times longer.
				slowdownTimeLeft -= Time.unscaledDeltaTime;
				if (slowdownTimeLeft <= 0) {
					Helpers.SetTimeScale (1.0f);
				}
			}
			return;
		}
	}

	private void DebugInput ()
	{

	}

	private void HandleDividerButton ()
	{
		// Flips the saved flag between 0 and 1 and shows or hides the divider to match.
		var dividerCurrentlyEnabled = (SaveManager.GetInt ("dividerEnabled") == 1);
		SaveManager.SetInt ("dividerEnabled", dividerCurrentlyEnabled ? 0 : 1);
		dividerObject.SetActive (!dividerCurrentlyEnabled);
	}

	private void HandleEscapeButton ()
	{
		// Ignored while a popup or the help page is open.
		if (Singleton <PopupManager>.Instance.mCurrentPopup == null &&
			!Singleton <HelpPage>.Instance.currentHelpObject.activeSelf) {
			// Input stays off until "No" re-enables it through EnableInput.
			inputDisabled = true;
			string popupText = "Quit to Main Menu?";
			if (gameInProgress) {
				popupText += "\n(Quitting a game in progress counts as a loss)";
			}
			Singleton <PopupManager>.Instance.ShowPopupTwoButtons (popupText, "Yes", LoadMainMenu, "No", EnableInput);
		}
	}

	public void LoadMainMenu ()
	{
		// RankManager.Exit runs before the scene changes, and the time scale is set back to 1 in
		// case a slowdown was active.
		Singleton <RankManager>.Instance.Exit ();
		Application.LoadLevel ("mainmenu");
		Helpers.TimeScaleOne ();
	}

	private void HandleResetButton ()
	{
		// Restarting is offered only inside tutorial levels.
		if (LoadedLevel ()) {
			inputDisabled = true;
			Singleton <PopupManager>.Instance.ShowPopupTwoButtons ("Restart Level?", "Yes", LoadGameLevel, "No", EnableInput);
		}

	}

	public void HandleHelpButton ()
	{
		// Cancels any pending move or selection before the help page is toggled.
		TryRewindMove ();
		Singleton <Game>.Instance.helpPingPong.enabled = false;
		Singleton <HelpPage>.Instance.currentHelpObject.SetActive (!Singleton <HelpPage>.Instance.currentHelpObject.activeSelf);
		Singleton <SoundManager>.Instance.PlaySound ("click");
	}

	public void SlowDown (float duration)
	{
		// The time scale is set only if no slowdown is running. The duration replaces the time
		// left rather than adding to it: with 0.5 seconds left, SlowDown(2) leaves 2 seconds.
		if (slowdownTimeLeft <= 0) {
			Helpers.SetTimeScale (0.25f);
		}
		slowdownTimeLeft = duration;
	}

	public void UpdateScoreText ()
	{
		if (LoadedLevel ()) {
			scoreTextMesh.text = string.Format ("Level: {0}", currentLevel);
		} else {
			scoreTextMesh.text = string.Format ("Floor: {0}", currentLevel);
		}

		turnsTextMesh.text = string.Format ("Turns: {0}", movesRemaining);
		// Five or fewer turns turn the counter coral; otherwise it is light blue, or the plain
		// text colour in the dark world.
		turnsTextMesh.color = (movesRemaining <= 5 ? Constants.stoneShiftCoral : Constants.stoneShiftLightBlue);
		if (darkWorld) {
			turnsTextMesh.color = (movesRemaining <= 5 ? Constants.stoneShiftCoral : Constants.textColor);
		}

		// The chime plays on every refresh while five or fewer turns remain, not only when the
		// count first crosses that line.
		if (movesRemaining <= 5) {
			Singleton <SoundManager>.Instance.PlaySound ("chime");
		}

		// In timed Endless the turns text shows the clock instead.
		if (gameMode == GameMode.Endless && timed) {
			turnsTextMesh.text = Helpers.FormatTimeMinutesSeconds (secondsRemaining);
		}
	}

	/// <summary>
	/// Static, so it reaches the selected cell through the singleton instance.
	/// </summary>
	public static void Deselect (bool removePaladinIcons = true)
	{
		if (removePaladinIcons) {
			Singleton <Board>.Instance.RemovePaladinIcons ();
		}
		if (Singleton <Game>.Instance.selectedCell != null) {
			Singleton <Game>.Instance.selectedCell.SetColor (Singleton <Game>.Instance.selectedCell.defaultColor, 0);
			Singleton <Game>.Instance.selectedCell = null;
		}
		Singleton <Board>.Instance.RemoveHighlightedMoves ();
		Singleton <Board>.Instance.RemoveHighlightedAttacks ();
	}



	public void TryRewindMove ()
	{
		TryRewindMoveBool ();
	}

	public bool TryRewindMoveBool ()
	{
		bool success = false;
		// If a unit has moved and is waiting to attack, it is moved back to its previous cell,
		// refreshed and taken out of attack state.
		if (previousCell != null && Singleton <Board>.Instance.attackState) {
			Singleton <Board>.Instance.attacker.Move (Singleton <Game>.Instance.previousCell.point);
			Singleton <Game>.Instance.previousCell = null;
			Singleton <Board>.Instance.attacker.Refresh ();
			Singleton <Board>.Instance.attackState = false;
			Deselect ();
			success = true;
		}

		// This also runs right after a rewind, because attackState was just cleared. The result is
		// false only when an attack is pending and there is no previous cell.
		if (!Singleton <Board>.Instance.attackState) {
			Deselect ();
			success = true;
		}

		UpdateUndoButton ();
		return success;
	}

	public void UpdateUndoButton ()
	{
		// The undo button shows only when a move can be rewound or moves are highlighted.
		undoButton.gameObject.SetActive (false);
		if (previousCell != null && Singleton <Board>.Instance.attackState) {
			undoButton.gameObject.SetActive (true);
		}

		if (Singleton <Board>.Instance.highlightedPoints.Count > 0) {
			undoButton.gameObject.SetActive (true);
		}
	}

	public void RefreshPlayerUnits ()
	{
		foreach (Actor unit in Singleton <Board>.Instance.units) {
			unit.Refresh ();
		}
	}

	public void HandleMoveMade ()
	{
		// firstMove is set at floor start and at each enemy turn, so currentFloorTurn counts
		// player turns in which at least one move was made.
		if (firstMove) {
			currentFloorTurn++;
		}
		firstMove = false;
		Helpers.SetTimeScale (1.0f);
		if(!LoadedLevel())
		{
			scrollObject.gameObject.SetActive (false);
		}
		if (gameMode == GameMode.Ranked) {
			gameInProgress = true;
		}
		// Clearing previousCell means a finished move can no longer be undone.
		previousCell = null;
		// CheckGameOver returns inputDisabled, not whether the floor was cleared. If the captains
		// are gone, gameOver is already set, so an EndTurn reached below stops before any enemy
		// acts.
		if (CheckGameOver ()) {
			return;
		}
		CheckAllExhausted ();
	}

	public void CheckAllExhausted ()
	{
		if (AllExhausted ()) {
			EndTurn ();
		}
	}

	public bool AllExhausted ()
	{
		// Also true when the player has no units left at all.
		if (Singleton <Board>.Instance.units.Any (x => !x.exhausted && !x.isEnemy)) {
			return false;
		}
		return true;
	}

	public bool CheckGameOver ()
	{
		// The floor is cleared when no captain is left on the board; the gameOver flag makes sure
		// FloorCleared is scheduled only once, 0.3 seconds later.
		if (!Singleton <Board>.Instance.units.Any (x => x.isCaptain)) {
			if(!gameOver)
			{
			this.CallActionDelayed (FloorCleared, 0.3f);
				gameOver = true;
			}
		}
		return inputDisabled;
	}

	private bool EndlessMode ()
	{
		return (gameMode == GameMode.Placement || gameMode == GameMode.Endless);
	}

	private void FloorCleared ()
	{
		RankManager.IncrementStat (StatType.FloorCleared);
		Deselect ();
		CheckUnitsKilled ();
		if(RankedMatch() && currentFloorTurn == 1)
		{
			AchievementManager.CheckAchivement(Achievement.ClearFloorIn1);
		}

		if (gameMode == GameMode.Placement || gameMode == GameMode.Endless) {
			// Each floor cleared in Placement or Endless raises the rank by one; the second
			// argument is true only for Endless.
			Singleton <RankManager>.Instance.SetRank (Singleton <RankManager>.Instance.currentRank + 1, gameMode != GameMode.Placement);
		}
		// Outside Placement and Endless, clearing a third floor wins the match.
		if (currentLevel >= 3 && !EndlessMode ()) {
			Singleton <SoundManager>.Instance.PlaySound ("fanfare_full");
			GameOver ("The enemy ranks scatter and flee before you.", true);
			inputDisabled = true;
			return;
		}
		Singleton <SoundManager>.Instance.PlaySound ("fanfare");
		currentLevel++;
		if (gameMode == GameMode.Endless) {
			Singleton <RankManager>.Instance.SaveEndless ();
		}
		if (enemyTurn != null && enemyTurn.IsPlaying ()) {
			enemyTurn.Goto (100, false);
		}
		inputDisabled = true;
		// Reset before the popups so that only the tutorial's "Next!" button can set it.
		mGoToNextTutorialLevel = false;
		// currentLevel has already been incremented here. Clearing floor 1 gives 3 - 2 + 1 = "2
		// floors remaining"; clearing floor 2 gives "1 floors", which the Replace below turns into
		// "1 floor".
		string popupText = string.Format ("You have cleared the floor of ruffians!\n{0} floors remaining...", 3 - currentLevel + 1);
		if (EndlessMode ()) {
			popupText = "You have cleared the floor of ruffians!";
		}

		if (currentLevel == 3) {
			popupText = popupText.Replace ("floors", "floor");
		}
		if (LoadedLevel ()) {
			if (overrideLevel == 1) {
				AchievementManager.CheckAchivement (Achievement.WinTutorialMatch);
			}
			// Whether another tutorial level follows is decided by the next key in Levels.dict.
			if (Levels.dict.ContainsKey (overrideLevel + 1)) {
				if (!darkWorld && Levels.dict [overrideLevel + 1].darkWorld) {
					AchievementManager.CheckAchivement (Achievement.FinishLightWorldTutorials);
					// The level is marked completed here because this branch leaves through
					// LoadRank1LightWorldMatch, not through ClearLevel.
					Levels.LevelCompleted (overrideLevel);
					Singleton <PopupManager>.Instance.ShowPopupOneButton ("Final Light World tutorial clear!\n\nPlay some Light World then come back for the Dark World tutorial!\n\nCongratulations!", LoadRank1LightWorldMatch, true);
				} else {
					Singleton <PopupManager>.Instance.ShowPopupTwoButtons ("You have cleared the floor of ruffians!", "Next!", NextTutorialLevel, "Main Menu", NextLevel, true);
				}
			} else { // cleared dark world tutorial level...
				AchievementManager.CheckAchivement (Achievement.FinishDarkWorldTutorials);
				Singleton <PopupManager>.Instance.ShowPopupOneButton ("All tutorial levels clear! \n\nCongratulations!", NextLevel, true);	
			}
		} else {
			Singleton <PopupManager>.Instance.ShowPopupOneButton (popupText, NextLevel, true);
		}
		UpdateInventory ();
		// Checked after the inventory is rebuilt from the board, so it counts the surviving units.
		if (RankedMatch () && playerUnitInventory.Count == 1) {
			AchievementManager.CheckAchivement (Achievement.ClearFloorWith1Left);
		}
	}

	private void LoadRank1LightWorldMatch ()
	{
		// Static fields outlive the scene load, so the reloaded game scene starts as a rank 1
		// light-world Ranked match with no practice units.
		gameMode = GameMode.Ranked;
		practicePlayerUnits.Clear ();
		darkWorld = false;
		Application.LoadLevel ("game");
	}

	private bool mGoToNextTutorialLevel;

	private void NextTutorialLevel ()
	{
		mGoToNextTutorialLevel = true;
		NextLevel ();
	}

	private void NextLevel ()
	{

		// In tutorial levels, continuing ends the match as a win, and GameOver then decides
		// whether to load the next level.
		if (LoadedLevel ()) {
			GameOver ("Level cleared", true);
			return;
		}
		GenerationValues.PrintParams ();
		movesRemaining += GenerationValues.LevelClearMovesRemaining ();
		secondsRemaining += 45;
		UpdateInventory ();
		// Endless redraws a fresh random set of the same size from a reshuffled roster and loses
		// one turn, capped at 10. A total of 13 drops to 12, then to 10.
		if (EndlessMode ()) {
			CreatePlayerUnitShuffler ();
			playerUnitShuffler.Shuffle ();
			int amount = playerUnitInventory.Count;
			playerUnitInventory.Clear ();
			movesRemaining--;
			if (movesRemaining >= 10) {
				movesRemaining = 10;
			}
			for (int i = 0; i < amount; i++) {
				AddNewPlayerUnit ();
			}
			CheckForReroll ();
		}
		// Adds one unit if below the maximum, and another if the player would otherwise have fewer
		// than two.
		if (playerUnitInventory.Count < GenerationValues.MaxPlayerUnits ()) {
			AddNewPlayerUnit ();
		}
		if (playerUnitInventory.Count < 2) {
			AddNewPlayerUnit ();
		}
		Singleton <Board>.Instance.SetupBoard ();
		Deselect ();
		isEnemyTurn = false;
		inputDisabled = false;
	}

	#region gameover
	private void GameOver (string text, bool playerWon)
	{
		UpdateInventory ();
		if (RankedMatch ()) {
			if (playerWon && playerUnitInventory.Count == 1) {
				AchievementManager.CheckAchivement (Achievement.WinWith1Left);
			}
				
		}
		gameInProgress = false;
		Singleton <MusicManager>.Instance.PlayClip (playerWon ? victoryClip : defeatClip);
		// Setting currentLevel to 0 stops the timed-mode clock in Tick.
		currentLevel = 0;
		inputDisabled = true;
		if (LoadedLevel ()) {
			if (playerWon) {
				if (mGoToNextTutorialLevel) {
					ClearLevel (true);
				} else {
					ClearLevel ();
				}

			} else {
				// A lost level shows its retry popup after a 0.7-second delay.
				this.CallActionDelayed (LostLevel, 0.7f);
			}
			return;
		}
			
		if (gameMode == GameMode.Placement) {
			// Placement offers to keep the rank reached; "Yes" goes through ProcessPlacement, "No"
			// leaves without it.
			Singleton <PopupManager>.Instance.ShowPopupTwoButtons (string.Format ("Would you like to set your rank to {0}?", Singleton <RankManager>.Instance.currentRank),
				"Yes", ProcessPlacement, "No", LoadMainMenu, true);
		} else {
			Singleton <RankManager>.Instance.ProcessResult (playerWon);
			if (EndlessMode ()) {
				Singleton <PopupManager>.Instance.ShowPopupOneButton ("Well done!\n\nAn astonishing result, commander!",
					HandleVictoryClicked, true);
			} else {
				Singleton <PopupManager>.Instance.ShowPopupOneButton (text, HandleVictoryClicked,
					false, "VictoryScreen");
			}
		}

		
	}

	private void ProcessPlacement ()
	{
		Singleton <RankManager>.Instance.ProcessResult (false);
		LoadMainMenu ();
	}

	private void HandleVictoryClicked ()
	{
		// Ranked starts a new game in the same scene; every other mode returns to the main menu,
		// opening the submenu that matches the mode.
		if (gameMode != GameMode.Ranked) {
			switch (gameMode) {
			case GameMode.Level:
				MainMenu.menuToOpen = MenuToOpen.Level;
				break;
			case GameMode.Practice:
				MainMenu.menuToOpen = MenuToOpen.Level;
				break;
			case GameMode.Endless:
				MainMenu.menuToOpen = MenuToOpen.Bonus;	
				break;
			default:
				MainMenu.menuToOpen = MenuToOpen.Main;
				break;
			}
			Application.LoadLevel ("mainmenu");
		} else {
			NewGame ();
		}
		
	}
		
	#endregion

	private void ClearLevel (bool goToNext = false)
	{
		Levels.LevelCompleted (overrideLevel);
		// All tweens are stopped before the scene changes.
		DOTween.KillAll (false);
		gameInProgress = false;
		if (goToNext) {
			overrideLevel++;
			// Needs overrideLevel + 1 to exist in Levels.dict, which FloorCleared checks before
			// offering "Next!".
			darkWorld = Levels.dict [overrideLevel].darkWorld;
			LoadGameLevel ();
		} else {
			MainMenu.menuToOpen = MenuToOpen.Main;
			LoadMainMenu ();
		}

	}

	private void LostLevel ()
	{
		DOTween.KillAll (false);
		gameInProgress = false;
		// Sets the menu to open if the player picks "Main Menu".
		MainMenu.menuToOpen = MenuToOpen.Level;
		Singleton <PopupManager>.Instance.ShowPopupTwoButtons ("You stroke your chin and ponder: 'there must be a better way...' \n\nRetry?",
			"Retry!", LoadGameLevel, "Main Menu", LoadMainMenu, false);
	}

	private void LoadGameLevel ()
	{
		Application.LoadLevel ("game");
	}

	private void CheckUnitsKilled ()
	{
		// A Ranked turn with seven or more kills earns the achievement.
		if (RankedMatch () && unitsKilledThisTurn >= 7) {
			AchievementManager.CheckAchivement (Achievement.KillXSingleTurn);
		}
	}

	#region enemy

	public void EndTurn ()
	{
		// Guards against a second call while the enemy turn is still running.
		if (isEnemyTurn) {
			return;
		}
		RankManager.IncrementStat (StatType.TurnDone);
		isEnemyTurn = true;
		firstMove = true;
		CheckUnitsKilled ();
		unitsKilledThisTurn = 0;
		// After a floor clear, the turn stops here: isEnemyTurn stays set and no enemy acts.
		if (gameOver) {
			return;
		}
		SetAllUnshielded ();
		speedUpMode = false;
		// Timed mode does not use up turns.
		if (!TimedMode ()) {
			movesRemaining--;
		}
		turnsTextMesh.transform.DOGoto (5);
		// The shake grows as turns run out: 12 turns left gives 8, while 18 left gives 2, which is
		// clamped to 5.
		float shakeStrength = Mathf.Clamp (20.0f - movesRemaining, 5, float.MaxValue);
		turnsTextMesh.transform.DOShakePosition (1.0f, shakeStrength).SetUpdate (true);
		UpdateScoreText ();

		// Only an exact 0 ends the game; timed mode never reaches it because turns are not
		// decremented there.
		if (movesRemaining == 0) {
			GameOver ("You failed to clear out the ruffians before reinforcements arrived. Retreat!", false);
			return;
		}
		inputDisabled = true;
		enemyTurn = DOTween.Sequence ();
		// Enemy archers and beholders that are not on their first turn act before any enemy moves.
		preMoveActors = Singleton <Board>.Instance.units.FindAll (x => x.isEnemy && !x.firstTurn && (x is Archer || x is Beholder));
		foreach (Actor actor in preMoveActors) {
			PreMoveAction (actor);
		}
		// Imps cache their moves right away, before the sequence plays.
		foreach (Actor actor in Singleton <Board>.Instance.units.FindAll(x => x.isEnemy && x is Imp)) {
			((Imp)actor).CacheMoves ();
		}
		// The callbacks below take control points from the front of this list, in the same order
		// the loop over the terrain appends them.
		cellTerrainToCheck.AddRange (Singleton <Board>.Instance.terrain.FindAll (x => x is ControlPoint));
		foreach (CellTerrain cell in Singleton <Board>.Instance.terrain) {
			if (cell is ControlPoint) {
				enemyTurn.AppendCallback (() => {
					((ControlPoint)cellTerrainToCheck.First ()).StartTurn ();
					cellTerrainToCheck.RemoveAt (0);
				});
				enemyTurn.AppendInterval (0.3f);
			}
		}
		// Enemies spawned this turn are left out. The sort subtracts type values, so higher
		// ActorType values move first: types 5 and 2 move as 5, then 2.
		enemiesToMove = Singleton <Board>.Instance.units.FindAll (x => x.isEnemy && !x.firstTurn);
		enemiesToMove.Sort ((x, y) => { return (int)y.type - (int)x.type; });
		foreach (Actor actor in enemiesToMove) {
			MoveEnemy (actor);
		}
		// EnemyTurnOver is the final step and hands control back to the player.
		enemyTurn.AppendCallback (EnemyTurnOver);
		if (!gameOver) {
			enemyTurn.Play ();
		}
	}

	private void PreMoveAction (Actor actor)
	{
		if (!actor.firstTurn) {
			if (actor is Archer) {
				// Callbacks read the front of preMoveActors instead of a captured actor, so they
				// depend on being appended in list order; each one removes the entry it used.
				enemyTurn.AppendCallback (() => {
					((Archer)preMoveActors.First ()).FireArrow ();
					preMoveActors.RemoveAt (0);
				});
			} else if (actor is Beholder) {
				enemyTurn.AppendCallback (() => {
					((Beholder)preMoveActors.First ()).FireBeam ();
					preMoveActors.RemoveAt (0);
				});
			}
			enemyTurn.AppendInterval (0.3f);
		}
	}

	private void MoveEnemy (Actor actor)
	{
		if (!actor.firstTurn) {
			enemyTurn.AppendCallback (() => {
				// A dying enemy skips its move, but its entry is still removed so later callbacks
				// stay in line.
				if (!enemiesToMove.First ().dying) {
					((Enemy)enemiesToMove.First ()).AutoMove ();
				}
				enemiesToMove.RemoveAt (0);
			});
			enemyTurn.AppendInterval (0.3f);
		}
		// Clears the first-turn flag so this actor joins the next enemy turn.
		actor.firstTurn = false;
	}

	private void SetAllUnshielded ()
	{
		// Shields on all units, both sides, are removed when the enemy turn starts.
		foreach (Actor actor in Singleton <Board>.Instance.units) {
			actor.SetShielded (false);	
		}
	}

	private void EnemyTurnOver ()
	{
		UpdateInventory ();
		// The player loses if no units survived the enemy turn.
		if (playerUnitInventory.Count <= 0) {
			GameOver ("All your militia have fallen in battle.", false);
			return;
		}

		Dwarf.RecheckBuffs ();
		// Units spawned during the turn lose their first-turn flag here, so they act next turn;
		// cubes also clear their split flag.
		foreach (Actor actor in Singleton <Board>.Instance.units) {
			actor.firstTurn = false;
			if (actor is Cube) {
				((Cube)actor).splitFirstTurn = false;
			}
		}

		Helpers.SetTimeScale (1.0f);
		CheckGameOver ();
		inputDisabled = false;
		isEnemyTurn = false;
		RefreshPlayerUnits ();
		// Checks again a second later for units lost after the turn ended.
		this.CallActionDelayed (() => {
			if (playerUnitInventory.Count <= 0) {
				GameOver ("All your militia have fallen in battle.", false);
				return;
			}
		}
		, 1.0f);
	}

	#endregion

	public void ShowNextScrollText ()
	{
		// Each call shows the next tip from RankManager and makes the scroll visible;
		// HandleMoveMade hides it again outside tutorial levels.
		scrollText.text = string.Format ("Prisoner's tip:\n{0}", Singleton <RankManager>.Instance.GetNextScrollTip ());
		scrollObject.gameObject.SetActive (true);
	}

	void ControlsButtonClicked ()
	{
		Singleton <PopupManager>.Instance.ShowPopupOneButton ("Controls:\nArrow Keys or WASD to move cursor.\nZ or Enter to Select.\nX or Backspace to Cancel.\n\n A,B and DPad or Joystick on Xbox 360 or similar controller.", null, true);
	}
	#endregion 

}
