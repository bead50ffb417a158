/*
 * Mirrors the saved music and sound settings on two toggles; a change is applied to the scene's
 * AudioPlayer, if one exists, and saved.
 */
using pie.Control;
using UnityEngine;
using UnityEngine.UI;

public class SoundUI : MonoBehaviour
{
    public Toggle MusicToggle;
    public Toggle SoundToggle;

    private void Start()
    {
        // Values are set before the listeners are added, so setting them causes no pause or save.
        MusicToggle.isOn = PlayerDataManager.Profile.HasMusic;
        SoundToggle.isOn = PlayerDataManager.Profile.HasSound;
        MusicToggle.onValueChanged.AddListener(ToggledMusic);
        SoundToggle.onValueChanged.AddListener(ToggledSound);
    }
    
    private void ToggledMusic(bool useMusic)
    {
        Debug.Log("Toggling music to " + useMusic);
        var player = FindObjectOfType<AudioPlayer>();
        if (player != null)
        {
            if (useMusic)
            {
                player.Unpause();
            }
            else
            {
                player.Pause();
            }
        }
        PlayerDataManager.Profile.HasMusic = useMusic;
        PlayerDataManager.SaveData();
    }

    private void ToggledSound(bool useSound)
    {
        Debug.Log("Toggling sound to " + useSound);
        // Turning sound on needs no action; turning it off stops sounds already playing.
        if (!useSound)
        {
            var player = FindObjectOfType<AudioPlayer>();
            if (player)
            {
                player.StopAllSounds();
            }
        }
        PlayerDataManager.Profile.HasSound = useSound;
        PlayerDataManager.SaveData();
    }
}
