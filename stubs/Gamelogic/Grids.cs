// Stand-in for the Gamelogic Grids library: rectangular points and grids, the map between grid
// points and world positions, A* path finding and the sprite cell base class.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Gamelogic
{
    /// <summary>
    /// Rotates a transform about Z while keeping its other Euler angles, beside a small rectangular
    /// point and grid, a map between grid points and positions centred on a window, a
    /// four-direction A* search, and a sprite cell whose colour goes through its sprite renderer.
    /// </summary>
    public static class TransformExtensions
    {
        public static void SetLocalRotationZ(this Transform transform, float angle)
        {
            var euler = transform.localEulerAngles;
            transform.localEulerAngles = new Vector3(euler.x, euler.y, angle);
        }
    }
}

namespace Gamelogic.Grids
{
    public struct RectPoint : IEquatable<RectPoint>
    {
        public static readonly RectPoint North = new RectPoint(0, 1), East = new RectPoint(1, 0), South = new RectPoint(0, -1), West = new RectPoint(-1, 0);
        public static readonly RectPoint[] MainDirections = { North, East, South, West };
        public static readonly RectPoint[] DiagonalDirections = { new RectPoint(1, 1), new RectPoint(1, -1), new RectPoint(-1, -1), new RectPoint(-1, 1) };

        public RectPoint(int x, int y)
        {
            X = x;
            Y = y;
        }

        public int X { get; }
        public int Y { get; }

        public static RectPoint operator +(RectPoint a, RectPoint b) => new RectPoint(a.X + b.X, a.Y + b.Y);
        public static RectPoint operator -(RectPoint a, RectPoint b) => new RectPoint(a.X - b.X, a.Y - b.Y);
        public static bool operator ==(RectPoint a, RectPoint b) => a.X == b.X && a.Y == b.Y;
        public static bool operator !=(RectPoint a, RectPoint b) => !(a == b);
        public bool Equals(RectPoint other) => this == other;
        public override bool Equals(object obj) => obj is RectPoint p && p == this;
        public override int GetHashCode() => X * 397 ^ Y;
        public override string ToString() => $"({X}, {Y})";
    }

    public class RectGrid<T> : IEnumerable<RectPoint>
    {
        readonly T[,] cells;

        RectGrid(int width, int height)
        {
            cells = new T[width, height];
        }

        public static RectGrid<T> Rectangle(int width, int height) => new RectGrid<T>(width, height);

        public int Width => cells.GetLength(0);
        public int Height => cells.GetLength(1);

        // Indexing a point off the grid throws.
        public T this[RectPoint point]
        {
            get => cells[point.X, point.Y];
            set => cells[point.X, point.Y] = value;
        }

        public bool Contains(RectPoint point) => point.X >= 0 && point.Y >= 0 && point.X < Width && point.Y < Height;
        public T GetCell(RectPoint point) => this[point];

        public IEnumerator<RectPoint> GetEnumerator()
        {
            for (int y = 0; y < Height; y++)
            {
                for (int x = 0; x < Width; x++)
                {
                    yield return new RectPoint(x, y);
                }
            }
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public interface IMap3D<TPoint>
    {
        Vector3 this[TPoint point] { get; }
        TPoint this[Vector3 worldPoint] { get; }
    }

    // Cell centres are cellSize apart, the grid centred on the window's centre in the XY plane.
    public class RectMap : IMap3D<RectPoint>
    {
        readonly Vector2 cellSize;
        Vector2 centre, gridSize;

        public RectMap(Vector2 cellSize)
        {
            this.cellSize = cellSize;
        }

        public RectMap WithWindow(Rect window)
        {
            centre = window.center;
            return this;
        }

        public RectMap AlignMiddleCenter<T>(RectGrid<T> grid)
        {
            gridSize = new Vector2(grid.Width, grid.Height);
            return this;
        }

        public IMap3D<RectPoint> To3DXY() => this;

        public Vector3 this[RectPoint point] =>
            new Vector3(centre.x + (point.X - (gridSize.x - 1) / 2f) * cellSize.x, centre.y + (point.Y - (gridSize.y - 1) / 2f) * cellSize.y);

        public RectPoint this[Vector3 worldPoint] =>
            new RectPoint((int)Math.Round((worldPoint.x - centre.x) / cellSize.x + (gridSize.x - 1) / 2f, MidpointRounding.AwayFromZero),
                (int)Math.Round((worldPoint.y - centre.y) / cellSize.y + (gridSize.y - 1) / 2f, MidpointRounding.AwayFromZero));
    }

    public static class Algorithms
    {
        // A* over the grid's orthogonal neighbours; the path includes both ends.
        public static IEnumerable<RectPoint> AStar<T>(RectGrid<T> grid, RectPoint start, RectPoint goal)
        {
            var cameFrom = new Dictionary<RectPoint, RectPoint>();
            var cost = new Dictionary<RectPoint, int> { [start] = 0 };
            var open = new PriorityQueue<RectPoint, int>();
            open.Enqueue(start, 0);
            while (open.TryDequeue(out var current, out _) && current != goal)
            {
                foreach (var direction in RectPoint.MainDirections)
                {
                    var next = current + direction;
                    if (grid.Contains(next) && (!cost.ContainsKey(next) || cost[current] + 1 < cost[next]))
                    {
                        cost[next] = cost[current] + 1;
                        cameFrom[next] = current;
                        open.Enqueue(next, cost[next] + Math.Abs(goal.X - next.X) + Math.Abs(goal.Y - next.Y));
                    }
                }
            }
            var path = new List<RectPoint>();
            if (cost.ContainsKey(goal))
            {
                for (var point = goal; point != start; point = cameFrom[point])
                {
                    path.Insert(0, point);
                }
                path.Insert(0, start);
            }
            return path;
        }
    }

    public static class GridBuilderUtils
    {
        // With the camera at identity, the world position is the screen position less the object's.
        public static Vector3 ScreenToWorld(GameObject gameObject, Vector3 screenPosition) => screenPosition - gameObject.transform.position;
    }

    public class SpriteCell : MonoBehaviour
    {
        public Vector2 Dimensions = new Vector2(1f, 1f);

        public Color Color
        {
            get => GetComponent<SpriteRenderer>().color;
            set => GetComponent<SpriteRenderer>().color = value;
        }
    }
}
