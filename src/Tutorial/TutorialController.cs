/*
 * Runs a scripted tutorial as a sequence of state objects held on a stack. GenerateTutorial pushes
 * every step in reverse order at startup, so the last one pushed (the welcome message) is popped
 * first and the congratulations message last. Each frame, Update asks the current state whether it
 * has finished and lets the previously ended state hold up the hand-off if it wants. It then ends
 * the current state, which sends its analytics event, and pops the next one. When the stack is
 * empty the tutorial is marked passed, a pack timer is started and LoadLevel(0, 0) is called,
 * while the custom action steps share the two pointer fields and the glow sprite, so their order
 * on the stack matters.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GameScreen;
using GameScreen.PopupHint.OnRiverText;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using Utilities;

public class TutorialController : MonoBehaviour
{
    [SerializeField] private CameraZoomer zoomer;
    [SerializeField] private AccentController accentController;
    [SerializeField] private Tutorial.TutorialUIController tutorialUiController;
    [SerializeField] private Button gameRulesButton;
    [SerializeField] private Sprite goodSign;
    [SerializeField] private Sprite wrongSign;
    [SerializeField] private Sprite attentionSign;

    [SerializeField] private GameObject welcomeParticleEffect;
    [SerializeField] private GameObject congratulationsParticleEffect;
    [SerializeField] private SpriteRenderer riverGlowSprite;

    [SerializeField] private GameObject verticalFingerPrefab;
    [SerializeField] private GameObject horizontalFingerPrefab;
    [SerializeField] private GameObject tapFingerPrefab;

    [SerializeField] private GameObject pointingArrow;

    /// <summary>
    /// Pointers over the towns-count texts of two rivers. Only the custom action steps create,
    /// hide, show and destroy them, so they are null until a step that places them has run.
    /// </summary>
    private PointerController pointerForBottomRiverTownsAmountText;
    private PointerController pointerForLeftRiverTownsAmountText;

    /// <summary>
    /// Holds the remaining steps, with the top being the next to run. Its Count is also read when
    /// naming steps for analytics and when deciding whether to show the congratulations effect.
    /// </summary>
    private Stack<Tutorial.TutorialState> stateStack;
    private Tutorial.TutorialState currentState;
    /// <summary>
    /// The state that ran just before currentState. It is kept only until it stops asking the next
    /// state to wait, and Update then clears it.
    /// </summary>
    private Tutorial.TutorialState previousState;

    private void Awake()
    {
        // Created in Awake so the stack exists before Start's coroutine calls GenerateTutorial
        // through StartTutorial.
        stateStack = new Stack<Tutorial.TutorialState>();
    }

    private IEnumerator Start()
    {
        // Start runs as a coroutine. The tutorial is built and its first state started after 0.1
        // seconds, and the welcome particle effect appears one second later, 1.1 seconds after
        // Start begins.
        yield return new WaitForSeconds(.1f);
        StartTutorial();

        yield return new WaitForSeconds(1f);
        welcomeParticleEffect.SetActive(true);
    }

    private void Update()
    {
        // Transition is polled every frame, including frames spent waiting on previousState below,
        // and returning true means the current state is done.
        if (currentState != null && currentState.Transition())
        {
            if (previousState != null)
            {
                // The state that ended before the current one can hold back the hand-off. Once it
                // returns false it is dropped and never asked again.
                if (previousState.NextStateRunningParrallelShouldWait())
                {
                    return;
                }

                previousState = null;
            }

            // EndState runs before StartNextState pops, so the finished step's analytics event is
            // sent before the next step starts.
            currentState.EndState();
            StartNextState();
        }
    }

    private void StartTutorial()
    {
        GenerateTutorial();
        StartNextState();
    }

    private string GetStateNameWithPrefix(string statetNameForAnalytics)
    {
        // The step number is the stack size at push time plus 10, so it is fixed when the state is
        // built. Congratulations is pushed first and becomes v3_step_10_Congratulations, while the
        // welcome step is pushed 35th and becomes v3_step_44_Welcome. The numbers therefore count
        // down as the tutorial plays, and steps built without this name still take up a number.
        return "v3_step_" + (stateStack.Count + 10) + "_" + statetNameForAnalytics;
    }

    private void StartNextState()
    {
        // A count of 1 means the step about to be popped is the last one, the congratulations
        // message, so the effect appears together with it.
        if (stateStack.Count == 1)
        {
            congratulationsParticleEffect.SetActive(true);
        }

        // An empty stack ends the tutorial. currentState is cleared first so Update stops polling.
        if (stateStack.Count == 0)
        {
            currentState = null;
            EndTutorial();
            return;
        }

        // previousState keeps the state that just ended so Update can ask it whether the new one
        // must wait.
        previousState = currentState;
        currentState = stateStack.Pop();
        currentState.StartState();
    }

    private void EndTutorial()
    {
        LevelLoader.Instance.SetTutorialPassed(true);

        // Starts a timer for the pack at index PackAmountAvailableOnStart + 1, using that pack's
        // TimeToBecameAvalable converted to milliseconds. The index must lie within PackArray.
        Timer.StartTimer(LevelPacks.Packs.Instance.PackArray[LevelLoader.PackAmountAvailableOnStart + 1]
                .TimeToBecameAvalable.ToMilliseconds(), 0);

        LevelLoader.Instance.LoadLevel(0, 0);
    }

    /// <summary>
    /// Steps are pushed last-to-first, so read the pushes from the bottom up to follow what the
    /// player sees. Each cell is fetched from FieldScript.Instance.Field while building, so the
    /// field must already exist when StartTutorial runs.
    /// </summary>
    private void GenerateTutorial()
    {
        stateStack.Push(new Tutorial.ShowUIState(tutorialUiController, goodSign, ScriptLocalization.Tutorial_Congratulations,
            GetStateNameWithPrefix("Congratulations")));

        stateStack.Push(new Tutorial.DelayState(1f, GetStateNameWithPrefix("delay")));

        stateStack.Push(new Tutorial.TapAccentState(GetStateNameWithPrefix("tap_on_cells"), tapFingerPrefab, false)
        { AccentCells = new List<Cell> { FieldScript.Instance.Field[3, 2] }, AccentController = accentController });

        stateStack.Push(new Tutorial.TapAccentState(GetStateNameWithPrefix("tap_on_cells"), tapFingerPrefab, true)
        { AccentCells = new List<Cell> { FieldScript.Instance.Field[2, 3] }, AccentController = accentController });

        stateStack.Push(new Tutorial.ShowUIState(tutorialUiController, attentionSign, ScriptLocalization.Tutorial_AboutContating,
            GetStateNameWithPrefix("AboutContating")));

        stateStack.Push(new Tutorial.TapAccentState(GetStateNameWithPrefix("tap_on_cell"), tapFingerPrefab, false)
        { AccentCells = new List<Cell> { FieldScript.Instance.Field[2, 2], FieldScript.Instance.Field[2, 3] }, AccentController = accentController });

        stateStack.Push(new Tutorial.ShowUIState(tutorialUiController, attentionSign, ScriptLocalization.Tutorial_LetsTrySomething,
            GetStateNameWithPrefix("LetsTrySomething")));

        stateStack.Push(new Tutorial.InputSimulationState(GetStateNameWithPrefix("simulation"))
        {
            Zoomer = zoomer,
            ZoomIn = false,
            TargetCells = new List<Cell> { FieldScript.Instance.Field[2, 1], FieldScript.Instance.Field[3, 0] },
            DelayBetweenIterations = 0.2f
        });

        stateStack.Push(new Tutorial.ShowUIState(tutorialUiController, wrongSign, ScriptLocalization.Tutorial_ManyRivers,
                                                GetStateNameWithPrefix("ManyRivers")));

        stateStack.Push(new Tutorial.InputSimulationState(GetStateNameWithPrefix("simulation"))
        {
            Zoomer = zoomer,
            ZoomTarget = (FieldScript.Instance.Field[3, 0].transform.position + FieldScript.Instance.Field[2, 1].transform.position) / 2,
            TargetCells = new List<Cell> { FieldScript.Instance.Field[3, 0], FieldScript.Instance.Field[2, 1] },
            DelayBetweenIterations = 0.2f
        });

        stateStack.Push(new Tutorial.DelayState(.25f, GetStateNameWithPrefix("delay")));

        stateStack.Push(new Tutorial.ShowUIState(tutorialUiController, goodSign, ScriptLocalization.Tutorial_Good,
            GetStateNameWithPrefix("Good")));

        stateStack.Push(new Tutorial.SwipeAccentState(GetStateNameWithPrefix("swipe"), horizontalFingerPrefab, false)
        { AccentCells = new List<Cell> { FieldScript.Instance.Field[2, 0], FieldScript.Instance.Field[3, 0] }, AccentController = accentController });

        stateStack.Push(new Tutorial.ShowUIState(tutorialUiController, null, ScriptLocalization.Tutorial_LetsBuildIt, 
            GetStateNameWithPrefix("LetsBuildIt"), true));

        // Runs after the RiverNeedsJustOneTown message ends and undoes what the action below set
        // up before it, hiding the glow and the bottom-river pointer.
        stateStack.Push(new Tutorial.CustomActionState(() => {
            riverGlowSprite.gameObject.SetActive(false);
            pointerForBottomRiverTownsAmountText.Hide();
        }));

        stateStack.Push(new Tutorial.ShowUIState(tutorialUiController, null, ScriptLocalization.Tutorial_RiverNeedsJustOneTown,
                                                 GetStateNameWithPrefix("RiverNeedsJustOneTown"), 0f, 6f, false));
                                                                                                 
        stateStack.Push(new Tutorial.CustomActionState(() => {
            riverGlowSprite.transform.position = FieldScript.Instance.Field[2, 0].transform.position;
            riverGlowSprite.gameObject.SetActive(true);

            // First throws if no river text has OverallNumberOfTowns equal to 1, so the field must
            // contain such a river when this step runs.
            TownsOnRiverText oneTownText = FieldScript.Instance.TownsOnRiversTexts.Where(r => r.Key.OverallNumberOfTowns == 1).First().Value;
            // Places the pointer if the field is still null and otherwise shows the existing one
            // again. The field is also assigned by the pointer-placing action pushed further down,
            // which plays earlier.
            if (pointerForBottomRiverTownsAmountText == null)
            {
                pointerForBottomRiverTownsAmountText = PointerMaker.PlacePointer(oneTownText.gameObject, pointingArrow, 0, 0, 0);
            }
            else
            {
                pointerForBottomRiverTownsAmountText.Show();
            }
        }));

        stateStack.Push(new Tutorial.DelayState(.2f, GetStateNameWithPrefix("delay")));

        stateStack.Push(new Tutorial.ShowUIState(tutorialUiController, goodSign, ScriptLocalization.Tutorial_ThatsRight,
            GetStateNameWithPrefix("ThatsRight")));

        stateStack.Push(new Tutorial.SwipeAccentState(GetStateNameWithPrefix("swipe"), verticalFingerPrefab, false)
        { AccentCells = new List<Cell> { FieldScript.Instance.Field[0, 1], FieldScript.Instance.Field[0, 0] }, AccentController = accentController });

        stateStack.Push(new Tutorial.ShowUIState(tutorialUiController, null, ScriptLocalization.Tutorial_YouCanSwipe,
            GetStateNameWithPrefix("YouCanSwipe"), true));

        stateStack.Push(new Tutorial.DelayState(.2f, GetStateNameWithPrefix("delay")));

        stateStack.Push(new Tutorial.InputSimulationState(GetStateNameWithPrefix("simulation"))
        {
            Zoomer = zoomer,
            ZoomIn = false,
            TargetCells = new List<Cell> { FieldScript.Instance.Field[0, 2], FieldScript.Instance.Field[1, 2], FieldScript.Instance.Field[0, 3], FieldScript.Instance.Field[1, 3] },             DelayBetweenIterations = 0.2f
        });

        stateStack.Push(new Tutorial.ShowUIState(tutorialUiController, wrongSign, ScriptLocalization.Tutorial_ButAtLeastOneOnRiver,
            GetStateNameWithPrefix("ButAtLeastOneOnRiver")));

        // Unlike the other simulation steps, this one sets no Zoomer or zoom target.
        stateStack.Push(new Tutorial.InputSimulationState(GetStateNameWithPrefix("simulation"))
        {
            TargetCells = new List<Cell> { FieldScript.Instance.Field[0, 3], FieldScript.Instance.Field[1, 2] },
            DelayBetweenIterations = 0.2f
        });

        stateStack.Push(new Tutorial.ShowUIState(tutorialUiController, goodSign, ScriptLocalization.Tutorial_AlsoLikeThis,
            GetStateNameWithPrefix("AlsoLikeThis")));

        stateStack.Push(new Tutorial.InputSimulationState(GetStateNameWithPrefix("simulation"))
        {
            Zoomer = zoomer,
            ZoomTarget = (FieldScript.Instance.Field[0, 2].transform.position + FieldScript.Instance.Field[1, 3].transform.position) / 2,
            TargetCells = new List<Cell> { FieldScript.Instance.Field[1, 3], FieldScript.Instance.Field[0, 2] },
            DelayBetweenIterations = 0.2f
        });

        stateStack.Push(new Tutorial.ShowUIState(tutorialUiController, goodSign, ScriptLocalization.Tutorial_Good,
            GetStateNameWithPrefix("Good")));

        stateStack.Push(new Tutorial.TapAccentState(GetStateNameWithPrefix("tap_on_cells"), tapFingerPrefab, false)
        { AccentCells = new List<Cell> { FieldScript.Instance.Field[0, 3], FieldScript.Instance.Field[1, 3] }, AccentController = accentController });

        // Runs right after the AboutNumbers message ends and destroys both pointers placed by the
        // action that ran just before that message.
        stateStack.Push(new Tutorial.CustomActionState(() => {
            pointerForLeftRiverTownsAmountText.Destroy();
            pointerForBottomRiverTownsAmountText.Destroy();
        }));

        stateStack.Push(new Tutorial.ShowUIState(tutorialUiController, null, ScriptLocalization.Tutorial_AboutNumbers,
                                                 GetStateNameWithPrefix("AboutNumbers")));

        stateStack.Push(new Tutorial.CustomActionState(() => {
            // Finds the river texts showing three towns and one town, and each First throws if
            // there is no match. Both pointers are created fresh here, replacing whatever the
            // fields held.
            TownsOnRiverText threeTownsText = FieldScript.Instance.TownsOnRiversTexts.Where(r => r.Key.OverallNumberOfTowns == 3).First().Value;
            TownsOnRiverText oneTownText = FieldScript.Instance.TownsOnRiversTexts.Where(r => r.Key.OverallNumberOfTowns == 1).First().Value;
            pointerForLeftRiverTownsAmountText = PointerMaker.PlacePointer(threeTownsText.gameObject, pointingArrow, 0, 0, 0);
            pointerForBottomRiverTownsAmountText = PointerMaker.PlacePointer(oneTownText.gameObject, pointingArrow, 0, 0, 0);
            pointerForLeftRiverTownsAmountText.Show();
            pointerForBottomRiverTownsAmountText.Show();
        }));

        stateStack.Push(new Tutorial.DelayState(.5f, GetStateNameWithPrefix("delay")));

        stateStack.Push(new Tutorial.ShowUIState(tutorialUiController, null, ScriptLocalization.Tutorial_LetsPopulate, GetStateNameWithPrefix("LetsPopulate"), true));

        // Pushed last, so this welcome message is the first state popped and shown.
        stateStack.Push(new Tutorial.ShowUIState(tutorialUiController, null, ScriptLocalization.Tutorial_Welcome, GetStateNameWithPrefix("Welcome")));
    }
}

namespace Tutorial
{
    /// <summary>
    /// Base for each tutorial step. StartState begins the step, and Transition is polled each frame
    /// and returns true when the step is finished. EndState is called before the next step starts
    /// and by default sends the analytics event. NextStateRunningParrallelShouldWait lets an ended
    /// step delay the one after it.
    /// </summary>
    public abstract class TutorialState
    {
        public readonly string EventNameForAnalytics;

        protected TutorialState(string analyticsEventName)
        {
            EventNameForAnalytics = analyticsEventName;
        }

        public abstract void StartState();

        public virtual void EndState()
        {
            // A null name skips the analytics event.
            if (EventNameForAnalytics != null)
            {
                AnalyticsManager.Instance.SendEvent(EventNameForAnalytics);
            }
        }

        public abstract bool Transition();


        /// <summary>
        /// Defaults to false, so an ended step does not hold back its successor unless a subclass
        /// overrides this.
        /// </summary>
        public virtual bool NextStateRunningParrallelShouldWait()
        {
            return false;
        }
    }
}
