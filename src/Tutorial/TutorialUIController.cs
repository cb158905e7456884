/*
 * Shows and hides the tutorial panel through an Animator with Show and Hide triggers. It puts the
 * message either under an optional image or in a separate text field when there is no image.
 * Callers poll IsAnimatorAtState to learn when the show or hide animation has finished.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Tutorial
{
    public class TutorialUIController : MonoBehaviour
    {
        public enum AnimState
        {
            Appearing,
            Disappearing,
            Visible,
            Invisible
        }

        private Animator animator;
        [SerializeField] private TextMeshProUGUI noImageText;
        [SerializeField] private TextMeshProUGUI underImageText;
        [SerializeField] private Image image;
        private bool imageExists;

        private void Awake()
        {
            animator = GetComponent<Animator>();
            // Both text fields start as transparent white.
            noImageText.color = new Color(1, 1, 1, 0);
            underImageText.color = new Color(1, 1, 1, 0);
        }

        public void ShowUI(Sprite sprite, string message)
        {
            // imageExists must be set before SetText, which uses it to choose which text field to
            // show.
            imageExists = sprite != null;
            if (imageExists)
            {
                image.sprite = sprite;
            }
            image.gameObject.SetActive(imageExists);
            SetText(message);
            animator.SetTrigger("Show");
        }

        private void SetText(string text)
        {
            // The marker [NEW_LINE] in a message becomes a platform line break. The message must
            // not be null here.
            text = text.Replace("[NEW_LINE]", Environment.NewLine);
            
            underImageText.gameObject.SetActive(imageExists);
            noImageText.gameObject.SetActive(!imageExists);
            if (imageExists)
            {
                underImageText.SetText(text);
            }
            else
            {
                noImageText.SetText(text);
            }
        }

        public void HideUI()
        {
            animator.SetTrigger("Hide");
        }

        /// <summary>
        /// Compares the current state on Animator layer 0 by name, so the animator's states have to
        /// be named exactly like the enum members.
        /// </summary>
        public bool IsAnimatorAtState(AnimState animationState)
        {
            return animator.GetCurrentAnimatorStateInfo(0).IsName(animationState.ToString());
        }
    }
}
