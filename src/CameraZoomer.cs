/*
 * Eases the orthographic camera's size and position toward a target chosen by ZoomTo or ZoomBack,
 * stepping a little each frame in Update. Start records the starting size and position, and these
 * serve as the base for zooming in and as the values ZoomBack returns to.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class CameraZoomer : MonoBehaviour
{
    private Camera camera;
    private readonly float animationDuration = 5.0f;

    private float defaultOrthoSize;
    private Vector3 defaultPosition;

    private float destinationOrthoSize;
    private Vector3 targetPosition;

    private float currTime;

    private void Start()
    {
        camera = GetComponent<Camera>();

        defaultOrthoSize = camera.orthographicSize;
        defaultPosition = camera.transform.position;

        destinationOrthoSize = defaultOrthoSize;
    }
	
    public void ZoomTo(Vector2 target, float zoomRate = 1.3f)
    {
        // Restarting the timer makes each new zoom begin with a small interpolation step.
        currTime = 0.0f;

        // The size is always derived from the default, not the current size, so repeated zooms do
        // not compound: a default of 5 with the 1.3 rate gives about 3.85.
        destinationOrthoSize = defaultOrthoSize / zoomRate;

        targetPosition = target;
        // The Vector2 target converts with z of 0, so the original depth is restored to keep the
        // camera at its starting distance.
        targetPosition.z = defaultPosition.z;
    }

    public void ZoomBack()
    {
        currTime = 0.0f;

        destinationOrthoSize = defaultOrthoSize;
        targetPosition = defaultPosition;
    }

    private void Update()
    {
        // This stops only when the size matches exactly and the summed absolute gap in x and y is
        // at most 0.1.
        if ((camera.orthographicSize == destinationOrthoSize)
            && (Mathf.Abs(transform.position.x - targetPosition.x) + Mathf.Abs(transform.position.y - targetPosition.y)) <= 0.1f)
        {
            return;
        }

        currTime += Time.deltaTime;
        // Each step lerps from the current position with a fraction that grows over time, so
        // motion slows as it nears the target; at 5 seconds the fraction reaches 1 and Lerp lands
        // exactly on the target.
        var lerpedPosition = Vector3.Lerp(transform.position, targetPosition, currTime / animationDuration);
        camera.transform.position = lerpedPosition;

        var lerpedOrthoSize = Mathf.Lerp(camera.orthographicSize, destinationOrthoSize, currTime / animationDuration);
        camera.orthographicSize = lerpedOrthoSize;
    }
}
