/*
 * Places an instance of a pointer prefab beside the GameObject that holds this component, as a
 * sibling under the same parent, either at an explicit position or at the target's position plus
 * the offsets. If that parent chain contains a Canvas, a second copy is built from UI Images as a
 * child of the pointer; the original's sprites are hidden, and Update copies the original's
 * animated child positions and sizes onto the copy every frame. Show, Hide and Destroy act either
 * at once or after an alpha fade. Enabling or disabling the component switches the pointer on or
 * off and updates PointerMaker.CurrentActivePointer.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Utilities.AlphaAnimation;

public class PointerController : MonoBehaviour {
	private GameObject parentPointer;
	private GameObject canvasPointer;
	private bool isInCanvas;
	/// <summary>
	/// Divisor for mirrored positions and sizes; it is computed only while still zero, so later
	/// canvas copies reuse the first value.
	/// </summary>
	private float canvasScaleFactor;
	/// <summary>
	/// Parallel arrays: Update treats entry i of each as the same pointer part.
	/// </summary>
	private Transform[] parentPointerTransforms;
	private SpriteRenderer[] parentPointerSpriteRenderers;
	private RectTransform[] canvasPointerRectTransforms;
	[SerializeField]
	private GameObject pointerPrefab;
	[SerializeField]
	private float offsetX;
	[SerializeField]
	private float offsetY;

	/// <summary>
	/// The zero vector means no explicit position, so CreatePointer falls back to the target's
	/// position plus the offsets.
	/// </summary>
	public Vector3 PointerPosition = Vector3.zero;

	/// <summary>
	/// If the component is disabled and the prefab is the same, it is only re-enabled and OnEnable
	/// reactivates the existing pointer. Otherwise an existing pointer is destroyed and a new one is
	/// instantiated.
	/// </summary>
	public void SetPointerPrefab(GameObject prefab) {
		if (!enabled && pointerPrefab == prefab) {
			enabled = true;
		}
		else {
			pointerPrefab = prefab;
			if (parentPointer != null) {
				Destroy(parentPointer);
			}
			CreatePointer();
		}
	}

	public float OffsetX {
		get { return offsetX; }
		set {
			offsetX = value;
			// Requires the pointer to exist, so set this only after a prefab is applied; the
			// two-argument Vector3 also resets the pointer's z to 0.
			parentPointer.transform.position = new Vector3(gameObject.transform.position.x + offsetX, parentPointer.transform.position.y);
		}
	}

	public float OffsetY {
		get { return offsetY; }
		set {
			offsetY = value;
			parentPointer.transform.position = new Vector3(parentPointer.transform.position.x, gameObject.transform.position.y + offsetY);
		}
	}

	private void Start() {
		// Skipped when SetPointerPrefab has already built the pointer before the first frame, as
		// PointerMaker does right after AddComponent.
		if (parentPointer == null && pointerPrefab != null) {
			CreatePointer();
		}
		if (parentPointer != null) {
			parentPointer.transform.localPosition = new Vector3(parentPointer.transform.localPosition.x, parentPointer.transform.localPosition.y, 0);
		}
	}

	private void Update() {
		if (!isInCanvas) {
			return;
		}
		for (int i = 0; i < canvasPointerRectTransforms.Length; i++) {
			// Example: with a factor of 0.01, an original child at local x 0.5 places the matching
			// image at local x 50.
			canvasPointerRectTransforms[i].localPosition = Vector3.zero + parentPointerTransforms[i].localPosition / canvasScaleFactor;
			// Simple sprites keep the size set by SetNativeSize; sliced or tiled ones take the
			// renderer's size, scaled by the same factor.
			if (parentPointerSpriteRenderers[i].drawMode != SpriteDrawMode.Simple) {
				canvasPointerRectTransforms[i].sizeDelta = new Vector3(parentPointerSpriteRenderers[i].size.x, parentPointerSpriteRenderers[i].size.y, 0) / canvasScaleFactor;
			}
		}
	}

	private void OnValidate() {
		// Reapplies edited offsets through the setters, which would fail before a pointer exists.
		if (parentPointer == null) {
			return;
		}
		OffsetX = offsetX;
		OffsetY = offsetY;
	}

	private void CreatePointer() {
		parentPointer = Instantiate(pointerPrefab);
		isInCanvas = IsContainedInCanvas();
		// SetParent keeps the world transform, so the pointer's local scale now reflects the new
		// parent, and the scale ratio in CreateCanvasPointer depends on this.
		parentPointer.transform.SetParent(gameObject.transform.parent);
		if (isInCanvas) {
			CreateCanvasPointer();
		}
		parentPointer.transform.position = PointerPosition != Vector3.zero ? PointerPosition : new Vector3(gameObject.transform.position.x + offsetX, gameObject.transform.position.y + offsetY);
	}

	private void CreateCanvasPointer() {
		parentPointerSpriteRenderers = parentPointer.GetComponentsInChildren<SpriteRenderer>();
		int spriteRendererCount = parentPointerSpriteRenderers.Length;
		parentPointerTransforms = new Transform[spriteRendererCount];
		canvasPointer = Instantiate(pointerPrefab);

		if (canvasScaleFactor == 0) {
			// Example: a copy scale of 1 against a reparented local scale of 100 gives 0.01.
			canvasScaleFactor = canvasPointer.transform.localScale.x / parentPointer.transform.localScale.x;
		}

		canvasPointer.transform.localScale *= canvasScaleFactor;

		canvasPointer.name = "Canvas Pointer";
		canvasPointer.transform.SetParent(parentPointer.transform);
		SpriteRenderer[] canvasPointerSpriteRenderers = canvasPointer.GetComponentsInChildren<SpriteRenderer>();
		for (int i = 0; i < spriteRendererCount; i++) {
			// Pairs the i-th sprite renderer with the i-th direct child of the original.
			parentPointerTransforms[i] = parentPointer.transform.GetChild(i);
			parentPointerSpriteRenderers[i].enabled = false;
			// The sprite is read before its renderer is destroyed below; adding an Image gives the
			// object the RectTransform that Update moves.
			Sprite sprite = canvasPointerSpriteRenderers[i].sprite;
			Image image = canvasPointerSpriteRenderers[i].gameObject.AddComponent<Image>();
			image.raycastTarget = false;
			image.sprite = sprite;
			if (canvasPointerSpriteRenderers[i].drawMode == SpriteDrawMode.Tiled) {
				image.type = Image.Type.Tiled;
			}
			Destroy(canvasPointerSpriteRenderers[i]);
			image.preserveAspect = true;
			image.gameObject.GetComponent<Image>().SetNativeSize();
		}

		// Only the original animates; the copy follows it through Update.
		Destroy(canvasPointer.GetComponent<Animator>());

		canvasPointerRectTransforms = canvasPointer.GetComponentsInChildren<RectTransform>();
	}

	/// <summary>
	/// Starts at the target's parent, which is where the pointer is placed, so a Canvas on the
	/// target itself does not count.
	/// </summary>
	private bool IsContainedInCanvas() {
		var parent = gameObject.transform.parent;
		while (parent != null) {
			if (parent.GetComponent<Canvas>() != null) {
				return true;
			}
			parent = parent.parent;
		}
		return false;
	}

	private void ApplyAlphaToPointer(float duration, float startAlpha, float endAlpha, Action postExecuteAction = null) {
		if (duration == 0f) {
			if (postExecuteAction != null) {
				postExecuteAction();
			}
		}
		else {
			if (!isInCanvas) {
				Transform[] children = parentPointer.GetComponentsInChildren<Transform>();
				// Starting at 1 skips the root, which GetComponentsInChildren returns first.
				for (int i = 1; i < children.Length; i++) {
					children[i].gameObject.AddComponent<AlphaAnimatedSprite>();
				}
				// Passing 0 where the next call passes duration applies startAlpha first, so every
				// fade begins from that value.
				AlphaAnimation.Animate(parentPointer.transform, startAlpha, 0, false, 0, null);
                AlphaAnimation.Animate(parentPointer.transform, endAlpha, duration, false, 0, t => {
					if (postExecuteAction != null) {
						postExecuteAction();
					}
				});
			}
			else {
				foreach (RectTransform rect in canvasPointerRectTransforms) {
					rect.gameObject.AddComponent<AlphaAnimatedImage>();
				}
				AlphaAnimation.Animate(canvasPointer.transform, startAlpha, 0, false, 0, null);
				AlphaAnimation.Animate(canvasPointer.transform, endAlpha, duration, false, 0, t => {
					if (postExecuteAction != null) {
						postExecuteAction();
					}
				});
			}
		}
	}

	/// <summary>
	/// The lambda passes a GameObject and a component, so those calls resolve to Object.Destroy.
	/// The pointer is a sibling of the target and is not a child of it, so it is destroyed
	/// separately.
	/// </summary>
	public void Destroy(float duration = 0.0f) {
		ApplyAlphaToPointer(duration, 1f, 0f, delegate {
			Destroy(parentPointer);
			Destroy(this);
		});
	}

	public void Show(float duration = 0.0f) {
		if (duration == 0f) {
			enabled = true;
		}
		else {
			// A fade leaves enabled unchanged, so it only shows a pointer whose component is
			// already enabled.
			ApplyAlphaToPointer(duration, 0f, 1f);
		}
	}

	public void Hide(float duration = 0.0f) {
		if (duration == 0f) {
			enabled = false;
		}
		else {
			ApplyAlphaToPointer(duration, 1f, 0f, delegate { enabled = false; });
		}
	}

	private void OnDisable() {
		// Clears the shared reference only while it still points here, so a pointer enabled later
		// stays current.
		if (PointerMaker.CurrentActivePointer == this) PointerMaker.CurrentActivePointer = null;
		if (parentPointer != null) {
			parentPointer.SetActive(false);
		}
	}

	private void OnEnable() {
		// Also runs on AddComponent, before any pointer exists.
		PointerMaker.CurrentActivePointer = this;
		if (parentPointer != null) {
			parentPointer.SetActive(true);
		}
	}
}
