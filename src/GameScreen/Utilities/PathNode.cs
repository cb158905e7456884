using System.Collections.Generic;

namespace GameScreen.Utilities
{
    /// <summary>
    /// Shortest route between two cells over four neighbours. In the field, 0 is free, 1 (stone) and
    /// 2 (town) block; the start and the goal are always allowed.
    /// </summary>
    public static class PathNode
    {
        public struct Point
        {
            public int X;
            public int Y;

            public Point(int x, int y)
            {
                X = x;
                Y = y;
            }
        }

        /// <summary>
        /// Returns the route from start to goal, both included, or null when there is none.
        /// </summary>
        public static List<Point> FindPath(int[,] field, Point start, Point goal)
        {
            int width = field.GetLength(0);
            int height = field.GetLength(1);
            var previous = new Point?[width, height];
            var visited = new bool[width, height];
            var queue = new Queue<Point>();
            queue.Enqueue(start);
            visited[start.X, start.Y] = true;
            int[] dx = { 1, -1, 0, 0 };
            int[] dy = { 0, 0, 1, -1 };

            while (queue.Count > 0)
            {
                Point current = queue.Dequeue();
                if (current.X == goal.X && current.Y == goal.Y)
                {
                    var path = new List<Point>();
                    for (Point? step = current; step != null; step = previous[step.Value.X, step.Value.Y])
                    {
                        path.Insert(0, step.Value);
                    }
                    return path;
                }

                for (int i = 0; i < 4; i++)
                {
                    int x = current.X + dx[i];
                    int y = current.Y + dy[i];
                    if (x < 0 || y < 0 || x >= width || y >= height || visited[x, y])
                    {
                        continue;
                    }
                    if (field[x, y] != 0 && !(x == goal.X && y == goal.Y))
                    {
                        continue;
                    }
                    visited[x, y] = true;
                    previous[x, y] = current;
                    queue.Enqueue(new Point(x, y));
                }
            }

            return null;
        }
    }
}
