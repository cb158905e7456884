/*
 * Captures the screenshot camera's render texture into a Texture2D and hands it to the share photo
 * panel. ScreenShot starts a coroutine that enables the frame canvas and the camera and waits one
 * frame. It then replaces the previous Result with a fresh copy of the target, shows it through
 * SharePhotoController, and disables the camera and canvas again. Awake sizes the camera so the
 * 3:4 shot frames the background view.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Utilities;
public class Screenshot : MonoBehaviour
{

    [SerializeField] private Camera screenshotCamera;
    [SerializeField] private Camera backgroundCamera;
    [SerializeField] private SharePhotoController sharePhotoController;
    [SerializeField] private Canvas screenshotCanvas; //canvas с рамкой скриншота

    public Texture2D Result { get; private set; }
    public bool CameraActive { set { screenshotCamera.gameObject.SetActive(value); } }
    readonly float screenshotAspect = 0.75f;
    readonly float screenshotFrameOffset = 1.098f;

    void Awake()
    {
        // Width-matched 3:4 framing with a margin, e.g. size 5 and aspect 0.5625 give 5 × 0.5625 /
        // 0.75 = 3.75, and × 1.098 ≈ 4.12.
        screenshotCamera.orthographicSize = backgroundCamera.orthographicSize * backgroundCamera.aspect / screenshotAspect * screenshotFrameOffset;
    }
    
    public Texture2D TakeScreenshot()
    {
        // ReadPixels copies from the active render texture, so the camera's target is made active
        // first. The copy covers the target's full size.
        RenderTexture.active = screenshotCamera.targetTexture;
        Texture2D tex = new Texture2D(screenshotCamera.targetTexture.width, screenshotCamera.targetTexture.height);
        tex.ReadPixels(new Rect(0, 0, screenshotCamera.targetTexture.width, screenshotCamera.targetTexture.height), 0, 0);
        tex.Apply();
        return tex;
    }

    public void ScreenShot()
    {
        StartCoroutine(RenderFrame());
    }

    private IEnumerator RenderFrame()
    {
        screenshotCanvas.gameObject.SetActive(true);
        CameraActive = true;
        // Waiting one frame lets the freshly enabled camera and frame canvas render into the
        // target before it is read.
        yield return null;
        // The previous shot's texture is released before it is replaced.
        if (Result != null)
        {
            Destroy(Result);
        }
        Result = TakeScreenshot();
        sharePhotoController.SetImage(Result);
        sharePhotoController.Show();
        CameraActive = false;
        screenshotCanvas.gameObject.SetActive(false);
    }
}
