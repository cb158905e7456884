/*
 * Sends Screenshot's latest Result image, with a store link as text, to the Android share sheet.
 * ShareScreenshot needs Result to have been produced first. Outside the editor,
 * OpenShareImageMobileNativeDialog writes the image as a JPEG to persistent storage and builds an
 * ACTION_SEND intent carrying the image URI, text and title. It then starts a chooser from the
 * current Unity activity. In the editor it only logs the text.
 */
using UnityEngine;

[RequireComponent(typeof(Screenshot))]
public class Share
{
    private readonly Screenshot screenshotManager;
    
    readonly string androidLink = "http://play.google.com/store/apps/details?id=com.ixbevan.riverspuzzle";
    readonly string iosLink = "http://play.google.com/store/apps/details?id=com.ixbevan.riverspuzzle";

    public Share(Screenshot screenshot)
    {
        screenshotManager = screenshot;
    }
    
    public void ShareScreenshot()
    {
        ShareScreenshot(screenshotManager.Result, androidLink);
    }

    private void ShareScreenshot(Texture2D screenshotTexture, string text)
    {
        OpenShareImageMobileNativeDialog(text, screenshotTexture);
    }

    static int CurrentSDK
    {
        get
        {
            // Reads Android's SDK_INT through JNI, and the using block disposes the Java class
            // reference.
            using (var version = new AndroidJavaClass("android.os.Build$VERSION"))
            {
                return version.GetStatic<int>("SDK_INT");
            }
        }
    }

    private void OpenShareImageMobileNativeDialog(string shareText, Texture2D screenshot)
    {
		if (Application.isEditor)
		{
			Debug.LogWarning("********** Very Simple Share doesn't work in the editor. **********");
			Debug.LogWarning("********** share text will be : " + shareText + " **********");
			return;
		}

        // The text is encoded with the platform default encoding and decoded as UTF-8, so plain
        // ASCII passes through unchanged.
        byte[] text = System.Text.Encoding.Default.GetBytes(shareText);
        shareText = System.Text.Encoding.UTF8.GetString(text);

        // The same file name is reused, so each share overwrites the previous image. Quality 100
        // is the highest JPEG setting.
        string imageFilePath = Application.persistentDataPath + "/ScreenshotVSSHARE.jpg";
        System.IO.File.WriteAllBytes(imageFilePath, screenshot.EncodeToJPG(100));

        // Share intent
        AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
        AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");

        intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));

        AndroidJavaObject uriObject;
        AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        if (CurrentSDK >= 24)
        {
            AndroidJavaClass fileProviderClass = new AndroidJavaClass("android.support.v4.content.FileProvider");
            uriObject = fileProviderClass.CallStatic<AndroidJavaObject>("getUriForFile", currentActivity, "com.ixbevan.riverspuzzle.provider", new AndroidJavaObject("java.io.File", imageFilePath));
        }
        else
        {
            AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri");
            uriObject = uriClass.CallStatic<AndroidJavaObject>("parse", "file://" + imageFilePath);
        }
        intentObject.Call<AndroidJavaObject>("setType", "image/*");
        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_STREAM"), uriObject);
        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), shareText);
        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TITLE"), "Rivers Puzzle");
        // The chooser lets the user pick the receiving app rather than falling back to a default
        // one.
        AndroidJavaObject chooser = intentClass.CallStatic<AndroidJavaObject>("createChooser", intentObject, "Share");
        currentActivity.Call("startActivity", chooser);
    }
}
