/*
 * Opens web links from UI buttons: either a URL passed in by the button event, or a store link
 * chosen from Application.platform.
 */
using UnityEngine;

public class ExternalLinkButton : MonoBehaviour
{
    [Header("Only needed for platform specific links")]
    public string LinkAndroid;
    public string LinkApple;
    
    public void ClickedLink(string url)
    {
        Application.OpenURL(url);
    }

    public void ClickedPlatformSpecificLink()
    {
        // Both links must be set even on a platform that uses only one, because every platform
        // other than iOS falls back to the Android link.
        if (string.IsNullOrEmpty(LinkAndroid) || string.IsNullOrEmpty(LinkApple))
        {
            Debug.LogWarning("ExternalLinkButton: You need to set both android and apple link");
            return;
        }

        if (Application.platform == RuntimePlatform.Android)
        {
            Application.OpenURL(LinkAndroid);
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            Application.OpenURL(LinkApple);
        }
        else
        {
            Debug.Log("ExternalLinkButton: You are not on apple/android, opening Android");
            Application.OpenURL(LinkAndroid);
        }
    }
}
