/*
 * Highlights a block of cells with an accent frame and a pointer, and waits until the player has
 * selected all of them, or deselected all of them in deselection mode. The caller sets AccentCells
 * and AccentController before StartState. StartState sizes the accent from the cells' grid span
 * and unlocks only those cells. Transition locks each cell as it reaches its target state, and
 * EndState removes the pointer and the accent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GameScreen;
using UnityEngine;

namespace Tutorial
{
    public class SwipeAccentState : TutorialState
    {
        private readonly bool modeNeedDeselection;
        private PointerController pointControllerComponent;
        /// <summary>
        /// This list must hold at least one cell, because the center and size calculations take its
        /// first and last elements.
        /// </summary>
        public List<Cell> AccentCells;
        public AccentController AccentController;
        private readonly GameObject pointerPrefab;

        public SwipeAccentState(string analyticsEventName, GameObject pointerPrefab, bool modeNeedDeselection = false): base(analyticsEventName)
        {
            this.modeNeedDeselection = modeNeedDeselection;
            this.pointerPrefab = pointerPrefab;
        }

        public override void StartState()
        {
            Vector3 center = CalculateCenter();
            Vector2 size = CalculateSize();
            
            AccentController.SetAccent(center, size);
            // The pointer is parented to the first listed cell but positioned at the block's
            // center.
            pointControllerComponent = PointerMaker.PlacePointer(AccentCells[0].gameObject, pointerPrefab, center, 0.0f);
            
            Cell[,] field = FieldScript.Instance.Field;
            int x = field.GetLength(0);
            int y = field.GetLength(1);
            for (int i = 0; i < x; i++)
            {
                for (int j = 0; j < y; j++)
                {
                    var cell = field[i, j];
                    cell.IsClickable = AccentCells.Contains(cell);
                }
            }
        }

        /// <summary>
        /// After sorting by X and then Y, the first and last cells are opposite corners when the
        /// accent cells form a filled rectangle. The center is the midpoint of their world
        /// positions.
        /// </summary>
        private Vector3 CalculateCenter()
        {
            List<Cell> cellList = AccentCells
                .OrderBy(cell => cell.X).ThenBy(cell => cell.Y).ToList();
            Cell leftUpperCell = cellList.First();
            Cell rightUnderCell = cellList.Last();

            return (rightUnderCell.transform.position + leftUpperCell.transform.position) / 2;
        }
        
        /// <summary>
        /// Example: cells at (2,3), (3,3) and (4,3) span 3 columns and 1 row, giving 3.6 and 1.2
        /// times the cell size. The factor 1.2 adds margin around the block.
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
            // A cell that has reached its target state is locked, so the player cannot undo it
            // while working through the rest.
            if(modeNeedDeselection)
                AccentCells.Where(c => !c.IsClicked).ToList().ForEach(c => c.IsClickable = false);
            else 
                AccentCells.Where(c => c.IsClicked).ToList().ForEach(c => c.IsClickable = false);
            
            return modeNeedDeselection ? 
                AccentCells.All(cell => !cell.IsClicked) :
                AccentCells.All(cell => cell.IsClicked);
        }

        public override void EndState()
        {
            pointControllerComponent.Destroy();
            AccentController.SetActive(false);
            base.EndState();
        }
    }
}
