/*
 * Runs the level-selection menu and its one-time purchase tutorial. The tutorial moves a pointer
 * from the gift button to the get-more-packs button and then to the popup's button. Confirming
 * clears the tutorial flag in PlayerPrefs. The frame rate is 60 while the wheel rotates or the
 * grid animates, and drops to 20 when both are idle, tracked by two flags. Wheel and grid events
 * are subscribed in OnEnable and removed in OnDisable.
 */
using Utilities;
using MultisceneManagers.Ads;
using Menu.LevelSelection.Grid;
using Menu.LevelSelection.WheelSelector;
using UnityEngine;
using UnityEngine.UI;

namespace Menu
{
	public class MenuController : MonoBehaviour
	{
		[Header("References")]
		[SerializeField] private RotationWheel selector;
		[SerializeField] private ObjectGrid levelsGrid;
		[SerializeField] private InfoWindowController popupWindow;
		[SerializeField] private GameObject pointer;
		[SerializeField] private Button giftButton;
		[SerializeField] private Button plusButton;
		
		public static MenuController Instance { get; private set; }
		private bool isInputActive;

		private string currentSelectedPackUid = string.Empty;

		/// <summary>
		/// Setting this also toggles the plus button and the get-more-packs button, so both follow
		/// the menu's input state.
		/// </summary>
		public bool IsInputActive {
			get => isInputActive;
			set 
			{
				isInputActive = value;
				plusButton.interactable = value;
				selector.GetMorePacksButton.IsInteractable = value;
			}
		}

		public RotationWheel Selector => selector;

		public ObjectGrid LevelsGrid => levelsGrid;

		public InfoWindowController PopupWindow => popupWindow;

		/// <summary>
		/// Stays true until the key exists. Assigning true does nothing, so once cleared the
		/// tutorial cannot be turned back on here.
		/// </summary>
		private bool ShowPurchaseTutorial
		{
			get => !PlayerPrefs.HasKey(nameof(ShowPurchaseTutorial));
			set
			{
				if (!value) PlayerPrefs.SetInt(nameof(ShowPurchaseTutorial), 1);
			}
		}

		private Camera mainCamera;

		private bool isRotating;
		private bool isAnimating;

		private int lastPackBecameAvailable;

		private void Awake()
		{
			Instance = this;
		}
		
		private void Start()
		{
			mainCamera = Camera.main;
			// Only the first frame clears depth alone. OnFinishedRendering then sets the camera to
			// clear nothing and unsubscribes itself, so the switch happens once.
			mainCamera.clearFlags = CameraClearFlags.Depth;
			Camera.onPostRender += OnFinishedRendering;

			AdsManager.Instance.ShowLevelSelectionAd();

			// The tutorial needs all levels completed and the last available segment in the range
			// from PackAmountAvailableOnStart up to PacksCount. With 3 and 10, segments 3 through
			// 9 pass.
			if (ShowPurchaseTutorial && selector.AllLevelsCompleted && selector.LastAvalableSegmentNumber >= LevelLoader.PackAmountAvailableOnStart && selector.LastAvalableSegmentNumber < selector.PacksCount)
			{
				LevelLoader.Instance.CurrentPackNumber = LevelLoader.PackAmountAvailableOnStart - 1;
				giftButton.gameObject.SetActive(true);
				// If the gift button cannot be pressed, the pointer skips straight to the
				// get-more-packs button.
				PointerMaker.PlacePointer(
					giftButton.interactable ? giftButton.gameObject : selector.GetMorePacksButton.gameObject, pointer);
			}
			else if (ShowPurchaseTutorial)
			{
				giftButton.gameObject.SetActive(false);
			}
			
			// This check is separate from the tutorial and can select the same pack even after the
			// tutorial is done.
			if (selector.LastAvalableSegmentNumber == LevelLoader.PackAmountAvailableOnStart && selector.TimeRemaining == 0)
			{
				LevelLoader.Instance.CurrentPackNumber = LevelLoader.PackAmountAvailableOnStart - 1;
			}
		}

		public void OnGiftButtonClick()
		{
			// Every tutorial step does nothing without an active pointer, so clicks outside the
			// tutorial never clear its flag.
			if (PointerMaker.CurrentActivePointer == null) return;
			
			PointerMaker.CurrentActivePointer.Destroy();
			PointerMaker.PlacePointer(selector.GetMorePacksButton.gameObject, pointer);
		}
		
		private void OnGetMorePackButtonClick()
		{
			if (PointerMaker.CurrentActivePointer == null) return;
			PointerMaker.CurrentActivePointer.Destroy();
			PointerMaker.PlacePointer(popupWindow.GetComponentInChildren<Button>().gameObject, pointer);
		}
		
		public void OnConfirmButtonClick()
		{
			if (PointerMaker.CurrentActivePointer == null) return;
			PointerMaker.CurrentActivePointer.Destroy();
			ShowPurchaseTutorial = false;
		}

		private void OnFinishedRendering(Camera cam)
		{
			cam.clearFlags = CameraClearFlags.Nothing;
			Camera.onPostRender -= OnFinishedRendering;
		}

		private void OnEnable()
		{
			selector.Timer.Elapsed += OnTimerElapsed;
			selector.GetMorePacksButton.ButtonClick += OnGetMorePackButtonClick;
			selector.LastPackBecameAvailable += OnLastPackBecameAvailable;
			selector.RotationStarted += OnRotationStarted;
			selector.RotationEnded += OnRotationEnded;
			levelsGrid.AnimationStarted += OnAnimationStarted;
			levelsGrid.AnimationFinished += OnAnimationFinished;
		}

		private void OnTimerElapsed()
		{
			if(PointerMaker.CurrentActivePointer != null)
				PointerMaker.CurrentActivePointer.Destroy();
		}

		private void OnDisable()
		{
			selector.Timer.Elapsed -= OnTimerElapsed;
			selector.GetMorePacksButton.ButtonClick -= OnGetMorePackButtonClick;
			selector.LastPackBecameAvailable -= OnLastPackBecameAvailable;
			selector.RotationStarted -= OnRotationStarted;
			selector.RotationEnded -= OnRotationEnded;
			levelsGrid.AnimationStarted -= OnAnimationStarted;
			levelsGrid.AnimationFinished -= OnAnimationFinished;
		}

		private void OnLastPackBecameAvailable(int packNumber)
		{
			lastPackBecameAvailable = packNumber;
			// The pointer marks a newly opened pack only when it is exactly one past the packs
			// available on start.
			if (packNumber == LevelLoader.PackAmountAvailableOnStart + 1)
				PointerMaker.PlacePointer(selector.GetSegment(packNumber).gameObject, pointer, 0.25f);
		}

		private void Update()
		{
			if (Input.GetKeyDown(KeyCode.Escape))
				Application.Quit();
		}

		private void OnAnimationFinished()
		{
			if (lastPackBecameAvailable == 1)
				PointerMaker.PlacePointer(levelsGrid.GridItems[0].gameObject, pointer, 0.25f);
			
			isAnimating = false;
			// Drops the frame rate only if the wheel is also idle, otherwise OnRotationEnded
			// handles it.
			if (!isRotating)
				Application.targetFrameRate = 20;
		}

		private void OnAnimationStarted()
		{
			Application.targetFrameRate = 60;
			isAnimating = true;
		}

		private void OnRotationEnded(string uid)
		{
			isRotating = false;
			// If the wheel stops on a different pack than last time, the rate stays at 60. The uid
			// is stored afterwards so the next rotation compares against it.
			if(!isAnimating && uid == currentSelectedPackUid)
				Application.targetFrameRate = 20;
			
			currentSelectedPackUid = uid;
		}

		private void OnRotationStarted()
		{
			Application.targetFrameRate = 60;
			isRotating = true;
			
			if(PointerMaker.CurrentActivePointer != null)
				PointerMaker.CurrentActivePointer.Destroy(0.1f);
		}
	}
}
