/*
 * A grid cell holding at most one actor and one terrain piece; it creates them as new sprite
 * objects at its final position, registers them with the board and runs the player's click flow. A
 * click selects an unexhausted hero, a second click on a highlighted cell moves it, and if it then
 * has targets the board waits in attack state for a click on a target or on the attacker itself.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Gamelogic.Grids;
using DG.Tweening;

public class StoneShiftCell : SpriteCell {

	public RectPoint point;
	public Vector3 finalPos;
	public Color defaultColor;
	public Actor actor;
	public CellTerrain terrain;

	public bool isOccupied {
		get { return actor != null; }
	}

	public bool hasTerrain {
		get { return terrain != null; }
	}

	public bool hasEnemyUnit {
		get { return actor != null && actor.isEnemy; }
	}

	public void Init(RectGrid<StoneShiftCell> grid, RectPoint point) {
		this.point = point;
	}

	public void SetColor(Color color, float duration = .15f) {
		if(duration <= 0) {
			// A zero or negative duration sets the colour at once; otherwise DOTween fades the
			// sprite to it.
			Color = color;
		} else {
			GetComponent<SpriteRenderer>().DOColor(color, duration);
		}
	}

	public void TweenToPosition() {
		transform.DOMove(finalPos, .5f);
	}

	public void RemoveActor() {
		// Only the reference is cleared; the actor's GameObject is left in place.
		actor = null;
	}

	public void RemoveTerrain() {
		terrain = null;
	}

	public T AddNewUnit<T>() where T : Actor {
		var unit = NewObjectOnCell(typeof(T).Name).AddComponent<T>();
		unit.cell = this;
		actor = unit;
		Board.Instance.units.Add(unit);
		return unit;
	}

	public T AddNewTerrain<T>() where T : CellTerrain {
		var newTerrain = NewObjectOnCell(typeof(T).Name).AddComponent<T>();
		newTerrain.cell = this;
		terrain = newTerrain;
		Board.Instance.terrain.Add(newTerrain);
		return newTerrain;
	}

	private GameObject NewObjectOnCell(string name) {
		var newObject = new GameObject(name);
		// Placed at finalPos, the spot TweenToPosition sends the cell to, rather than at the
		// cell's current position.
		newObject.transform.parent = Board.Instance.unitsTransform;
		newObject.transform.position = finalPos;
		newObject.AddComponent<SpriteRenderer>();
		return newObject;
	}

	public static List<StoneShiftCell> ToCells(IEnumerable<RectPoint> points) {
		return points.Select(p => Board.Instance.grid[p]).ToList();
	}

	public void HandleCellClicked() {
		var board = Board.Instance;
		var game = Game.Instance;
		if(board.attackState) {
			// A target is attacked; the attacker's own cell ends its action without attacking.
			if(board.attackPoints.Contains(point)) {
				board.attacker.Attack(point);
			} else if(board.attacker.cell != this) {
				// During an attack, clicks on any other cell are ignored and attack state stays
				// on.
				return;
			}
			board.attacker.Exhaust();
			board.attackState = false;
			Game.Deselect();
			game.HandleMoveMade();
			return;
		}

		if(game.selectedCell != null && board.highlightedPoints.Contains(point)) {
			var unit = game.selectedCell.actor;
			game.previousCell = game.selectedCell;
			Game.Deselect();
			unit.Move(point);
			// Undo can put the unit back while it chooses a target.
			if(board.HighlightAttacks(unit)) {
				board.attackState = true;
			} else {
				unit.Exhaust();
				game.HandleMoveMade();
			}
			return;
		}

		// A click that is neither an attack nor a highlighted move clears the selection, then
		// selects this cell if it holds a ready player unit.
		Game.Deselect();
		if(actor != null && !actor.isEnemy && !actor.exhausted) {
			game.selectedCell = this;
			SetColor(Constants.stoneShiftLightBlue);
			board.HighlightMoves(actor);
		}
	}
}
