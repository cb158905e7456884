/*
 * Lets the player toggle only a given set of right and wrong cells, and finishes when every right
 * cell is clicked and every wrong cell is not. In easy mode it allows at most one new selection to
 * remain among these cells: whenever more than one is clicked, the clicked right cells get locked,
 * and all except Cell.LastPlacedCell are unclicked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GameScreen;
using UnityEngine;

namespace Tutorial
{
    public class TryFixState : TutorialState
    {
        private List<Cell> wrongCells;
        private List<Cell> rightCells;
        private List<Cell> cellsClicked;
        private readonly bool easyModeForTryFix;

        public TryFixState(string analyticsEventName, List<Cell> rightCells, List<Cell> wrongCells, bool easyModeForTryFix = false) 
            : base(analyticsEventName)
        {
            this.rightCells = rightCells;
            this.wrongCells = wrongCells;
            this.easyModeForTryFix = easyModeForTryFix;
        }

        public override void StartState()
        {
            Cell[,] field = FieldScript.Instance.Field;
            int x = field.GetLength(0);
            int y = field.GetLength(1);
            for (int i = 0; i < x; i++)
            {
                for (int j = 0; j < y; j++)
                {
                    var cell = field[i, j];
                    // Any cell outside the two lists is locked for this state.
                    cell.IsClickable = wrongCells.Contains(cell) || rightCells.Contains(cell);
                }
            }
        }

        public override bool Transition()
        {
            if (easyModeForTryFix)
            {
               cellsClicked = wrongCells.Where(cell => cell.IsClicked).ToList();
               
               cellsClicked.AddRange(rightCells.Where(cell => cell.IsClicked).ToList());

               // Example: right cell R1 is clicked and the player clicks wrong cell W1. That makes
               // 2 clicked cells, so R1 is locked. If Cell.LastPlacedCell is W1, R1 is then set
               // unclicked and the field refreshed.
               if (cellsClicked.Count > 1)
               {
                   List<Cell> rightNotCorruptedCells = rightCells.Where(cell => cell.IsClicked).ToList();
                   
                   rightNotCorruptedCells.ForEach(c => c.IsClickable = false);

                   if (Cell.LastPlacedCell != null && cellsClicked.Contains(Cell.LastPlacedCell))
                   {
                       cellsClicked.Where(cell => cell != Cell.LastPlacedCell).ToList().ForEach(cell => cell.SetClicked(false, true));
                       FieldScript.Instance.OnRefresh();
                   }
               }
            }

            // Both conditions are checked on every call, in easy mode too, so the state ends on
            // the first frame the board matches.
            return rightCells.All(cell => cell.IsClicked) && wrongCells.All(cell => !cell.IsClicked);
        }
    }
}
