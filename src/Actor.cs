using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using Gamelogic.Grids;
using DG.Tweening;

public class Actor : MonoBehaviour {

	public ActorType type;
	public StoneShiftCell cell;
	public bool isEnemy;
	public bool isCaptain;
	public bool isOffensiveUnit;
	public bool exhausted;
	public bool firstTurn = true;
	public bool dying;
	public bool shielded;

	protected static readonly RectPoint[] all8 = RectPoint.MainDirections.Concat(RectPoint.DiagonalDirections).ToArray();

	protected RectGrid<StoneShiftCell> grid {
		get { return Board.Instance.grid; }
	}

	protected RectPoint point {
		get { return cell.point; }
	}

	// The type follows the class name. Box and Barracks stand on the enemy side too.
	void Awake() {
		type = (ActorType)Enum.Parse(typeof(ActorType), GetType().Name);
		isEnemy = this is Enemy;
		isOffensiveUnit = this is Attacker && !IsPurple();
		GetComponent<SpriteRenderer>().sprite = Helpers.GetSprite(type.ToString());
		UpdateColor();
	}

	public void SetCaptain(bool announce) {
		isCaptain = true;
		UpdateColor();
	}

	public void UpdateColor() {
		var color = isEnemy ? Constants.stoneShiftRed : Constants.textColor;
		if(isCaptain) {
			color = Constants.stoneShiftCoral;
		}
		if(shielded) {
			color = Constants.stoneShiftLightBlue;
		}
		GetComponent<SpriteRenderer>().color = exhausted ? color * .5f : color;
	}

	public void Exhaust() {
		exhausted = true;
		UpdateColor();
	}

	public void Refresh() {
		exhausted = false;
		UpdateColor();
	}

	public virtual void Move(RectPoint p) {
		// A unit that swapped places may already stand on the cell it leaves.
		if(cell.actor == this) {
			cell.RemoveActor();
		}
		cell = grid[p];
		cell.actor = this;
		transform.DOMove(cell.finalPos, .2f);
	}

	public virtual List<RectPoint> GetMoves() {
		return new List<RectPoint>();
	}

	public virtual bool IsPurple() {
		return false;
	}

	public void SetShielded(bool shielded) {
		this.shielded = shielded;
		UpdateColor();
	}

	/// <summary>
	/// A shielded unit survives. An enemy's death counts towards the turn's kills and the stats.
	/// </summary>
	public virtual void Kill() {
		if(shielded) {
			return;
		}
		Remove();
		if(isEnemy) {
			Game.Instance.unitsKilledThisTurn++;
			RankManager.IncrementStat(StatType.EnemyKilled);
		}
		SoundManager.Instance.PlaySound("heavy-hit");
	}

	protected void Remove() {
		dying = true;
		if(cell.actor == this) {
			cell.RemoveActor();
		}
		Board.Instance.units.Remove(this);
		Destroy(gameObject);
	}

	/// <summary>
	/// One cell per offset, on the grid and, if freeOnly, unoccupied.
	/// </summary>
	protected List<RectPoint> Steps(IEnumerable<RectPoint> offsets, bool freeOnly) {
		return offsets.Select(o => point + o).Where(p => grid.Contains(p) && !(freeOnly && grid[p].isOccupied)).ToList();
	}

	/// <summary>
	/// 1..n steps each way, stopping before the first occupied cell (moves) or at it (shots).
	/// </summary>
	protected List<RectPoint> Line(IEnumerable<RectPoint> directions, int n, bool shots) {
		var points = new List<RectPoint>();
		foreach(var dir in directions) {
			var p = point;
			for(int i = 0; i < n; i++) {
				p = p + dir;
				if(!grid.Contains(p)) {
					break;
				}
				if(grid[p].isOccupied) {
					if(shots) {
						points.Add(p);
					}
					break;
				}
				points.Add(p);
			}
		}
		return points;
	}

	/// <summary>
	/// Every other cell within range, counting diagonal steps as one.
	/// </summary>
	protected List<RectPoint> Within(int range) {
		return grid.Where(p => p != point && Distance(p, point) <= range).ToList();
	}

	protected static int Distance(RectPoint a, RectPoint b) {
		return Math.Max(Math.Abs(a.X - b.X), Math.Abs(a.Y - b.Y));
	}

	protected RectPoint DirectionTo(RectPoint target) {
		return new RectPoint(Math.Sign(target.X - point.X), Math.Sign(target.Y - point.Y));
	}

	protected bool HoldsEnemy(RectPoint p) {
		return grid.Contains(p) && grid[p].hasEnemyUnit;
	}

	protected bool HoldsUnit(RectPoint p) {
		return grid[p].isOccupied;
	}

	// Heroes may also stay where they are.
	protected List<RectPoint> AndStay(List<RectPoint> moves) {
		moves.Add(point);
		return moves;
	}
}
