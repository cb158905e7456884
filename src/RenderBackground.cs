/*
 * Renders the background camera's view once into a screen-sized texture, then shows that texture
 * on a RawImage in place of live rendering. Start points the camera at the new texture, matches
 * the main camera's zoom, and moves the camera's colour onto the image. On the second LateUpdate
 * the captured frame is handed to the image, the canvas moves to world space, and the background
 * camera and this component are switched off.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class RenderBackground : MonoBehaviour {

    [SerializeField] private RawImage backgroundImage;
    [SerializeField] private Camera backgroundCamera;

    RenderTexture backgroundTexture;
    bool isRendered;
    Color backgroundColor;
    void Start () {
        bool isTutorial = SceneManager.GetActiveScene().name == SceneNamesProvider.Tutorial;
        // In the tutorial scene the texture is 25% wider than the screen, e.g. 1080 pixels becomes
        // 1350.
        backgroundTexture = new RenderTexture(isTutorial ? (int)(Screen.width * 1.25f) : Screen.width, Screen.height, 0);
        backgroundCamera.targetTexture = backgroundTexture;
        backgroundCamera.orthographicSize = Camera.main.orthographicSize;
        backgroundColor = backgroundCamera.backgroundColor;
        // Until the capture, the image shows the camera's colour at full alpha while the camera
        // clears to transparent. As a result the texture holds only what the camera draws.
        backgroundImage.color = new Color { r = backgroundColor.r, g = backgroundColor.g, b = backgroundColor.b, a = 1f };
        backgroundCamera.backgroundColor = new Color(0, 0, 0, 0);
    }

    private void LateUpdate()
    {
        // This is skipped on the first LateUpdate, so one frame is rendered into the texture
        // before the camera is detached.
        if (isRendered)
        {
            backgroundCamera.targetTexture = null;
            backgroundCamera.backgroundColor = backgroundColor;
            // White leaves the texture's own colours untinted.
            backgroundImage.color = Color.white;
            backgroundImage.texture = backgroundTexture;
            GetComponentInParent<Canvas>().renderMode = RenderMode.WorldSpace;
            transform.parent.gameObject.layer = 0;
            gameObject.layer = 0;
            Camera.main.clearFlags = CameraClearFlags.Depth;
            backgroundCamera.gameObject.SetActive(false);
            enabled = false;
        }
        isRendered = true;
    }
}
