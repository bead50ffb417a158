/*
 * Boot-time flow controller. Awake logs the version and build, caches the temporary cache path for
 * reads off the main thread, and routes to the resolution picker, Start or GDPRConsent scene.
 * ConnectToServices is called here and by the consent button, so services start once consent is
 * known, except on desktop with the picker enabled.
 */
using pie.Control;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Gameflow : MonoBehaviour
{
    public bool AlwaysShowGDPR;
    public string VersionString;
    public string BuildNumber;
    public bool UseResolutionPicker = true;

    private string cachePath;

    /// <summary>
    /// Background code such as BatchDownloader and DownloadQueue reads the path through this
    /// property, using the value Awake captured on the main thread.
    /// </summary>
    public string SafeCachePath
    {
        get
        {
            string path;
            lock (cachePath)
            {
                path = cachePath;
            }

            return path;
        }
    }

    public void ConnectToServices()
    {
        if (!IsDesktop())
        {
            Game.Notifications.Initialize();
        }

        LiveOps.Login();
        pie.liveops.Analytics.Connect();
    }

    private bool IsDesktop()
    {
        return SystemInfo.deviceType == DeviceType.Desktop;
    }

    void Awake()
    {
        Debug.Log("VERSION: " + Application.version);
        // The build number is read from a Resources asset named build through ToString.
        BuildNumber = Resources.Load("build").ToString();
        Debug.Log("BUILD: " + BuildNumber);

        lock (Application.temporaryCachePath)
        {
            cachePath = Application.temporaryCachePath;
        }

        bool hasConsented = PlayerPrefs.GetInt("GDPRConsent") == 1;

        // The desktop check wins over consent. Desktop with the picker goes to ResolutionPicker;
        // mobile with consent 1 and AlwaysShowGDPR off goes to Start; everything else goes to
        // GDPRConsent.
        if (IsDesktop() && UseResolutionPicker)
        {
            ConnectToServices();
            SceneManager.LoadScene("ResolutionPicker");
        } else if (!AlwaysShowGDPR && hasConsented)
        {
            ConnectToServices();
            SceneManager.LoadScene("Start");
        }
        else
        {
            SceneManager.LoadScene("GDPRConsent");
        }
    }

    public void SetVersionString()
    {
        // Example: version 1.2, build 45 and manifest 7 give "v1.2b45m7".
        VersionString = "v" + Application.version + "b" + Game.Flow.BuildNumber + "m" + Game.Remote.ManifestVersion;
    }

}
