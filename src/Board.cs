/*
 * Builds and owns an 8x8 grid of cells, fills it with actors either from a fixed level layout or
 * by random generation, and turns mouse and keyboard input into cell selection, undo and hover
 * icons. Awake builds the grid once. SetupBoard is the per-floor entry point: it clears terrain,
 * respawns actors, replays the grid fly-in animation and then notifies Game. Highlight and icon
 * state (highlightedPoints, attackPoints, attacker, icons, iconCells, paladinIcons) is shared
 * between the Highlight and Show methods, their Remove counterparts and Update. Random generation
 * fills the unthreatenedCells pool, which GetUnthreatenedCell then consumes cell by cell.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Gamelogic;
using Gamelogic.Grids;
using System.Linq;
using DG.Tweening;


/// <summary>
/// Other code reaches this component through Board.Instance.
/// </summary>
public class Board : Singleton<Board> {

	public StoneShiftCell cellPrefab;
	/// <summary>
	/// The cell count on each axis. AddActors also hardcodes the corner points (0,7), (7,0) and
	/// (7,7), so these corners assume both axes are 8.
	/// </summary>
	private const int width = 8;
	private const int height = 8;
	public RectGrid<StoneShiftCell> grid;
	/// <summary>
	/// Converts between grid points and world positions. Update uses it to find the point under the
	/// mouse, and BuildGrid uses it to find each cell's target position.
	/// </summary>
	public IMap3D<RectPoint> map;
	public List<Actor> units = new List<Actor>();
	public List<Player> players = new List<Player>();
	public List<CellTerrain> terrain = new List<CellTerrain>();
	public Transform playersTransform;
	public Transform unitsTransform;
	public bool attackState;
	/// <summary>
	/// Set by HighlightAttacks and read for icon colours and by AttackerIsHelper.
	/// RemoveHighlightedAttacks does not reset it.
	/// </summary>
	public Attacker attacker;
	public List<RectPoint> highlightedPoints = new List<RectPoint>();
	public List<RectPoint> attackPoints = new List<RectPoint>();
	public GameObject cursor;
	/// <summary>
	/// Cleared together with icons in RemoveIcons.
	/// </summary>
	public List<StoneShiftCell> iconCells = new List<StoneShiftCell>();
	public List<SpriteRenderer> icons = new List<SpriteRenderer>();
	/// <summary>
	/// The point the current icons were built for. Update removes the icons once the pointer leaves
	/// this point.
	/// </summary>
	public RectPoint iconPoint = new RectPoint(0,0);
	private int generationAttempts;
	/// <summary>
	/// Only used during random generation. It holds candidate cells for player units that no enemy
	/// attacks, that are unoccupied and that are not corners.
	/// </summary>
	private List<StoneShiftCell> unthreatenedCells;
	public List<SpriteRenderer> paladinIcons = new List<SpriteRenderer>();

	private Vector3 worldPosition;
	private RectPoint point;
	private float xKeyboardDelay;
	private float yKeyboardDelay;
	/// <summary>
	/// With these values, holding an arrow key moves the cursor once, then again after 0.3 s, then
	/// every 0.15 s. ProcessScrolling resets the delay to SCROLL_TICK, so only 0.15 s must build up
	/// before the next repeat.
	/// </summary>
	private const float SCROLL_DELAY = .3f;
	private const float SCROLL_TICK = .15f;
	private bool xAxisHeld;
	private bool yAxisHeld;
	/// <summary>
	/// The cell under the keyboard cursor, or null once a mouse button is pressed. While it is set,
	/// Update uses this cell in place of the mouse position.
	/// </summary>
	private StoneShiftCell cursorPos;

	public override void Awake() {
		base.Awake();
		attackState = false;
		// BuildGrid must run before anything indexes grid or map.
		BuildGrid();
		AddPlayers();
	}

	/// <summary>
	/// Creates a GameObject named from the current players count, gives it a Player component and
	/// parents it under playersTransform.
	/// </summary>
	private void AddPlayers() {

		var player = new GameObject("Player " + players.Count);
		player.AddComponent<Player>();
		player.transform.parent = playersTransform;

	}

	public void SetupBoard() {
		Helpers.SetTimeScale(1f);
		Game.Instance.gameOver = false;
	    Game.Instance.UpdateScoreText();
        Game.Instance.inputDisabled = false;
	    Board.Instance.attackState = false;

	    // Each terrain piece is detached from its cell before its GameObject is destroyed, so no
	    // cell keeps a reference to it.
	    foreach(var control in terrain) {
	        control.cell.RemoveTerrain();
			Destroy(control.gameObject);
		}
		terrain.Clear();

		// A loaded level uses its fixed layout; otherwise the board is generated randomly.
		if(Game.LoadedLevel()) {
			AddActorsForLevel();
		} else {
			AddActors();
		}
		BuildGridAnimation();
		Game.Instance.HandleFloorStarted();
	}

	/// <summary>
	/// Destroys every existing unit and then places actors from the layout of
	/// Levels.dict[Game.overrideLevel]. Unknown layout characters only log an error.
	/// </summary>
	private void AddActorsForLevel() {
		foreach(var actor in units) {
			actor.cell.RemoveActor();
			if(actor.gameObject != null) {
				Destroy(actor.gameObject);
			}
		}
		units.Clear();

		var currentLevel = Levels.dict[Game.overrideLevel];
		for(int y = 0; y < height; y++) {
			for(int x = 0; x < width; x++) {
				// Layout rows run top-down while grid y runs bottom-up. For example, layout[0][2]
				// lands on RectPoint(2, 7).
				var currentPoint = new RectPoint(x, height - 1 - y);
				switch(currentLevel.layout[y][x])  {

	                case 'a':
	                    SpawnActor(ActorType.Archer, grid[currentPoint]);
	                    break;
	                case 'b':
	                    SpawnActor(ActorType.Barbarian, grid[currentPoint]);
	                    break;
	                case 'c':
	                    SpawnActor(ActorType.Cavalry, grid[currentPoint]);
	                    break;
	                case 'd':
	                    SpawnActor(ActorType.Dwarf, grid[currentPoint]);
	                    break;
	                case 'e':
	                    SpawnActor(ActorType.Weaver, grid[currentPoint]);
	                    break;
	                case 'f':
						SpawnActor(ActorType.ForceMage, grid[currentPoint]);
						break;
					case 'g':
						SpawnActor(ActorType.Goo, grid[currentPoint]);
						break;
	                case 'h':
	                    SpawnActor(ActorType.Beholder, grid[currentPoint]);
	                    break;
	                case 'i':
						SpawnActor(ActorType.Imp, grid[currentPoint]);
						break;
	                case 'l':
						SpawnActor(ActorType.Lancer, grid[currentPoint]);
						break;
	                case 'm':
						SpawnActor(ActorType.Mage, grid[currentPoint]);
						break;
	                case 'n':
						SpawnActor(ActorType.Ninja, grid[currentPoint]);
						break;
	                case 'o':
						SpawnActor(ActorType.Orc, grid[currentPoint]);
						break;
					case 'p':
						SpawnActor(ActorType.Paladin, grid[currentPoint]);
						break;
	                case 'r':
						SpawnActor(ActorType.Reaper, grid[currentPoint]);
						break;
	                case 's':
						SpawnActor(ActorType.Ghost, grid[currentPoint]);
						break;
	                case 'u':
						SpawnActor(ActorType.Cube, grid[currentPoint]);
						break;
	                case 'v':
						SpawnActor(ActorType.Overlord, grid[currentPoint]);
						break;
	                case 'w':
						SpawnActor(ActorType.Warrior, grid[currentPoint]);
						break;
	                case 'z':
						SpawnActor(ActorType.Wizard, grid[currentPoint]);
						break;

					// An underscore marks an empty cell.
					case '_':
						break;
					case '0':
						SpawnActor(ActorType.Barracks, grid[currentPoint]);
						break;
					case '1':
						SpawnActor(ActorType.Box, grid[currentPoint]);
						break;
						default:
						Debug.LogError("no actor spawned for character {0} (grid.addactorsforlevel)", currentLevel.layout[y][x]);
						break;
				}
			}
            Game.Instance.UpdateInventory();
		}

		// The same query runs again on each pass, so distinct captains depend on the chosen
		// actor's isCaptain becoming true. First throws if no eligible enemy remains.
		for(var i = 0; i < currentLevel.numCaptains; i++) {
			var enemy = units.First(x => x.isCaptain == false && x.isEnemy && x.type != ActorType.Box);
			enemy.SetCaptain(false);
		}

		foreach(var actor in units.FindAll(x => x.isEnemy)) {
			actor.firstTurn = false;
		}

		Game.Instance.scrollText.text = currentLevel.levelText;

		Game.Instance.movesRemaining = currentLevel.startingTurns;
		Game.Instance.UpdateScoreText();
	}

	/// <summary>
	/// Regenerates the whole enemy layout until the unthreatened pool holds at least one cell per
	/// player inventory entry. There is no cap on attempts; the count is only logged. After that it
	/// picks captains, adds monster spawners and places player units and an optional Barracks.
	/// </summary>
	private void AddActors() {
		generationAttempts = 0;
		bool valid = false;
		while(!valid) {
			generationAttempts++;
			foreach(var actor in units) {
				actor.cell.RemoveActor();
				if(actor.gameObject != null) {
					Destroy(actor.gameObject);
				}
			}
			units.Clear();

			unthreatenedCells = StoneShiftCell.ToCells(grid.ToList());

			// Every ActorType value from FIRST_ENEMY_ACTOR_TYPE to LAST_ENEMY_ACTOR_TYPE inclusive
			// is spawned, so those enemy types must be contiguous in the enum.
			for(int i = GenerationValues.FIRST_ENEMY_ACTOR_TYPE; i <= GenerationValues.LAST_ENEMY_ACTOR_TYPE; i++) {
				SpawnActorsAtUnoccupiedCells((ActorType)i, GenerationValues.NumOfType((ActorType)i));
			}

			foreach(Actor actor in units) {
				actor.firstTurn = false;
				if(actor is Enemy) {
						// Every cell an enemy can attack is removed from the player placement
						// pool.
						foreach(var point in ((Enemy)actor).GetEnemyAttacks()) {
						unthreatenedCells.Remove(grid[point]);
					}
				}
				if(actor.type == ActorType.Cube) {
					var cube = actor.GetComponentInChildren<Cube>();
					cube.splitFirstTurn = false;
					actor.UpdateColor();
				}
			}

			unthreatenedCells.RemoveAll(x => x.isOccupied == true);
			unthreatenedCells.RemoveAll(x => x.actor != null);
			// The four corner cells are never offered to player units.
			unthreatenedCells.Remove(grid.GetCell(new RectPoint(0, 0)));
			unthreatenedCells.Remove(grid.GetCell(new RectPoint(0, 7)));
			unthreatenedCells.Remove(grid.GetCell(new RectPoint(7, 0)));
			unthreatenedCells.Remove(grid.GetCell(new RectPoint(7, 7)));
			unthreatenedCells.Shuffle();
			// Shuffling units means the First queries for captains below pick a random enemy.
			units.Shuffle();

			if(unthreatenedCells.Count >= Game.Instance.playerUnitInventory.Count) {
				valid = true;
			}
		}

		for(int i = 0; i < GenerationValues.NumCaptains(); i++) {
			var enemy = units.First(x => x.isCaptain == false && x.isEnemy);
			enemy.SetCaptain(false);
		}

		for(int i = 0; i < GenerationValues.NumMonsterSpawners(); i++) {
			SpawnMonsterSpawner();
		}

		// GetUnthreatenedCell already removes the cell it returns, but a Cavalry may be placed on
		// a different cell. Pruning occupied cells again keeps the next pick off that cell.
		foreach(var type in Game.Instance.playerUnitInventory) {
			var actor = SpawnActorAtUnthreatenedCell(type);
			if(actor != null) {
				unthreatenedCells.RemoveAll(x => x.isOccupied == true);
				unthreatenedCells.RemoveAll(x => x.actor != null);
			}
		}

		// With fewer player units than a new game grants, a Barracks is placed anywhere free, and
		// the next scroll text appears 0.1 s later.
		if(Game.Instance.playerUnitInventory.Count < GenerationValues.NewGamePlayerUnits()) {
			SpawnActorAtUnoccupiedCell(ActorType.Barracks);
			Game.Instance.CallActionDelayed(() => {
				Game.Instance.ShowNextScrollText();
			}, .1f);
		}

		Debug.Log(string.Format("Generation Attempts: {0}", generationAttempts));
	}

	public void SpawnActorsAtUnoccupiedCells(ActorType type, int num) {
		for(int i = 0; i < num; i++) {
			SpawnActorAtUnoccupiedCell(type);
		}
	}

	public Actor SpawnActorAtUnoccupiedCell(ActorType type) {
		return SpawnActor(type, GetUnoccupiedCell());
	}

	/// <summary>
	/// Takes the pool cell farthest from the player units placed so far. A Cavalry instead goes to
	/// a random free in-grid cell two steps orthogonally or one step diagonally from that cell.
	/// Those candidates are not checked against enemy threats. For example, from (3,3) the
	/// candidates are (3,5), (5,3), (3,1), (1,3), (4,4), (2,4), (2,2) and (4,2).
	/// </summary>
	public Actor SpawnActorAtUnthreatenedCell(ActorType type) {
		StoneShiftCell newTile = GetUnthreatenedCell();

		Actor actor;
		if(type == ActorType.Cavalry) {
			List<RectPoint> pointsToTry = new List<RectPoint>();
			foreach(RectPoint dir in RectPoint.MainDirections) {
				pointsToTry.Add(newTile.point + dir + dir);
			}
			foreach(RectPoint dir in RectPoint.DiagonalDirections) {
				pointsToTry.Add(newTile.point + dir);
			}

			pointsToTry.RemoveAll(x => grid.Contains(x) == false);
			// The grid.Contains filter above must run first, because indexing grid with an
			// off-board point is not valid here.
			pointsToTry.RemoveAll(x => grid[x].isOccupied == true);

			pointsToTry.Shuffle();

			if(pointsToTry.Count > 0) {
				actor = SpawnActor(type, grid[pointsToTry[0]]);
			} else {
				actor = SpawnActor(type, newTile);
			}
		} else {
			actor = SpawnActor(type, newTile);
		}
		return actor;
	}

	/// <summary>
	/// Maps each ActorType to its component class and adds a new unit of that class to the cell. A
	/// type with no case logs an error and returns null.
	/// </summary>
	public Actor SpawnActor(ActorType type, StoneShiftCell cell) {
		switch(type) {
			case ActorType.Cavalry: {
				return cell.AddNewUnit<Cavalry>();
			}
			case ActorType.Mage: {
				return cell.AddNewUnit<Mage>();
			}
			case ActorType.Wizard: {
				return cell.AddNewUnit<Wizard>();
			}
			case ActorType.Warrior: {
				return cell.AddNewUnit<Warrior>();
			}
			case ActorType.Orc: {
				return cell.AddNewUnit<Orc>();
			}
			case ActorType.Imp: {
				return cell.AddNewUnit<Imp>();
			}
			case ActorType.Archer: {
				return cell.AddNewUnit<Archer>();
			}
			case ActorType.Paladin: {
				return cell.AddNewUnit<Paladin>();
			}
			case ActorType.Goo: {
				return cell.AddNewUnit<Goo>();
			}
			case ActorType.Dwarf: {
				return cell.AddNewUnit<Dwarf>();
			}
			case ActorType.Ninja: {
				return cell.AddNewUnit<Ninja>();
			}
			case ActorType.Barbarian: {
				return cell.AddNewUnit<Barbarian>();
			}
			case ActorType.Weaver: {
				return cell.AddNewUnit<Weaver>();
			}
			case ActorType.Ghost: {
				return cell.AddNewUnit<Ghost>();
			}
			case ActorType.Box: {
				return cell.AddNewUnit<Box>();
			}
			case ActorType.Beholder: {
				return cell.AddNewUnit<Beholder>();
			}
			case ActorType.Barracks: {
				return cell.AddNewUnit<Barracks>();
			}
			case ActorType.ForceMage: {
				return cell.AddNewUnit<ForceMage>();
			}
			case ActorType.Lancer: {
				return cell.AddNewUnit<Lancer>();
			}
			case ActorType.Cube: {
				return cell.AddNewUnit<Cube>();
			}
			case ActorType.Reaper: {
				return cell.AddNewUnit<Reaper>();
			}
			case ActorType.Overlord: {
				return cell.AddNewUnit<Overlord>();
			}
		}
		Debug.LogError(string.Format("Actortype {0} not defined in grid.spawnactor", (int)type));
		return null;
	}

	CellTerrain SpawnMonsterSpawner() {
		var point = GetUnoccupiedCell();
		return point.AddNewTerrain<ControlPoint>();
	}

	/// <summary>
	/// Draws random cells until it finds one with no actor and no terrain. The loop never exits if
	/// no such cell exists.
	/// </summary>
	StoneShiftCell GetUnoccupiedCell() {
		StoneShiftCell cell = null;
		bool validLocation = false;
		while(!validLocation) {
			cell = grid[new RectPoint(Helpers.RandomIntFromRange(0, width), Helpers.RandomIntFromRange(0, height))];
			validLocation = !cell.isOccupied && !cell.hasTerrain;
		}
		return cell;
	}

	/// <summary>
	/// Sorts the pool by descending total path length to non-enemy units and removes the first
	/// cell, so the farthest cell wins. Before any player unit exists, every total is 0. For
	/// example, a cell with total 14 is placed ahead of one with total 10, because the comparator
	/// returns y minus x. First throws on an empty pool.
	/// </summary>
	StoneShiftCell GetUnthreatenedCell() {
		unthreatenedCells.Sort( delegate (StoneShiftCell x, StoneShiftCell y) {
			return GetTotalDistanceFromPlayerUnits(y) - GetTotalDistanceFromPlayerUnits(x);
		});

		var cell = unthreatenedCells.First();
		unthreatenedCells.Remove(cell);

		return cell;
	}

	int GetTotalDistanceFromPlayerUnits(StoneShiftCell cell) {
		int distance = 0;
		// Adds the point count of the A* path from the cell to each non-enemy unit. The sort
		// comparator calls this method, so the path searches repeat on every comparison.
		foreach(Actor a in units.Where(x => x.isEnemy == false)) {
			distance += Algorithms.AStar(grid, cell.point, a.cell.point).ToList().Count;
		}
		return distance;
	}

	/// <summary>
	/// Keyboard handling runs before the input-disabled check, but it returns on its own when a
	/// popup is open. The point is taken from the mouse each frame and then replaced by the
	/// keyboard cursor cell if one is active.
	/// </summary>
	void Update() {

		HandleKeyboardInput();
		if(Game.Instance.inputDisabled || PopupManager.Instance.mCurrentPopup != null){
			return;
		}

		worldPosition = GridBuilderUtils.ScreenToWorld(gameObject, Input.mousePosition);
		point = map[worldPosition];

		// Pressing either mouse button ends keyboard cursor mode and moves the cursor object
		// off-screen.
		if(Input.GetMouseButton(0) || Input.GetMouseButton(1)) {
			if(cursorPos != null) {
				cursor.transform.position = Constants.FAR_POS;
			}
			cursorPos = null;
		}

		if(cursorPos != null) {
			point = cursorPos.point;
		}

		if(Input.GetMouseButtonUp(0)) {
			LeftClick();
			// Releasing the left button on a cell selects it; releasing it off the board attempts
			// an undo.
			if(grid.Contains(point)) {
				SelectCell(grid[point]);
			} else {
				Game.Instance.TryRewindMove();
			}
		}

		if(Input.GetMouseButtonUp(1)) {
			RightClick();
		}

		if(Input.GetMouseButton(1)) {
			RightClickHold();
		}

		// The icons.Count check stops the attack icons from being rebuilt every frame while the
		// pointer stays on the same attack point.
		if(attackState && attackPoints.Count > 0 && icons.Count < 1 && attackPoints.Contains(point)) {
			iconPoint = point;
			ShowAttackIcons(attacker, point);
		}

		if(Input.GetMouseButton(0)) {
			LeftClickHold();
		}

		// Holding the right button keeps the hover icons even after the pointer moves.
		if(iconPoint != point && icons.Count > 0 && !Input.GetMouseButton(1)) {
			RemoveIcons();
		}

		if(Input.GetMouseButtonUp(0) || Input.GetButtonUp("Submit")) {
			Game.Instance.UpdateUndoButton();
		}
	}

	void SelectCell(StoneShiftCell cell) {
		cell.HandleCellClicked();
	}

	void RightClick() {
		if(Game.Instance.TryRewindMoveBool()) {
			SoundManager.Instance.PlaySound("chime");
		}
	}

	/// <summary>
	/// Shows hover icons only when no attack is pending and no cell is selected. They are rebuilt
	/// only when none exist or the point has changed.
	/// </summary>
	void RightClickHold() {
		if(attackState == false && Game.Instance.selectedCell == null && grid.Contains(point)) {
			if(icons.Count < 1 || iconPoint != point) {
				ShowIcons(point);
			}
		}
	}

	/// <summary>
	/// Brightens the icons while the left button is held: purple times 1.5, or red times 2.
	/// LeftClick restores the release colours, purple times 1.2 or plain red.
	/// </summary>
	void LeftClickHold() {
		if(icons != null && icons.Count > 0) {
			foreach(SpriteRenderer renderer in icons) {
				if(renderer != null && attacker != null) {
					renderer.color = attacker.IsPurple() ? (Constants.stoneShiftPurple * 1.5f) :  Constants.stoneShiftRed * 2f;
				}
			}
		}
	}

	void LeftClick() {
		if(icons != null && icons.Count > 0) {
			foreach(SpriteRenderer renderer in icons) {
				if(renderer != null && attacker != null) {
					renderer.color = attacker.IsPurple() ? Constants.stoneShiftPurple * 1.2f :  Constants.stoneShiftRed;
				}
			}
		}
	}

	void ShowIcons(RectPoint point) {
		iconPoint = point;
		// Clearing first keeps icons from stacking when the point changes.
		RemoveIcons();
		if(Game.Instance.playerUnitInventory.Contains(ActorType.Wizard)) {
			ShowMirrorIcons(point);
		}

		if(grid[point].isOccupied && grid[point].hasEnemyUnit) {
			ShowEnemyAttackIcons(point);
		}
	}

	/// <summary>
	/// On the frame a key is first pressed, scrolling is skipped so a single press moves the cursor
	/// only once. Delays build up only while an axis is held and stay below SCROLL_DELAY until
	/// ProcessScrolling uses them.
	/// </summary>
	void HandleKeyboardInput() {
		if(PopupManager.Instance.mCurrentPopup != null) {
			return;
		}

		bool arrowButtonDown = ProcessSingleArrowKeys();

		if(xKeyboardDelay < SCROLL_DELAY && xAxisHeld) {
			xKeyboardDelay += Time.deltaTime;
		}
		if(yKeyboardDelay < SCROLL_DELAY && yAxisHeld) {
			yKeyboardDelay += Time.deltaTime;
		}

		if(!arrowButtonDown) {
			ProcessScrolling();
		}

		if(Input.GetButtonUp("Submit") && cursorPos != null) {
			SelectCell(cursorPos);
		}

		// Cancel only attempts an undo while the keyboard cursor is active. A held Cancel shows
		// icons at the point Update stored on the previous frame.
		if(Input.GetButtonUp("Cancel") && cursorPos != null) {
			RightClick();
		}
		if(Input.GetButton("Cancel")) {
		    RightClickHold();
		}
	}

	/// <summary>
	/// Detects the press edge on each axis using the held flags and returns true if the cursor
	/// moved. Only raw values of exactly 1 or -1 move the cursor, but any nonzero value marks the
	/// axis as held. Releasing an axis clears its flag and delay.
	/// </summary>
	private bool ProcessSingleArrowKeys() {
		bool arrowButtonDown = false;

		if(Input.GetAxisRaw("Horizontal") != 0 && xAxisHeld == false) {
			if(Input.GetAxisRaw("Horizontal") == 1) {
				HandleCursorMove(RectPoint.East);
				Debug.Log("RightButtonDown");
				xKeyboardDelay = 0;
				arrowButtonDown = true;
			}
			if(Input.GetAxisRaw("Horizontal") == -1) {
				HandleCursorMove(RectPoint.West);
				xKeyboardDelay = 0;
				arrowButtonDown = true;
			}
			xAxisHeld = true;
		}

		if(Input.GetAxisRaw("Vertical") != 0 && yAxisHeld == false) {
			if(Input.GetAxisRaw("Vertical") == 1) {
				HandleCursorMove(RectPoint.North);
				yKeyboardDelay = 0;
				arrowButtonDown = true;
			}
			if(Input.GetAxisRaw("Vertical") == -1) {
				HandleCursorMove(RectPoint.South);
				yKeyboardDelay = 0;
				arrowButtonDown = true;
			}
			yAxisHeld = true;
		}

		if(Input.GetAxisRaw("Horizontal") == 0) {
			xAxisHeld = false;
			xKeyboardDelay = 0;
		}
		if(Input.GetAxisRaw("Vertical") == 0) {
			yAxisHeld = false;
			yKeyboardDelay = 0;
		}

		return arrowButtonDown;
	}

	/// <summary>
	/// For example, with a key held from t = 0, the delay reaches 0.3 and the cursor moves. The
	/// delay then drops to 0.15, so the next move comes after another 0.15 s.
	/// </summary>
	private void ProcessScrolling() {
		if(xKeyboardDelay >= SCROLL_DELAY) {
			if(Input.GetAxisRaw("Horizontal") == 1) {
				HandleCursorMove(RectPoint.East);
				xKeyboardDelay = SCROLL_TICK;
			}
			if(Input.GetAxisRaw("Horizontal") == -1) {
				HandleCursorMove(RectPoint.West);
				xKeyboardDelay = SCROLL_TICK;
			}
		}
		if(yKeyboardDelay >= SCROLL_DELAY) {
			if(Input.GetAxisRaw("Vertical") == 1) {
				HandleCursorMove(RectPoint.North);
				yKeyboardDelay = SCROLL_TICK;
			}
			if(Input.GetAxisRaw("Vertical") == -1) {
				HandleCursorMove(RectPoint.South);
				yKeyboardDelay = SCROLL_TICK;
			}
		}
	}

	/// <summary>
	/// The first move places the cursor at (3,3) whatever the direction. Later moves wrap across
	/// the edges through Helpers.mod; for example, moving East from (7,2) gives mod(8, 8) = 0, so
	/// the cursor lands on (0,2).
	/// </summary>
	void HandleCursorMove(RectPoint dir) {
		if(cursorPos == null) {
			cursorPos = grid[new RectPoint(3,3)];
		} else {
			RectPoint newPoint = cursorPos.point + dir;
			if(!grid.Contains(newPoint)) {
				var newX = Helpers.mod(newPoint.X, Board.Instance.grid.Width);
				var newY = Helpers.mod(newPoint.Y, Board.Instance.grid.Height);
				newPoint = new RectPoint(newX, newY);
			}
			cursorPos = grid[newPoint];
		}
		cursor.transform.position = cursorPos.transform.position;
	}

	/// <summary>
	/// Casts the actor to Enemy. ShowIcons calls this only after checking hasEnemyUnit.
	/// </summary>
	void ShowEnemyAttackIcons(RectPoint point) {
		foreach(var p in ((Enemy)grid[point].actor).GetEnemyAttacks()) {
			icons.Add(Helpers.Create("Icon", grid[p].transform).GetComponent<SpriteRenderer>());
			icons.Last().transform.localPosition = Vector3.zero;
			icons.Last().color = Constants.stoneShiftRed;
			iconCells.Add(grid[point]);
		}
	}

	void ShowMirrorIcons(RectPoint point) {
		// Reflects the point through the board centre, so (x, y) becomes (7 - x, 7 - y) and (1,2)
		// pairs with (6,5). On an even board no cell maps to itself.
		var mirrorPoint = new RectPoint(grid.Width - point.X - 1, grid.Height - point.Y - 1);
		icons.Add(Helpers.Create("Icon", grid[point].transform).GetComponent<SpriteRenderer>());
		icons.Last().transform.localPosition = Vector3.zero;
		icons.Last().color = Constants.stoneShiftPurple;
		iconCells.Add(grid[point]);
		icons.Add(Helpers.Create("Icon", grid[mirrorPoint].transform).GetComponent<SpriteRenderer>());
		icons.Last().transform.localPosition = Vector3.zero;
		icons.Last().color = Constants.stoneShiftPurple;
		iconCells.Add(grid[mirrorPoint]);
	}

	void BuildGrid() {
		grid = RectGrid<StoneShiftCell>.Rectangle(width, height);
		// Spacing is 1.1 times the cell size, which leaves gaps between cells. The map is centred
		// in the main camera's window.
		map = new RectMap(cellPrefab.Dimensions * 1.1f)
			.WithWindow(Camera.main.rect)
			.AlignMiddleCenter(grid)
			.To3DXY();

		foreach (RectPoint p in grid) {
			var cell = Instantiate(cellPrefab) as StoneShiftCell;
			Vector3 target = map[p];
			cell.transform.parent = transform;
			cell.transform.localScale = Vector3.one;

			// Cells are not moved here. finalPos is the target that BuildGridAnimation flies each
			// cell to.
			cell.finalPos = target;
			cell.defaultColor = Constants.stoneShiftBlue;
			cell.SetColor(cell.defaultColor);
			cell.name = p.ToString();
			cell.Init(grid, p);
			grid[p] = cell;
		}
	}

	private Sequence buildGrid;
	/// <summary>
	/// Places each cell at a Helpers.CirclePoint position of radius 2500 around its finalPos, using
	/// a random 0 to 1 value. The sequence then fires each cell's TweenToPosition in turn, 0.02 s
	/// apart, so 64 cells take about 1.28 s to start.
	/// </summary>
	public void BuildGridAnimation() {
		buildGrid = DOTween.Sequence();
		foreach(RectPoint p in grid) {

			var cell = grid[p];

			var pos = Helpers.CirclePoint(Helpers.RandomFloatFromRangeInclusive(0, 1), 2500f, cell.finalPos);
			cell.transform.position = pos;

			buildGrid.AppendCallback(cell.TweenToPosition);
			buildGrid.AppendInterval(.02f);
		}

	}

	/// <summary>
	/// Colours the actor's in-grid moves yellow and keeps them for RemoveHighlightedMoves. For a
	/// Paladin, it also puts an interdiction icon on every Wizard unit's cell, tracked apart from
	/// the hover icons.
	/// </summary>
	public void HighlightMoves(Actor a) {
		highlightedPoints = a.GetMoves();
		highlightedPoints.RemoveAll(x => grid.Contains(x) == false);
		foreach(RectPoint p in highlightedPoints) {
			grid[p].SetColor(Constants.stoneShiftYellow);
		}

		if(a is Paladin) {
			foreach(var wizard in units.Where(x => x.type == ActorType.Wizard)) {
				paladinIcons.Add(Helpers.Create("Icon", wizard.cell.transform).GetComponent<SpriteRenderer>());
				paladinIcons.Last().sprite = Helpers.GetSprite("interdiction");
				paladinIcons.Last().transform.localPosition = Vector3.zero;
				paladinIcons.Last().color = Constants.stoneShiftRed;
			}
		}
	}

	public void RemoveHighlightedMoves() {
		// Off-grid points are pruned again before indexing, in case the list was set without going
		// through HighlightMoves.
		highlightedPoints.RemoveAll(x => grid.Contains(x) == false);
	    foreach(RectPoint p in highlightedPoints) {
	        if(grid[p].Color != grid[p].defaultColor) {
		        grid[p].SetColor(grid[p].defaultColor);
	        }
	    }
        highlightedPoints.Clear();
	}

	/// <summary>
	/// Returns false without changing any state for non-attackers. Otherwise it stores the
	/// attacker, colours its in-grid attack points and returns whether any remain.
	/// </summary>
	public bool HighlightAttacks(Actor a) {
		if(!(a is Attacker)) {
			return false;
		}

		Board.Instance.attacker = (Attacker)a;
		attackPoints = ((Attacker)a).GetPointsToAttack();

		attackPoints.RemoveAll(x => grid.Contains(x) == false);

		foreach(RectPoint p in attackPoints) {
			grid[p].SetColor(Constants.stoneShiftRed);
			// A purple attacker's red colour is overwritten with purple.
			if(a.IsPurple()) {
				grid[p].SetColor(Constants.stoneShiftPurple);
			}
		}

		return attackPoints.Count > 0;
	}
	/// <summary>
	/// Restores only cells whose colour was changed, then drops all icons.
	/// </summary>
	public void RemoveHighlightedAttacks() {
	    foreach(RectPoint p in attackPoints) {
	        if(grid[p].Color != grid[p].defaultColor) {
		        grid[p].SetColor(grid[p].defaultColor);
	        }
	    }
		RemoveIcons();
		attackPoints.Clear();
	}

	public void ShowAttackIcons(Attacker a, RectPoint p) {
		// This local variable hides the attackPoints field. It holds the points damaged by
		// attacking p, not the attack targets.
		var attackPoints = a.GetPointsToDamage(p);
		foreach(RectPoint point in attackPoints) {
			if(grid.Contains(point)) {
				icons.Add(Helpers.Create("Icon", grid[point].transform).GetComponent<SpriteRenderer>());
				icons.Last().transform.localPosition = Vector3.zero;
				iconCells.Add(grid[point]);
				if(a.IsPurple()) {
					icons.Last().color = Constants.stoneShiftPurple;
				}
				if(a is ForceMage) {
					icons.Add(Helpers.Create("Icon", grid[point].transform).GetComponent<SpriteRenderer>());
					icons.Last().sprite = Helpers.GetSprite("plain-arrow");
					icons.Last().transform.localPosition = Vector3.zero;
					icons.Last().color = Constants.stoneShiftPurple;
					// The angle uses the count after the arrow is added. Update calls this only
					// when no icons exist, so the first damage point gives 45*2/2 + 45 = 90
					// degrees and the second gives 45*4/2 + 45 = 135 degrees.
					var angle = 45 * icons.Count / 2f + 45;
					icons.Last().transform.SetLocalRotationZ(angle);
				}
			}
		}
	}

	/// <summary>
	/// Destroys every icon object and clears both icon lists. paladinIcons are left for
	/// RemovePaladinIcons.
	/// </summary>
	public void RemoveIcons() {
		foreach(SpriteRenderer r in icons) {
			Destroy(r.gameObject);
		}
		icons.Clear();
		iconCells.Clear();
	}

	public void RemovePaladinIcons() {
		foreach(SpriteRenderer r in paladinIcons) {
			Destroy(r.gameObject);
		}
		paladinIcons.Clear();
	}

	/// <summary>
	/// Returns true only when the current attacker is a Wizard, ForceMage or Reaper, and false when
	/// it is null.
	/// </summary>
	public bool AttackerIsHelper() {
		if(attacker is Wizard) {
			return true;
		}
		if(attacker is ForceMage) {
			return true;
		}
		if(attacker is Reaper) {
			return true;
		}

		return false;
	}
}
