/*
 * Connects services, stores consent in PlayerPrefs (Gameflow reads it on the next launch), then
 * loads the Start scene.
 */
using pie.Control;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GDPRConsentButton : MonoBehaviour
{
    public void ClickedOK()
    {
        Game.Flow.ConnectToServices();
        PlayerPrefs.SetInt("GDPRConsent", 1);
        PlayerPrefs.Save();
        SceneManager.LoadScene("Start");
    }
}
