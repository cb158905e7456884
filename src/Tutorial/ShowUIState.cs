/*
 * Shows a tutorial message or picture through TutorialUIController and locks the field while it is
 * shown. Transition counts only the time the panel spends in the Visible animator state. It hides
 * the panel after a tap, once cantHideDelay has passed, or on its own at autoHideDelay. Then it
 * reports completion when the panel is Invisible. With needStayUntilNextStateComplete, the panel
 * stays up and the hiding moves to NextStateRunningParrallelShouldWait.
 */
using GameScreen;
using UnityEngine;

namespace Tutorial
{
    public class ShowUIState : TutorialState
    {
        private float timeVisible = 0f;
        private bool pressedToSkipAlready;
        private readonly TutorialUIController tutorialUiController;
        private readonly bool needStayUntilNextStateComplete;
        private readonly float cantHideDelay;
        private readonly float autoHideDelay;
        private bool wasVisibleEnough;
        private readonly Sprite image;
        private readonly string message;
        private bool setTriggerAlready;
        
        /// <summary>
        /// This shorthand passes cantHideDelay 0 and autoHideDelay 4, so a tap hides the panel at
        /// once and it hides by itself after 4 visible seconds.
        /// </summary>
        public ShowUIState(TutorialUIController tutorialUiController, Sprite image, string message, string analyticsEventName, bool needStayUntilNextStateComplete) : 
            this(tutorialUiController, image, message, analyticsEventName, 0, 4f, needStayUntilNextStateComplete)
        {
        }

        public ShowUIState(TutorialUIController tutorialUiController, Sprite image, string message, string analyticsEventName, float cantHideDelay = 0f, float autoHideDelay = 4f, bool needStayUntilNextStateComplete = false) : 
            base(analyticsEventName)
        {
            this.tutorialUiController = tutorialUiController;
            this.image = image;
            this.message = message;
            this.cantHideDelay = cantHideDelay;
            this.autoHideDelay = autoHideDelay;
            this.needStayUntilNextStateComplete = needStayUntilNextStateComplete;
        }

        public override void StartState()
        {
            timeVisible = 0f;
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
            if (tutorialUiController != null)
            {
                tutorialUiController.ShowUI(image, message);
            }
        }

        public override bool Transition()
        {
            // Time and taps count only while the animator reports Visible, so the appearing
            // animation does not use up either delay.
            if (!wasVisibleEnough && tutorialUiController.IsAnimatorAtState(TutorialUIController.AnimState.Visible))
            {
                timeVisible += Time.deltaTime;
                // Only the first tap is recorded and plays the sound. A tap made before
                // cantHideDelay is remembered, so the panel hides as soon as that delay is
                // reached.
                if (Input.GetMouseButtonDown(0) && !pressedToSkipAlready)
                {
                    pressedToSkipAlready = true;
                    SoundManager.Instance.PlaySound(SoundManager.Instance.LevelSelectionUiButtons);
                }
                // && binds tighter than ||. Example with cantHideDelay 1 and autoHideDelay 4: a
                // tap at 0.5 s hides the panel at 1 s, and with no tap it hides at 4 s.
                if (timeVisible >= cantHideDelay && pressedToSkipAlready || timeVisible >= autoHideDelay)
                {
                    wasVisibleEnough = true;
                    if (!needStayUntilNextStateComplete)
                    {
                        tutorialUiController.HideUI();
                    }
                }
            }
            else if (wasVisibleEnough)
            {
                // In stay mode this returns true on the first call after the delays are met, while
                // the panel is still shown.
                if (tutorialUiController.IsAnimatorAtState(TutorialUIController.AnimState.Invisible) || needStayUntilNextStateComplete)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Used only in stay mode. The first call that finds the panel Visible fires Hide once,
        /// guarded by setTriggerAlready. The method keeps returning true until the animator reaches
        /// Invisible.
        /// </summary>
        public override bool NextStateRunningParrallelShouldWait()
        {
            if (needStayUntilNextStateComplete)
            {
                if(tutorialUiController.IsAnimatorAtState(TutorialUIController.AnimState.Visible))
                {
                    if (!setTriggerAlready)
                    {
                        tutorialUiController.HideUI();
                        setTriggerAlready = true;
                    }
                    return true;
                }
                return !tutorialUiController.IsAnimatorAtState(TutorialUIController.AnimState.Invisible);
            }

            return false;
        }
    }
}
