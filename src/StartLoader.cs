/*
 * Races a connection wait against a five-second timeout before entering the store. Once Stories
 * reports initialized and the PlayFab login has completed, player data, currency and the key timer
 * are initialized in that order and the Store scene loads; on timeout, a dialog offers a retry.
 */
using System.Collections;
using I2.Loc;
using pie.Control;
using static pie.Control.Game;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class StartLoader : MonoBehaviour
{
    public GameObject NoConnectionDialog;
    public Button RetryButton;
    
    void Start()
    {
        RetryButton.onClick.AddListener(RetryManifestDownload);
        Wait();
    }

    private void Wait()
    {
        // Both coroutines are started by name so that each can stop the other through
        // StopCoroutine with the same string.
        StartCoroutine("WaitForConnections");
        StartCoroutine("WaitForTimeout");
    }

    IEnumerator WaitForConnections()
    {
        yield return new WaitForSeconds(1f);
        yield return new WaitUntil(IsConnected);
        StopCoroutine("WaitForTimeout"); // we are connected, disable timeout
        InitializeGame();
    }

    IEnumerator WaitForTimeout()
    {
        yield return new WaitForSeconds(5f);
        StopCoroutine("WaitForConnections"); // we are timedout, disable connection
        NoConnectionDialog.SetActive(true);
    }

    private static void InitializeGame()
    {
        PlayerDataManager.Initialize();
        Currency.Initialize();
        Game.KeyTimer.Initialize();
        SceneManager.LoadScene("Store");
    }

    /// <summary>
    /// Retries only the piece that is still missing, then hides the dialog and restarts the race.
    /// </summary>
    void RetryManifestDownload()
    {
        if (!Stories.IsInitialized()) // try again to get manifest
        {
            RemoteSettings.ForceUpdate();
        }

        if (!LiveOps.IsLoggedIn()) // try again to login
        {
            LiveOps.Login();
        }

        NoConnectionDialog.SetActive(false);
        Wait();
    }

    private static bool IsConnected()
    {
        return Stories.IsInitialized() && LiveOps.IsLoggedIn();
    }
}
