/*
 * Locks the whole field and holds the tutorial for a fixed number of seconds.
 */
using GameScreen;
using UnityEngine;

namespace Tutorial
{
    public class DelayState : TutorialState
    {
        private float currentTime;
        private readonly float delay;

        public DelayState(float delay, string eventNameForAnalytics) : base(eventNameForAnalytics)
        {
            // This runs when the state is built, so every cell is locked from construction onward,
            // before StartState is called.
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
            this.delay = delay;
        }


        public override void StartState()
        {
            // The timer is reset here, so the countdown measures time since the state started, not
            // since it was built.
            currentTime = 0;
        }

        public override bool Transition()
        {
            currentTime += Time.deltaTime;
            return currentTime >= delay;
        }
    }
}
