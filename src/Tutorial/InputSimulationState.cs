/*
 * Plays scripted clicks on a list of cells while the player's input is locked, and can move the
 * camera at the same time. The caller fills the public fields before StartState. StartState starts
 * the Simulate coroutine, and Transition just polls the ready flag that the coroutine sets at the
 * end.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GameScreen;
using UnityEngine;

namespace Tutorial
{
    public class InputSimulationState : TutorialState
    {
        public CameraZoomer Zoomer;
        public Vector3 ZoomTarget;
        public bool ZoomIn = true;
        /// <summary>
        /// This list is used up: Simulate removes each cell after clicking it, so the caller's list
        /// is empty when the state finishes.
        /// </summary>
        public List<Cell> TargetCells;
        public float DelayBetweenIterations;

        public InputSimulationState(string analyticsEventName) : base(analyticsEventName) { }

        private bool ready = false;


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
                    cell.IsClickable = false;
                }
            }
            // The coroutine is hosted on FieldScript.Instance. If TargetCells is already empty, it
            // sets ready during this call, before its first yield.
            FieldScript.Instance.StartCoroutine(Simulate());
            
            if (Zoomer != null)
            {
                if (ZoomIn)
                {
                    Zoomer.ZoomTo(ZoomTarget, 1.3f);
                }
                else
                {
                    Zoomer.ZoomBack();
                }
            }
        }

        public override bool Transition()
        {
            return ready;
        }

        /// <summary>
        /// Clicks the cells in list order and refreshes the field after each click. The wait also
        /// follows the last click, so ready turns true one DelayBetweenIterations after the final
        /// click.
        /// </summary>
        IEnumerator Simulate()
        {
            while (TargetCells.Count > 0)
            {
                var firstCell = TargetCells.First();
                firstCell.SimulateClick();
                TargetCells.Remove(firstCell);
                
                FieldScript.Instance.OnRefresh();
                yield return new WaitForSeconds(DelayBetweenIterations);
            }

            ready = true;
        }
    }
}
