/*
 * Hands the board back to the player by unlocking every cell, and finishes only when FieldScript
 * reports that all rivers and all towns are right.
 */
using GameScreen;

namespace Tutorial
{
    public class PlayingFreelyState : TutorialState
    {
        public PlayingFreelyState(string analyticsEventName) : base(analyticsEventName) { }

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
                    cell.IsClickable = true;
                }
            }
        }

        public override bool Transition()
        {
            return FieldScript.Instance.IsAllRiversRight && FieldScript.Instance.IsAllTownsRight;
        }
    }
}
