/*
 * Drives one level tile in the menu. It shows the level number and picks a sprite and colours from
 * the configured states by town size and solved flag. On release it asks the MenuController to
 * load that level. Setting Solved or CurrentSize re-applies the look.
 */
using System.Linq;
using Buttons;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

namespace Menu {
    public class LevelItemController : MonoBehaviour {
        [SerializeField] private TextMeshPro text;
        [SerializeField] private SpriteRenderer view;
        [SerializeField] private Button button;

        [Header("Settings")]
        [SerializeField] private State[] states;

        private MenuController menuController;
        
        private int levelNumber;

        private int townSize;
        private State currentState;

        public int LevelNumber {
            get => levelNumber;
            set {
                levelNumber = value;
                text.text = levelNumber.ToString();
            }
        }

        public bool Solved {
            get => currentState.Solved;
            set {
                // GetCurrentState uses First, so states needs an entry for every size and solved
                // pair in use; a missing pair throws InvalidOperationException.
                currentState = GetCurrentState(value);
                view.color = currentState.ViewColor;
                text.color = currentState.TextColor;
                view.sprite = currentState.View;
            }
        }

        public int CurrentSize {
            get => townSize;
            set {
                townSize = value;
                // The Solved getter reads currentState, so a size change keeps the existing solved
                // flag; before any state is set, the default struct gives false.
                currentState = GetCurrentState(Solved);
                view.sprite = currentState.View;
                view.color = currentState.ViewColor;
                text.color = currentState.TextColor;
            }
        }

        public bool Interactable {
            get => button.Interactable;
            set => button.Interactable = value;
        }

        [System.Serializable]
        private struct State {
            public int Size;
            public Color ViewColor;
            public Color TextColor;
            public bool Solved;
            public Sprite View;
        }

        private State GetCurrentState(bool solved) {
            return states.Where(state => state.Size == CurrentSize).First(state => state.Solved == solved);
        }
        
        private void Awake() {
            // Picks whichever MenuController is found in the scene; a missing one leaves the field
            // null and the press listener would fail.
            menuController = FindObjectOfType<MenuController>();
            button.Interactable = true;

            button.PressStart.AddListener(() => {
                SoundManager.Instance.PlaySound(SoundManager.Instance.AnyLevelNumberButton);
            });
            
            // The lambda reads the fields when pressed, not when added. The shown number is
            // 1-based, so tile 3 loads index 2 at its current size.
            button.PressEnd.AddListener(() => menuController.LoadLevel(levelNumber - 1, townSize));
        }
    }
}
