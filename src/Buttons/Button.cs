/*
 * Turns pointer events into two UnityEvents. PressStart fires on pointer down. PressEnd fires on
 * release only if the pointer is still over the object, so dragging off before letting go cancels
 * the press. Enter and exit keep the hover flag current even while Interactable is false.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace Buttons {
    public class Button : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler,
        IPointerEnterHandler {
        private bool pointerIsOnSprite;
        public UnityEvent PressStart = new UnityEvent();
        public UnityEvent PressEnd = new UnityEvent();
        
        private bool interactable = true;

        public bool Interactable {
            get => interactable;
            set => interactable = value;
        }

        public void OnPointerDown(PointerEventData eventData) {
            if (!interactable) {
                return;
            }
            Debug.Log("Press start event raise");
            PressStart?.Invoke();
        }

        public void OnPointerUp(PointerEventData eventData) {
            if (!interactable) {
                return;
            }
            // Releasing after the pointer has left leaves pointerIsOnSprite false, so PressEnd is
            // skipped.
            if (PressEnd != null && pointerIsOnSprite) {
                PressEnd.Invoke();
            }
        }

        public void OnPointerEnter(PointerEventData eventData) {
            pointerIsOnSprite = true;
        }

        public void OnPointerExit(PointerEventData eventData) {
            pointerIsOnSprite = false;
        }

    }
}
