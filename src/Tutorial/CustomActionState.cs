/*
 * Runs a supplied action once after a delay, then waits a second delay before reporting that it is
 * finished. The whole timeline is driven from Transition, which must be called every frame because
 * it adds Time.deltaTime itself.
 */
using System;

namespace Tutorial
{
    public class CustomActionState : TutorialState
    {
        private readonly Action action;
        private readonly float preExecuteDelay;
        private readonly float postExecuteDelay;
        private float timeElapsed;
        private bool actionExecuted;

        public CustomActionState(Action action, float preExecuteDelay = 0f, float postExecuteDelay = 0f, string analyticsEventName = null) 
            : base(analyticsEventName)
        {
            this.action = action;
            this.preExecuteDelay = preExecuteDelay;
            this.postExecuteDelay = postExecuteDelay;
        }

        public override void StartState()
        {
        }

        public override bool Transition()
        {
            timeElapsed += UnityEngine.Time.deltaTime;
            // The flag makes the action run exactly once, even though the time check stays true on
            // every later frame.
            if (!actionExecuted && timeElapsed >= preExecuteDelay)
            {
                //Execute action
                action.Invoke();
                actionExecuted = true;
            }
            // Example: preExecuteDelay 1 and postExecuteDelay 2 run the action on the first frame
            // at or past 1 s and finish at or past 3 s.
            return timeElapsed >= preExecuteDelay + postExecuteDelay;
        }
    }
}
