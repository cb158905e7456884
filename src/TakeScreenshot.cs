/*
 * Takes a screenshot with an overlay shown and the screenshot camera on, then passes the texture
 * to the share dialog. The overlay and camera are turned off again afterwards.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TakeScreenshot : MonoBehaviour {
    [SerializeField] private Screenshot screenshotManager;
    [SerializeField] private GameObject overlayForScreenshot;
    [SerializeField] private Image image;
    
    public Texture2D Result;

    private SharePhotoController sharePhotoController;

    private void Awake() {
        // The share controller is looked up from the image's parents.
        sharePhotoController = image.GetComponentInParent<SharePhotoController>();
    }

    public void ScreenShot() {
        StartCoroutine(RenderFrame());
    }

    /// <summary>
    /// Calls are not guarded, so overlapping captures can run together.
    /// </summary>
    IEnumerator RenderFrame() {

        overlayForScreenshot.SetActive(true);
        screenshotManager.CameraActive = true;

        // Waiting one frame lets the overlay and camera take effect before capture.
        yield return null;
        
        // The previous shot's texture is released before it is replaced.
        if (Result != null) {
            Destroy(Result);
        }
        Result = screenshotManager.TakeScreenshot();
        sharePhotoController.SetImage(Result);
        sharePhotoController.Show();
        overlayForScreenshot.SetActive(false);
        screenshotManager.CameraActive = false;
        
    }

}
