/*
 * Adds a PointerController to a target object, configures it in the order the controller requires,
 * then shows it, at once or with a fade.
 */
using UnityEngine;

/// <summary>
/// Holds the pointer whose controller was enabled last, until that controller is disabled.
/// </summary>
public static class PointerMaker {
	public static PointerController CurrentActivePointer;

	/// <summary>
	/// The prefab is applied before the offsets because the offset setters move a pointer that must
	/// already exist.
	/// </summary>
	public static PointerController PlacePointer(GameObject whereToPoint, GameObject pointerPrefab, float duration = 0.0f,
		float offsetX = 0, float offsetY = 0) {
		PointerController controller = whereToPoint.AddComponent<PointerController>();
		controller.SetPointerPrefab(pointerPrefab);
		controller.OffsetX = offsetX;
		controller.OffsetY = offsetY;
		controller.Show(duration);
		return controller;
	}

	/// <summary>
	/// The position is set before the prefab because CreatePointer reads it; a zero vector falls
	/// back to the controller's offsets.
	/// </summary>
	public static PointerController PlacePointer(GameObject whereToPoint, GameObject pointerPrefab, Vector3 position, float duration = 0.0f) {
		PointerController controller = whereToPoint.AddComponent<PointerController>();
		controller.PointerPosition = position;
		controller.SetPointerPrefab(pointerPrefab);
		controller.Show(duration);
		return controller;
	}
}
