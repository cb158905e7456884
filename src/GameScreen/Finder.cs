/*
 * Groups marked cells, meaning those that are clicked or tipped, into towns using a four-way flood
 * fill over an int copy of the grid. It then records, for each cell, which sides touch a cell of
 * the same town. Other methods match towns against configured towns and convert cell lists to
 * Points. ConvertCellsToInts sets the static width and height that CheckNextCell reads, so
 * conversion must run before the fill.
 */
using System.Collections.Generic;
using System.Linq;

using GameScreen.Utilities;

namespace GameScreen
{
    public static class Finder
    {
        private static int width;
        private static int height;

        public static List<List<Cell>> GetConnectedTowns(Cell[,] field)
        {
            int[,] intField = ConvertCellsToInts(field);

            List<List<Point>> result = CheckNextCell(new List<List<Point>>(), intField);

            List<List<Cell>> towns = new List<List<Cell>>();

            foreach (List<Point> town in result)
            {
                List<Cell> townCells = new List<Cell>();

                foreach (Point point in town)
                {
                    townCells.Add(field[point.x, point.y]);
                }

                towns.Add(townCells);
            }

            AssignNeighbours(ref towns);

            return towns;
        }

        /// <summary>
        /// For each cell, a side flag is true when its own town has a cell one step that way.
        /// Bottom means Y-1, Top means Y+1, Left means X-1 and Right means X+1.
        /// </summary>
        private static void AssignNeighbours(ref List<List<Cell>> towns)
        {
            foreach (List<Cell> town in towns)
            {
                town.ForEach(cell =>
                {
                    cell.Neighbours = new Cell.NeighboursStruct
                    {
                        Bottom = town.Exists(other => other.X == cell.X && other.Y + 1 == cell.Y),
                        Top = town.Exists(other => other.X == cell.X && other.Y - 1 == cell.Y),
                        Left = town.Exists(other => other.X + 1 == cell.X && other.Y == cell.Y),
                        Right = town.Exists(other => other.X - 1 == cell.X && other.Y == cell.Y)
                    };
                });
            }
        }

        /// <summary>
        /// In scan mode (getNeighbour false), this walks the grid column by column, moving y
        /// forward and wrapping to the next x at height; each 1 found starts a new group. In
        /// neighbour mode it appends to the last group and spreads in four directions. For example,
        /// a 2x2 grid with (0,0) and (1,0) marked gives [[(0,0),(1,0)]]. Every scan step recurses,
        /// so stack depth grows with the grid size.
        /// </summary>
        private static List<List<Point>> CheckNextCell(List<List<Point>> result, int[,] field, int x = 0, int y = 0, bool getNeighbour = false)
        {
            if (!getNeighbour)
            {
                if (y >= height)
                {
                    y = 0;
                    x++;
                }
            }
            else
            {
                // In neighbour mode, running past the height stops instead of wrapping to the next
                // column.
                if (y >= height) return result;
            }

            if (x >= width || y < 0 || x < 0) return result;

            if (field[x, y] == 1)
            {
                Point point = new Point(x, y);

                if (!getNeighbour)
                {
                    result.Add(new List<Point> { point });
                }
                else
                {
                    result.Last().Add(point);
                }

                // The cell is zeroed before spreading so that each cell joins exactly one group
                // and neighbours do not revisit it.
                field[x, y] = 0;
                result = CheckNextCell(result, field, x + 1, y, true);
                result = CheckNextCell(result, field, x, y + 1, true);
                result = CheckNextCell(result, field, x - 1, y, true);
                result = CheckNextCell(result, field, x, y - 1, true);
            }

            return !getNeighbour ? CheckNextCell(result, field, x, y + 1) : result;
        }

        private static int[,] ConvertCellsToInts(Cell[,] cells)
        {
            width = cells.GetLength(0);
            height = cells.GetLength(1);
            int[,] toReturn = new int[width, height];

            for (int i = 0; i < width; i++)
            {
                for (int j = 0; j < height; j++)
                {
                    // Clicked or tipped cells count as town cells (1); all others are 0.
                    toReturn[i, j] = cells[i, j].IsClicked || cells[i, j].IsTipped ? 1 : 0;
                }
            }

            return toReturn;
        }

        /// <summary>
        /// For each configured town, this adds the first town whose cells all match cells of that
        /// configured town and whose size equals RightTownLength. One town can match several
        /// configured towns and then appears more than once.
        /// </summary>
        public static List<List<Cell>> CompareConfigs(List<Town> towns, List<List<JsonClasses.Cell>> configTowns)
        {
            List<List<Cell>> matchingTowns = new List<List<Cell>>();

            foreach (List<JsonClasses.Cell> configTown in configTowns)
            {
                foreach (List<Cell> town in towns.Select(t => t.Cells))
                {
                    bool allCellsAligns = town.All(cell => configTown.Any(cell.IsEqual)) && town.Count == FieldScript.RightTownLength;

                    if (allCellsAligns)
                    {
                        matchingTowns.Add(town);
                        break;
                    }
                }
            }

            return matchingTowns;
        }

        public static List<List<Point>> ConvertCellsToPoints(List<List<Cell>> cells)
        {
            return cells
                .Select(town => town
                    .Select(cell => new Point(cell.X, cell.Y))
                    .ToList())
                .ToList();
        }

        public static List<List<Point>> ConvertCellsToPoints(List<List<JsonClasses.Cell>> cells)
        {
            return cells
                .Select(town => town
                    .Select(cell => new Point(cell.X, cell.Y))
                    .ToList())
                .ToList();
        }
    }

    /// <summary>
    /// Grid coordinates; IsEqual compares both fields.
    /// </summary>
    public struct Point
    {
        public readonly int x;
        public readonly int y;

        public Point(int x, int y)
        {
            this.x = x;
            this.y = y;
        }

        public bool IsEqual(Point other) => x == other.x && y == other.y;
    }
}
