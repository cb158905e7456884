/*
 * A 1-based paging control that shows "current/max". It enables the next and previous buttons only
 * when a move in that direction is possible, and it raises PageChanged whenever CurrentPage is
 * assigned. Setting MaxPageCount refreshes the text and buttons without raising the event.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Menu {
    public class PageSelectionController : MonoBehaviour {

        [SerializeField] private TextMeshPro text;
        [SerializeField] private Button nextPageButton;
        [SerializeField] private Button previousPageButton;

        public event EventHandler PageChanged;

        private int maxPageCount;
        private int currentPage;

        public int MaxPageCount {
            get => maxPageCount;
            set {
                maxPageCount = value;
                ChangeText();
                CalculateButtonInteractability();
            }
        }

        public int CurrentPage {
            get => currentPage;
            set {
                currentPage = value;
                ChangeText();
                CalculateButtonInteractability();
                // Raised on every assignment, including one to the same value and the ones made by
                // NextPage and PreviousPage.
                PageChanged?.Invoke( this, EventArgs.Empty );
            }
        }

        private void ChangeText() {
            text.text = $"{CurrentPage}/{MaxPageCount}";
        }

        public void NextPage() {
            SoundManager.Instance.PlaySound(SoundManager.Instance.LevelSelectionUiButtons);
            
            // The bound check keeps the page at or below MaxPageCount when called directly; at 3/3
            // only the sound plays.
            if ( CurrentPage < MaxPageCount ) {
                CurrentPage++;
            }

            CalculateButtonInteractability();
        }

        public void PreviousPage() {
            SoundManager.Instance.PlaySound(SoundManager.Instance.LevelSelectionUiButtons);
            
            // Mirrors the lower bound: page 1 is the first page, so at 1/5 nothing changes.
            if ( CurrentPage > 1 ) {
                CurrentPage--;
            }

            CalculateButtonInteractability();
        }

        private void CalculateButtonInteractability() {
            nextPageButton.interactable = CurrentPage < MaxPageCount;
            previousPageButton.interactable = CurrentPage > 1;
        }

        private void Start() {
            CalculateButtonInteractability();
        }
    }
}
