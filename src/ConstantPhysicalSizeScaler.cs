using UnityEngine;

/// <summary>
/// Scales object based on its distance to camera, relative
/// to where it would be with the reference orthographic size.
/// </summary>
public class ConstantPhysicalSizeScaler : MonoBehaviour
{
    Camera camera;

    [SerializeField]
    private float referenceCameraSize;

    public float ReferenceCameraSize
    {
        get
        {
            return referenceCameraSize;
        }
    }

    private void Start()
    {
        camera = Camera.main;

        // A zero reference size would divide by zero below.
        if(referenceCameraSize == 0)
        {
            throw new System.Exception("Reference camera size not set");
        }

        // Applied once to the current scale; orthographic size 10 with reference 5 doubles it.
        float scaleFactor = camera.orthographicSize / referenceCameraSize;
        transform.localScale *= scaleFactor;
    }
}
