using System.Collections;
using UnityEngine;

/// <summary>
/// Takes a picture of the screen at the end of the frame and opens the share panel with it.
/// </summary>
public class PanelShare : MonoBehaviour
{
    public Texture2D Shot;

    public void StartShareScreenShot()
    {
        gameObject.SetActive(true);
        StartCoroutine(TakeShot());
    }

    IEnumerator TakeShot()
    {
        yield return new WaitForEndOfFrame();
        var shot = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
        shot.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0, false);
        shot.Apply();
        Shot = shot;
        Debug.Log("Screenshot ready to share: " + shot.width + "x" + shot.height);
    }
}
