/*
 * Sets the orthographic half-height from the configured world width and screen aspect, so the view
 * spans that width.
 */
using UnityEngine;

[ExecuteInEditMode]
public class MenuCameraScaler : MonoBehaviour
{
    [Header("Settings")]
    [SerializeField] float width;

    Camera thisCamera;

    void Awake()
    {
        thisCamera = GetComponent<Camera>();
    }

    void Start()
    {
        float height = width * Screen.height / Screen.width;
        thisCamera.orthographicSize = height * 0.5f;
    }
}
