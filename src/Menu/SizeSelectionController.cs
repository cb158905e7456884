/*
 * A row of town-size buttons where child button index i stands for size i+2. Sizes after the first
 * unlock once enough levels of the next smaller size are solved, measured against LevelCountToOpen
 * in LevelLoader's Settings. Locked buttons show an overlay sprite and open an info window.
 * Setting CurrentSize rechecks locks, rescales the buttons and raises SizeChanged. ButtonPressed
 * is true only when the change comes through ChangeSize.
 */
using System;
using System.Linq;
using TMPro;
using UnityEngine;

namespace Menu {
    public class SizeSelectionController : MonoBehaviour {
        
        public event EventHandler<SizeChangedEventArgs> SizeChanged;

        private readonly int startSize = 2;

        [Header("Settings")]
        [SerializeField]
        private InfoWindowController infoWindowController;
        [SerializeField] private float standartScale;
        [SerializeField] private float chosenScale;
        
        /// <summary>
        /// buttons and spriteRenderers are paired by index in child order, so each button needs a
        /// matching SpriteRenderer at the same position.
        /// </summary>
        private Buttons.Button[] buttons;
        private SpriteRenderer[] spriteRenderers;

        private bool buttonPressed = false;

        private int currentSize = 2;

        public class SizeChangedEventArgs : EventArgs {
            public int NewSize;
            public bool ButtonPressed;
        }

        public int CurrentSize {
            get => currentSize;
            set {
                currentSize = value;
                OpenLevels();
                ChangeButtonsScale();
                SizeChanged?.Invoke(this, new SizeChangedEventArgs{NewSize = value, ButtonPressed = buttonPressed});
            }
        }

        /// <summary>
        /// The arrays are filled here, so assigning CurrentSize before Start would hit null arrays.
        /// </summary>
        private void Start() {
            buttons = GetComponentsInChildren<Buttons.Button>();
            spriteRenderers = GetComponentsInChildren<SpriteRenderer>();
            OpenLevels();
            ChangeButtonsScale();
        }

        public void ChangeSize(int size) {
            SoundManager.Instance.PlaySound(SoundManager.Instance.LevelSelectionUiButtons);
            // The flag is raised only around the setter so SizeChanged listeners can tell a click
            // from a code assignment.
            buttonPressed = true;
            CurrentSize = size;
            buttonPressed = false;
        }

        private void ChangeButtonsScale() {
            for (int i = 0; i < buttons.Length; i++) {
                // The chosen button is at index currentSize - 2; for size 4, buttons[2] gets
                // chosenScale.
                buttons[i].transform.localScale = i == currentSize - 2
                    ? new Vector3(chosenScale, chosenScale, chosenScale)
                    : new Vector3(standartScale, standartScale, standartScale);
            }
        }

        private void OpenLevels() {
            // Size 2 is always open; its listeners are not reset here.
            buttons[0].Interactable = true;
            spriteRenderers[0].enabled = false;
            
            // i is the town size, from 3 up to startSize + buttons.Length - 1. With four buttons
            // that means sizes 3, 4 and 5 at indices 1 to 3.
            for (int i = startSize + 1; i < startSize + buttons.Length; i++) {
                // OpenLevels runs on every size change, so old listeners are cleared first so they
                // don't pile up.
                buttons[i - startSize].PressEnd.RemoveAllListeners();
                // Counts solved levels of the next smaller size, i - 1.
                var result = LevelLoader.Instance.GameLevelConfigs
                    .Where(config => config.TownSize == i - 1 && LevelLoader.Instance.SolvedLevels.Contains(config.Uid))
                    .ToArray();
                    
                // Settings index is size minus 3, so size 3 reads Settings[0].
                int minimumLevelsForOpen = LevelLoader.Instance.Settings[i - 1 - startSize].LevelCountToOpen;

                // The for variable i is shared across iterations, so the lambdas capture this copy
                // to keep their own size.
                var size = i;
                
                if (minimumLevelsForOpen <= result.Length) {
                    buttons[i - startSize].PressEnd.AddListener(() => ChangeSize(size));
                    spriteRenderers[i - startSize].enabled = false;
                    buttons[i - startSize].GetComponentInParent<TextMeshPro>().enabled = true;
                }
                else {
                    buttons[i - startSize].PressEnd.AddListener(() => {
                        string header =
                            LocalizationManager.instance.GetLocalizedValue("LevelSelection.InfoWindowNotAvaliableHeader");

                        string body =
                            LocalizationManager.instance.GetLocalizedValue("LevelSelection.InfoWindowNotAvaliableBody");
                        
                        // The format placeholder gets the same LevelCountToOpen, read again at
                        // press time.
                        body = String.Format(body, LevelLoader.Instance.Settings[size - startSize - 1].LevelCountToOpen);

                        infoWindowController.ShowWindow(header, body);
                        SoundManager.Instance.PlaySound(SoundManager.Instance.AttemptToCallLockedLevel);
                    });
                    spriteRenderers[i - startSize].enabled = true;
                    buttons[i - startSize].GetComponentInParent<TextMeshPro>().enabled = false;
                }
            }
        }


    }
}
