/*
 * Keeps one persistent cloud overlay that covers a scene change. ShowClouds activates the object,
 * plays the "Show" animation, waits animationDuration seconds, runs the caller's action, then
 * plays "Hide" and waits again before restoring the requested frame rate and deactivating itself.
 * The same instance records the menu camera's orthographic size and reports each loaded scene name
 * to Firebase Analytics.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using Firebase.Analytics;

public class CloudController : MonoBehaviour
{
    [SerializeField]
    private Animator animator;    

    [Header("Settings")]
    [SerializeField]
    private float animationDuration;    

    public static CloudController Instance { get; private set; }

    private float baseCameraSize;
    private Coroutine currentExecution;

    private void Awake()
    {
        // Any later copy destroys itself, so the first instance survives scene loads and stays
        // reachable through Instance.
        if (Instance != null)
        {
            Destroy(gameObject);
            return;
        }

        DontDestroyOnLoad(gameObject);
        Instance = this;
    }

    private void Start()
    {
        SceneManager.sceneLoaded += (scene, mode) => 
        {
            // The size is overwritten only when the menu scene loads; other scenes keep the last
            // stored value.
            baseCameraSize = (scene.name == SceneNamesProvider.Menu) ? Camera.main.orthographicSize : baseCameraSize;
            FirebaseAnalytics.SetCurrentScreen(scene.name, null);
        };
        gameObject.SetActive(false);
    }

    public void ShowClouds(System.Action function, int sceneMaxFramerate = 60)
    {
        gameObject.SetActive(true);
        Application.targetFrameRate = 60;
        animator.SetTrigger("Show");
        // Stopping the running coroutine restarts the timing, and the earlier caller's action is
        // then never invoked.
        if (currentExecution != null)
        {
            StopCoroutine(currentExecution);
        }
        currentExecution = StartCoroutine(DelayBeforeExecution(animationDuration, function, sceneMaxFramerate));

    }

    private IEnumerator DelayBeforeExecution(float duration, System.Action function, int sceneMaxFramerate)
    {
        yield return new WaitForSeconds(duration);
        function();
        animator.SetTrigger("Hide");
        yield return new WaitForSeconds(duration);
        // The frame rate stays at 60 for the whole transition; for example, LevelLoader passes 20
        // for the menu and 30 for other scenes.
        Application.targetFrameRate = sceneMaxFramerate;
        gameObject.SetActive(false);
        currentExecution = null;
    }
}
