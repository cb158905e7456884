/*
 * Keeps one persistent audio player. One-shot effects go through efxSource, dragging and selector
 * sounds use their own sources, and ambient music plays on ambientSource from a coroutine that
 * restarts on each scene load. Reading LevelSucceed moves the mixer to winningSnapshot, and
 * PlaySound moves it back to defaultSnapshot once its clip's length has passed. A duplicate
 * instance destroys itself in Awake, so Instance always points at the first one.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;

public class SoundManager : MonoBehaviour
{
    [Space(10)]
    [SerializeField]
    private AudioSource efxSource;

    [SerializeField]
    private AudioSource ambientSource;

    [SerializeField]
    private AudioSource draggingSource;
    [SerializeField]
    private AudioMixerSnapshot defaultSnapshot;
    [SerializeField]
    private AudioMixerSnapshot winningSnapshot;

    [SerializeField]
    private AudioSource rotateSelectorSouce;

    [Header("Level Selection sound clips:")]
    public AudioClip LevelSelectionUiButtons;
    public AudioClip AnyLevelNumberButton;
    public AudioClip LevelSelectionAmbientMusic;

    [Header("Game Scene sound clips:")]
    public AudioClip TownSet;
    public AudioClip TownDragging;
    public AudioClip TownDestruct;
    public AudioClip LevelStarted;
    [SerializeField]
    private AudioClip levelSucceed;
    public AudioClip ClearFieldButtonPressed;
    public AudioClip ToMenuButtonPressed;
    public AudioClip AttemptToCallLockedLevel;
    public AudioClip LockedLevelPanelAcceptButton;
    public AudioClip VoteLaterButton;
    public AudioClip ShowRateWindow;
    public AudioClip RateGamePanelAcceptButton;
    public AudioClip RiverRight;
    public AudioClip TipUsed;
    public AudioClip GiftOpen;
    public AudioClip TipsAdded;
    public AudioClip[] GameScreenAmbientAudioClips;

    [Header("Shared sound clips:")]
    [SerializeField]
    private AudioClip cloudsSound;

    private Coroutine currentAmbient;

    public static SoundManager Instance { get; private set; }

    public AudioClip CloudsSound
    {
        get
        {
            return cloudsSound;
        }
    }

    /// <summary>
    /// Reading this property starts a 0.1-second transition to winningSnapshot. The default
    /// snapshot returns only when a PlaySound delay ends; for example, PlaySound(LevelSucceed)
    /// restores it after that clip's length.
    /// </summary>
    public AudioClip LevelSucceed
    {
        get
        {
            winningSnapshot.TransitionTo(0.1f);
            return levelSucceed;
        }
    }

    public void PlayRotateSelectorSound()
    {
        rotateSelectorSouce.Play();
    }

    private void Awake()
    {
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
        Initialize();
    }

    private void Initialize()
    {
        // Looping lets a single menu clip keep repeating, while the coroutine also replays it
        // after each clip length.
        ambientSource.loop = true;
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    public void PlaySound(AudioClip sound)
    {
        efxSource.PlayOneShot(sound);
        // Each call starts its own delay. With overlapping calls, the shortest clip ending first
        // moves the mixer back to default while a longer clip still plays.
        StartCoroutine(Delay(sound.length));
    }

    private IEnumerator Delay(float time)
    {
        yield return new WaitForSeconds(time);
        defaultSnapshot.TransitionTo(0.2f);
    }

    public void PlayDraggingSound()
    {
        draggingSource.PlayOneShot(TownDragging);
    }

    public void PlayAmbientMusic(bool isMenu)
    {
        if (currentAmbient != null)
        {
            // Stopping the previous playlist ensures only one coroutine sets ambientSource.clip.
            StopCoroutine(currentAmbient);
        }
        currentAmbient = StartCoroutine(PlayAmbient(isMenu));
    }

    private IEnumerator PlayAmbient(bool isMenu)
    {
        var i = 0;
        while (gameObject.activeSelf)
        {
            // The menu repeats one clip, while the game cycles through the array; with 3 clips, i
            // runs 0, 1, 2, 0. The array needs at least one clip because its length is the modulus
            // even in menu mode.
            ambientSource.clip = isMenu ? LevelSelectionAmbientMusic : GameScreenAmbientAudioClips[i];
            ambientSource.Play();
            yield return new WaitForSeconds(ambientSource.clip.length);
            i = (i + 1) % GameScreenAmbientAudioClips.Length;
        }
    }

    public void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        // Scenes other than these three keep whatever ambient playlist is already running.
        if (scene.name == SceneNamesProvider.Game || scene.name == SceneNamesProvider.Tutorial)
        {
            PlayAmbientMusic(false);
        }
        else if (scene.name == SceneNamesProvider.Menu)
        {
            PlayAmbientMusic(true);
        }
    }
}
