/*
 * Saves PNG screenshots into a folder set through GetPathOnDisk, and runs in the editor as well as
 * in play mode. CaptureScreenShot checks that a camera and path are set, then starts Capture.
 * Capture asks ScreenCapture for a file at path/title plus a random number, scaled by resolution.
 */
using System.Collections;
using UnityEngine;

[ExecuteInEditMode]
public class ScreenshotHandler : MonoBehaviour
{
    [Header("Settings")]
    [SerializeField] private int resolution = 3;
    [SerializeField] private string title = "CaptureScreen";

    [SerializeField] private string path = "";

    public Camera targetCamera;

    //Capture a Screen Shot

    public void CaptureScreenShot()
    {

        if(targetCamera == null)
        {
            Debug.LogError("Target has not been assigned!");
            return;
        }
        if (path == "")
        {
            Debug.LogError("Target has not been found!");
            return;
        }

        StopCoroutine(Capture());
        StartCoroutine(Capture());
       
    }

    IEnumerator Capture()
    {
        Debug.Log("Capturing screen shot...");

        int randomNumber;
        // The int overload excludes the upper bound, giving suffixes 0 to 99998. Repeats are
        // possible and would overwrite an earlier file.
        randomNumber = Random.Range(0, 99999);
        
        // Resolution is a size multiplier: with 3, a 1920x1080 screen saves at 5760x3240.
        ScreenCapture.CaptureScreenshot(path + "/" + title + randomNumber  + ".png", resolution);
        yield return null;

        Debug.Log("Screen Shot Saved At Path: " + path);
    }

    public void GetPathOnDisk(string currentPath)
    {
        path = currentPath;
    }

    public void OnValidate()
    {
        // Clamps inspector edits so the multiplier is never below 1.
        if (resolution <= 0)
        {
            resolution = 1;
        }
    }

    public string GetPath()
    {
        return path;
    }
}
