/*
 * A tutorial step that allows clicks only on chosen field cells. It completes once every right
 * cell is clicked and no wrong cell is.
 */
using System.Collections.Generic;
using System.Linq;
using GameScreen;

namespace Tutorial
{
    public class SequencingState : TutorialState
    {
        public List<Cell> WrongCells;
        public List<Cell> RightCells;

        public SequencingState(string analyticsEventName) : base(analyticsEventName) { }

        public override void StartState()
        {
            var field = FieldScript.Instance.Field;
            int width = field.GetLength(0);
            int height = field.GetLength(1);
            for (int i = 0; i < width; ++i)
                for (int j = 0; j < height; ++j)
                {
                    var cell = field[i, j];
                    // WrongCells and RightCells must be assigned before StartState. Every other
                    // cell becomes unclickable.
                    cell.IsClickable = WrongCells.Contains(cell) || RightCells.Contains(cell);
                }
        }

        public override bool Transition()
        {
            // All returns true on an empty list, so an empty RightCells needs only that no wrong
            // cell is clicked.
            return RightCells.All(cell => cell.IsClicked) && WrongCells.All(cell => !cell.IsClicked);
        }
    }
}
