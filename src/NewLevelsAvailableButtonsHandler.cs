/*
 * A popup shown when new levels are available. It starts its alpha animation, fills its localized
 * texts, and offers either the first level of the next town size or continuing with the next
 * level.
 */
using TMPro;
using UnityEngine;


public class NewLevelsAvailableButtonsHandler : MonoBehaviour {

    [SerializeField] private GameObject tryButton;
    [SerializeField] private GameObject continueButton;
    [SerializeField] private GameObject textMeshInnerText;
    [SerializeField] private GameObject textMeshHeaderText;
    
    private AlphaAnimation alphaAnimation;
      
    private void Start() {
        alphaAnimation.StartAnimation(false);
        
        textMeshInnerText.GetComponent<TextMeshPro>().text =
            LocalizationManager.instance.GetLocalizedValue("NewLevelsAvailable.InnerText");
        textMeshHeaderText.GetComponent<TextMeshPro>().text =
            LocalizationManager.instance.GetLocalizedValue("NewLevelsAvailable.HeaderText");

    }

    private void Awake() {
        // Awake runs before Start, so alphaAnimation is set before Start uses it.
        alphaAnimation = GetComponent<AlphaAnimation>();
    }

    public void OnTryNew() {
        // Loads level index 0 at one size above the last played, so after size 3 it opens the
        // first size-4 level.
        LevelLoader.Instance.LoadLevel(0,
            LevelLoader.Instance.LastTownSize + 1);
    }

    public void OnContinue() {
        this.gameObject.SetActive(false);
        LevelLoader.Instance.LoadNextLevel();
    }
}
