/*
 * Highlights a group of cells and guides the player through them one tap at a time, in list order.
 * The caller sets AccentCells and AccentController before StartState. StartState only places the
 * accent frame. Each Transition call then picks the first cell that still needs a tap, locks the
 * whole field except that cell, and moves the pointer onto it. The state finishes when no such
 * cell remains. EndState removes the pointer and the accent and unlocks the whole field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GameScreen;
using UnityEngine;

namespace Tutorial
{
    public class TapAccentState : TutorialState
    {
        /// <summary>
        /// This list must hold at least one cell for the center and size calculations. Its order is
        /// the order in which the player is led.
        /// </summary>
        public List<Cell> AccentCells;
        public AccentController AccentController;
        
        private readonly bool modeNeedDeselection;

        private PointerController pointController;
        private readonly GameObject pointerPrefab;

        /// <summary>
        /// Remembers which cell carries the pointer, so the pointer is rebuilt only when the target
        /// changes, not on every frame.
        /// </summary>
        private int lastClickedCellIndex;

        public TapAccentState(string analyticsEventName, GameObject pointerPrefab, bool modeNeedDeselection = false) : base(analyticsEventName)
        {
            this.pointerPrefab = pointerPrefab;
            this.modeNeedDeselection = modeNeedDeselection;
        }

        public override void StartState()
        {
            Vector3 center = CalculateCenter();
            Vector2 size = CalculateSize();
            
            AccentController.SetAccent(center, size);
        }

        private Vector3 CalculateCenter()
        {
            List<Cell> cellList = AccentCells
                .OrderBy(cell => cell.X).ThenBy(cell => cell.Y).ToList();
            Cell leftUpperCell = cellList.First();
            Cell rightUnderCell = cellList.Last();

            return (rightUnderCell.transform.position + leftUpperCell.transform.position) / 2;
        }

        /// <summary>
        /// Example: cells spanning X 1 to 2 and Y 0 to 2 give 2 by 3 cells times 1.2, that is 2.4
        /// and 3.6 times the size of one cell.
        /// </summary>
        private Vector2 CalculateSize()
        {
            Vector2 size = Vector2.zero;
            List<Cell> cellList = AccentCells
                .OrderBy(cell => cell.X).ThenBy(cell => cell.Y).ToList();
            Cell leftUpperCell = cellList.First();
            Cell rightUnderCell = cellList.Last();

            float distanceMultiplier = 1.2f;
            
            size.x = leftUpperCell.GetSize().x * (rightUnderCell.X - leftUpperCell.X + 1) * distanceMultiplier;
            size.y = leftUpperCell.GetSize().y * (rightUnderCell.Y - leftUpperCell.Y + 1) * distanceMultiplier;

            return size;
        }
        
        public override bool Transition()
        {
            // This locks the clicked accent cells in both modes. Any cell that should stay
            // tappable gets unlocked again further down.
            AccentCells.Where(c => c.IsClicked).ToList().ForEach(c => c.IsClickable = false);
            
            // In normal mode the target is the first unclicked cell. In deselection mode it is the
            // first still-clicked cell. FindIndex returns -1 when there is none.
            int index = modeNeedDeselection
                ? AccentCells.FindIndex(cell => cell.IsClicked)
                : AccentCells.FindIndex(cell => !cell.IsClicked);

            if (index >= 0 && index < AccentCells.Count)
            {
                Cell[,] field = FieldScript.Instance.Field;
                int x = field.GetLength(0);
                int y = field.GetLength(1);
                // The whole field is locked on every frame, so only the current target can be
                // tapped. Example: with A, B and C and only A clicked, B is the target.
                for (int i = 0; i < x; i++)
                {
                    for (int j = 0; j < y; j++)
                    {
                        var cell = field[i, j];
                        cell.IsClickable = false;
                    }
                }

                AccentCells[index].IsClickable = true;

                if (pointController == null)
                {
                    pointController = PointerMaker.PlacePointer(AccentCells[index].gameObject, pointerPrefab);
                    lastClickedCellIndex = index;
                }
                else if (lastClickedCellIndex != index)
                {
                    pointController.Destroy();
                    pointController = PointerMaker.PlacePointer(AccentCells[index].gameObject, pointerPrefab);
                    lastClickedCellIndex = index;
                }

                return false;
            }

            // Every accent cell is now in its target state, so the state is complete.
            return true;
        }

        public override void EndState()
        {
            // The pointer stays null if Transition never found a target, for example when every
            // cell was already in its target state on the first frame.
            if (pointController != null)
            {
                pointController.Destroy();
            }
            AccentController.SetActive(false);
            
            Cell[,] field = FieldScript.Instance.Field;
            int x = field.GetLength(0);
            int y = field.GetLength(1);
            // Unlocking every cell here undoes the lock from Transition, so the field is left
            // fully playable for whatever comes next.
            for (int i = 0; i < x; i++)
            {
                for (int j = 0; j < y; j++)
                {
                    var cell = field[i, j];
                    cell.IsClickable = true;
                }
            }
            base.EndState();
        }
    }
}
