/*
 * Serializable level data in which rivers and towns are lists of grid cells and stones are single
 * cells. River and Town copy each incoming Cell into a new instance, so they share no Cell objects
 * with the list passed in.
 */
namespace JsonClasses
{
    using System;
    using System.Collections.Generic;

    [Serializable]
    public class River
    {
        /// <summary>
        /// Not set by the constructor, so it stays 0 unless it is assigned or deserialized.
        /// </summary>
        public int NumberOfTowns;
        public List<Cell> Cells;

        public River(List<Cell> cells)
        {
            this.Cells = new List<Cell>();
            foreach (Cell cell in cells)
            {
                Cells.Add(new Cell(cell.X,cell.Y));
            }
        }
    }

    [Serializable]
    public class Cell
    {
        public int X;
        public int Y;

        public Cell(int x, int y)
        {
            X = x;
            Y = y;
        }
    }

    [Serializable]
    public class Stone
    {
        public int X;
        public int Y;
    }

    [Serializable]
    public class Town
    {
        public List<Cell> Cells;

        public Town(List<Cell> cells)
        {
            this.Cells = new List<Cell>();
            foreach (Cell cell in cells)
            {
                Cells.Add(new Cell(cell.X, cell.Y));
            }
        }
    }
}
