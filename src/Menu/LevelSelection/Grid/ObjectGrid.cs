/*
 * Lays out and animates the level buttons of the pack chosen on the wheel selector, four per row.
 * When a rotation ends on a new pack, the current buttons fade out and sink in the previous pack's
 * layout. They are then destroyed and rebuilt for the new pack, the background slides to the
 * height for one or two rows, and only after that do the new buttons fade in and rise to their
 * rows. itemCount, rowCount and selectedPackID describe the selected pack and feed the layout
 * math, so FillSelectedPackInfo must run before any rebuild. AnimationStarted fires when the
 * background move begins, and AnimationFinished fires when the fade-in completes.
 */
using MultisceneManagers.Ads;
using MultisceneManagers.IAP;
using System.Collections;
using System.Collections.Generic;
using JsonClasses;
using LevelPacks;
using UnityEngine;
using Utilities;
using System.Linq;
using Utilities.AlphaAnimation;
using Core.Utils.UI;

namespace Menu.LevelSelection.Grid
{
    public class ObjectGrid : MonoBehaviour
    {
        [Header("Debug")]
        [Tooltip("Can't be less than 1.")]
        [SerializeField] private int rowCount = 1;

        [Header("References")]
        [SerializeField] private Transform background;
        [SerializeField] private LevelButton gridItemPrefab;
        [SerializeField] private Packs packs;

        [Header("Settings")]
        [SerializeField] private Rect gridShape;
        [Tooltip("Count not less than 0, not bigger than 20")]
        [SerializeField] private int itemCount;

        private readonly float firstRowButtonsY = -3.75f;
        private readonly float secondRowButtonsY = -6.3f;
        /// <summary>
        /// Extra drop applied to the buttons while they fade out.
        /// </summary>
        private readonly float offsetToStartShowPositionYFade = -0.25f;
        /// <summary>
        /// Buttons start this far below their row and rise by the same amount while they fade in.
        /// </summary>
        private readonly float offsetToStartShowPositionYShow = -0.35f;
        private readonly float levelButtonsAnimationDuration = 0.2f;
        private readonly float backgroundAnimationDuration = 0.5f;
        private static readonly Vector2 FirstRowBackgroundPosition = new Vector2(0.2f, -2.33f);
        private static readonly Vector2 SecondRowBackgroundPosition = new Vector2(0.2f, -4.93f);

        private readonly List<LevelButton> gridItems = new List<LevelButton>();
        /// <summary>
        /// Each alpha coroutine started here is added, and StopAllLerpAlphaCoroutines stops them
        /// all before a new fade.
        /// </summary>
        private List<Coroutine> lerpAlphaCoroutines = new List<Coroutine>();
        
        private string selectedPackID;
        
        /// <summary>
        /// False from the start of a fade-out until its callback runs; rotations that end in the
        /// meantime only update the selection.
        /// </summary>
        private bool isButtonsFadingEnd = true;
        
        /// <summary>
        /// The running background move, cleared when it ends; UpdateBackgroundPosition stops and
        /// restarts it if it is still running.
        /// </summary>
        private Coroutine coroutine;

        private float floatingBackgroundTargetPositionY;
        private float floatingBackgroundCurrentPositionY;
        private float currentTimeForGridAnimation;

        public int ItemCount { get => itemCount; set => itemCount = value; }
        public List<LevelButton> GridItems => gridItems;
        public event System.Action AnimationFinished = () => { };
        public event System.Action AnimationStarted = () => { };

        private void OnEnable()
        {
            MenuController.Instance.Selector.RotationEnded += this.OnRotationEnded;
        }

        private void OnDisable()
        {
            MenuController.Instance.Selector.RotationEnded -= this.OnRotationEnded;

        }

        private void StopAllLerpAlphaCoroutines()
        {
            if (lerpAlphaCoroutines.Count != 0)
            {
                foreach (var item in lerpAlphaCoroutines)
                {
                    this.StopCoroutine(item);
                }
            }

        }

        private void FillSelectedPackInfo(string uid)
        {
            // First throws InvalidOperationException when no pack has this uid.
            Pack pack = packs.PackArray.First(p => p.Uid == uid);
            itemCount = pack.Configs.Length;
            selectedPackID = uid;
        }

        private void OnRotationEnded(string uid)
        {
            // On the first selection there are no buttons yet, so they are built and faded in
            // without any fade-out.
            if (gridItems.Count == 0)
            {
                FillSelectedPackInfo(uid);
                rowCount = this.GetRowCount();

                this.CreateAndPlaceLevelButtons();

                this.UpdateBackgroundPosition(ChangeLevelButtonsAlphaAndMoveToStartPosition(1, firstRowButtonsY, levelButtonsAnimationDuration, string.Empty, offsetToStartShowPositionYShow, () =>
                {
                        AnimationFinished.Invoke();
                }
                ));
            }
            else
            {
                // A rotation that ends on the pack already shown changes nothing.
                if (uid == selectedPackID)
                {
                    return;
                }

                string previousPackID = selectedPackID;

                // The selection is updated before the fade check, so a rotation that arrives
                // mid-fade still counts: the running fade's callback rebuilds from the latest
                // selectedPackID.
                FillSelectedPackInfo(uid);
                if (!isButtonsFadingEnd)
                {
                    return;
                }

                if (coroutine != null)
                {
                    // Stopping the background move also drops the fade-in that it would have
                    // started when it ended.
                    this.StopCoroutine(coroutine);
                }

                isButtonsFadingEnd = false;
                // The fade-out passes the previous pack's id so the buttons keep their old layout,
                // while itemCount already describes the new pack.
                lerpAlphaCoroutines.Add(this.StartCoroutine(ChangeLevelButtonsAlphaAndMoveToStartPosition(0, firstRowButtonsY + offsetToStartShowPositionYFade, levelButtonsAnimationDuration, previousPackID, 0, () =>
                {
                    isButtonsFadingEnd = true;
                    this.CreateAndPlaceLevelButtons();
                    this.UpdateBackgroundPosition(ChangeLevelButtonsAlphaAndMoveToStartPosition(1, firstRowButtonsY, levelButtonsAnimationDuration, string.Empty, offsetToStartShowPositionYShow, () =>
                    {
                        AnimationFinished.Invoke();
                    }));
                })));
            }
        }

        private void CreateAndPlaceLevelButtons()
        {
            // Without a prefab, the old buttons stay in place.
            if (gridItemPrefab == null)
            {
                return;
            }

            this.gridItems.ForEach(tr => Destroy(tr.gameObject));
            this.gridItems.Clear();

            // Restarts the button counter so that sprite selection in LevelButton.Initialize
            // begins at 1 for this pack.
            LevelButton.LevelNumber = 0;
            Pack pack = packs.PackArray.First(p => p.Uid == selectedPackID);

            // itemCount equals pack.Configs.Length, as set by FillSelectedPackInfo, so each index
            // has a config.
            for (int index = 0; index < itemCount; index++)
            {
                var newLevelButton = Instantiate(this.gridItemPrefab, transform);

                newLevelButton.Initialize(pack.Configs[index].Uid);
                
                newLevelButton.transform.position = GetItemPositionByIndex(index, string.Empty);
                // Buttons are placed below their row by the show offset, ready for the fade-in to
                // lift them.
                newLevelButton.transform.position += new Vector3(0, offsetToStartShowPositionYShow);
                this.gridItems.Add(newLevelButton);

            }
            this.isButtonsFadingEnd = true;
            rowCount = GetRowCount();
        }

        private int GetRowCount()
        {
            // Rows of four, rounded up: 6 items give 1 + 1 = 2 rows, 8 give 2 and 0 give 0.
            return itemCount / 4 + (itemCount % 4 == 0 ? 0 : 1);
        }

        private Vector2 GetItemPositionByIndex(int index, string previousPackID,float offsetToStartShowPositionY = 0, float horizontalOffsetBetweenButtons = 0)
        {
            // The row width in buttons is the pack's own item count for a single-row pack and a
            // full row of four otherwise.
            int rowsItemCount = 0;
                        
            if (previousPackID != string.Empty)
            {
                var previousPack = packs.PackArray.First(p => p.Uid == previousPackID);
                int previousItemCount = previousPack.Configs.Length;
                int previousRowCount = previousItemCount / 4 + (previousItemCount % 4 == 0 ? 0 : 1);
                rowsItemCount = previousRowCount < 2 ? previousItemCount : 4;
            }
            else
            {
                rowsItemCount = rowCount < 2 ? itemCount : 4;
            }

            // Buttons are spread with equal gaps before, between and after them, centred on the
            // grid. E.g. with width 8, collider width 1 and 4 per row, each gap is (8 - 4) / 5 =
            // 0.8 and positionX is start - 4, so index 0 lands at start - 2.7 and index 3 at start
            // + 2.7.
            float sizeX = gridItemPrefab.GetComponent<BoxCollider2D>().size.x;
            float sizeXAllItems = sizeX * rowsItemCount;
            float offsetXAll = gridShape.width - sizeXAllItems;
            // A nonzero horizontalOffsetBetweenButtons replaces the computed gap.
            float offsetX = horizontalOffsetBetweenButtons == 0 ? offsetXAll / (rowsItemCount + 1) : horizontalOffsetBetweenButtons;
            float firstRowOffsetXToCenter = offsetXAll / 2 + sizeXAllItems / 2;
            float startPositionX = this.transform.position.x + gridShape.x;
            float positionX = startPositionX - firstRowOffsetXToCenter;
            float positionOffsetForCurrentItem = offsetX * (index % 4 + 1) + index % 4 * sizeX + sizeX / 2;
            // Indexes 0 to 3 go to the first row, and every later index uses the second row's y.
            float positionY = index / 4 == 0 ? firstRowButtonsY : secondRowButtonsY;

            return new Vector2(positionX + positionOffsetForCurrentItem, positionY + offsetToStartShowPositionY);
        }

        private IEnumerator BackgroundAnimation(Vector2 startPositionY, float targetPositionY, float duration, IEnumerator postExecCoroutine = null)
        {
            // SmoothSteps the background's local y from the start to the target over duration
            // while keeping the start x.
            currentTimeForGridAnimation = 0;

            floatingBackgroundTargetPositionY = targetPositionY;
            floatingBackgroundCurrentPositionY = startPositionY.y;

            while (currentTimeForGridAnimation < duration)
            {
                float t = currentTimeForGridAnimation / duration;
                float positionY = Mathf.SmoothStep(floatingBackgroundCurrentPositionY, floatingBackgroundTargetPositionY, t);
                this.background.transform.localPosition = new Vector2(startPositionY.x, positionY);
                currentTimeForGridAnimation += Time.deltaTime;
                yield return null;
            }
            // Cleared before the follow-up is launched, so UpdateBackgroundPosition sees no
            // running move.
            coroutine = null;

            if (postExecCoroutine != null)
            {
                // The follow-up, the buttons' fade-in, is tracked with the alpha coroutines so
                // that a later fade can stop it.
                lerpAlphaCoroutines.Add(this.StartCoroutine(postExecCoroutine));
            }
        }

        private IEnumerator ChangeLevelButtonsAlphaAndMoveToStartPosition(float targetAlpha, float targetYPos, float duration, string previousPackID, float offsetToStartShowPositionY = 0, System.Action postExecuteAction = null)
        {
            // Stops earlier fades so only one coroutine drives the buttons.
            StopAllLerpAlphaCoroutines();

            float timePassed = 0;
            // Needs at least one button, because the start alpha and y come from the first one.
            float startAlpha = gridItems[0].transform.GetComponentInChildren<SpriteRenderer>().color.a;
            float startYPos = gridItems[0].transform.position.y;

            // Fade-in example: the start y is -3.75 - 0.35 = -4.1 and the target is -3.75, so the
            // sign is +1. Fade-out: the start is -3.75 and the target is -4.0, so the sign is -1.
            int signFactor = targetYPos < startYPos ? -1 : 1;

            AlphaAnimation.Animate(this, targetAlpha, duration);

            while (timePassed < duration)
            {
                float t = timePassed / duration;
                float alpha = Mathf.SmoothStep(startAlpha, targetAlpha, t);
                float yOffset = Mathf.SmoothStep(startYPos, targetYPos, t);
                // The distance moved so far, applied with signFactor on top of each button's
                // layout position. At the end of a fade-in it is |4.1 - 3.75| = 0.35, which
                // cancels the -0.35 offset passed in and leaves each row exactly at its y.
                yOffset = Mathf.Abs(Mathf.Abs(startYPos) - Mathf.Abs(yOffset));

                for (int i = 0; i < gridItems.Count; i++)
                {
                    gridItems[i].transform.GetComponentInChildren<SpriteRenderer>().color = new Color(1f, 1f, 1f, alpha);
                    // Positions are recomputed from the layout every frame, so every row moves by
                    // the same offset as the first button.
                    var newPosition = GetItemPositionByIndex(i, previousPackID, offsetToStartShowPositionY) + signFactor * new Vector2(0, yOffset);
                    gridItems[i].transform.position = newPosition;
                }
                timePassed += Time.deltaTime;
                yield return null;
            }

            // The final alpha is set exactly, because the loop stops before t reaches 1.
            foreach (LevelButton button in gridItems)
            {
                button.transform.GetComponentInChildren<SpriteRenderer>().color = new Color(1f, 1f, 1f, targetAlpha);
            }

            if (postExecuteAction != null)
            {
                postExecuteAction.Invoke();
            }
        }


        private void UpdateBackgroundPosition(IEnumerator postExecCoroutine = null)
        {
            AnimationStarted.Invoke();
            // The background goes to the two-row height when more than one row is needed.
            float newBackgroundPosition = rowCount > 1 ? SecondRowBackgroundPosition.y : FirstRowBackgroundPosition.y;

            if (coroutine == null)
            {
                coroutine = this.StartCoroutine(BackgroundAnimation(background.transform.localPosition, newBackgroundPosition, backgroundAnimationDuration, postExecCoroutine));
            }
            else
            {
                // Restarts the move from the background's current position, carrying the new
                // follow-up.
                this.StopCoroutine(coroutine);
                this.currentTimeForGridAnimation = 0;
                coroutine = this.StartCoroutine(BackgroundAnimation(background.transform.localPosition, newBackgroundPosition, backgroundAnimationDuration, postExecCoroutine));
            }
        }
    }
}
