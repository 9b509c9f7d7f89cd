/*
 * Provides two coroutines. One waits the given number of seconds and then asks Unity to capture
 * the screen under the given name. The other reads a file of that name from persistentDataPath
 * through WWW and loads it into a new texture on a UITexture.
 */
using UnityEngine;
using System.Collections;

namespace Ixrorio
{
    public class ScreenshotTools : MonoBehaviour
    {
        public static IEnumerator TakeScreenshot(string name, float delay)
        {
            yield return new WaitForSeconds(delay);

            string rootPath = string.Empty;

            Application.CaptureScreenshot(rootPath + name);
        }

        public static IEnumerator LoadScreenshot(string name, UITexture screenshot)
        {
            string filePath = Application.persistentDataPath + "/" + name;

	        Debug.Log(filePath);

            // If the file is missing, the widget is left untouched.
            if (System.IO.File.Exists(filePath))
            {
                WWW screenshotResource = new WWW("file://" + filePath);
                yield return screenshotResource;

                screenshot.mainTexture = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
                screenshot.mainTexture.anisoLevel = 2;

                screenshotResource.LoadImageIntoTexture((Texture2D)(screenshot.mainTexture));
                screenshot.transform.localScale = Vector3.one;
            }
        }
    }
}
