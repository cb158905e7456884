/*
 * Shows a tutorial image chosen by number from pairs set in the inspector; IsEnabled toggles the
 * image object and TutorialNumber swaps its sprite.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class TutorialImageController : MonoBehaviour {
    [Header("References")]
    [Tooltip("Reference to tutorial image.")]
    [SerializeField]
    private Image view;
    
    [Header("Settings")]
    [Tooltip("Dictionary: <Tutorial number, Image>.")]
    [SerializeField]
    private TutorialSettings[] settings;

    private bool isEnabled;
    private int tutorialNumber;

    public bool IsEnabled {
        get { return isEnabled; }
        set {
            isEnabled = value;
            view.gameObject.SetActive(value);
        }
    }

    public int TutorialNumber {
        get { return tutorialNumber; }
        set {
            tutorialNumber = value;
            // Takes the first entry whose Number matches, so later duplicates are ignored; with no
            // match the sprite stays as it was, a warning is logged and the image is hidden.
            TutorialSettings tutorialSettings = settings.FirstOrDefault(tutorialSettings => tutorialSettings.Number == value);
            if (tutorialSettings != null) {
                view.sprite = tutorialSettings.Image;
            } else {
                Debug.LogWarning("No tutorial with number " + value);
                IsEnabled = false;
            }
        }
    }

    [System.Serializable]
    private class TutorialSettings {
        public int Number;
        public Sprite Image;
    }
}
