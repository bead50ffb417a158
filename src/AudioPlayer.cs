using UnityEngine;
using pie.IO;
using pie.Control;

[RequireComponent(typeof(AudioSource))]
public class AudioPlayer : MonoBehaviour
{
    AudioClip currentSong;
    AudioSource source;
    bool pausedWhilePlaying;

    void Awake()
    {
        source = GetComponent<AudioSource>();
    }

    public void PlaySong(string path)
    {
        currentSong = ResourceLoader.LoadSong(path);
        if (currentSong != null)
        {
            if (source.isPlaying)
            {
                source.Stop();
            }
            source.clip = currentSong;
            // With music off the clip is still assigned, just not started.
            if (PlayerDataManager.Profile.HasMusic)
            {
                source.Play();
            }
        }
    }

    public void StopSong()
    {
        if (source.isPlaying)
        {
            source.Stop();
        }
    }

    public void PlaySound(string path)
    {
        if (!PlayerDataManager.Profile.HasSound) { return; }

        var clip = ResourceLoader.LoadSound(path);
        if (clip != null)
        {
            source.PlayOneShot(clip);
        }
    }

    /// <summary>
    /// Skips the HasSound check the path overload makes.
    /// </summary>
    public void PlaySound(AudioClip clip)
    {
        source.PlayOneShot(clip);
    }

    public void Stop()
    {
        source.Stop();
    }

    public void Pause()
    {
        pausedWhilePlaying = source.isPlaying;
        source.Pause();
    }

    public void Unpause()
    {
        // Only what Pause found playing is resumed, so a song that music off never started or
        // that was stopped stays silent. Stop rewinds to 0, so a nonzero time while not playing
        // means paused; anything else restarts from the beginning.
        if (!pausedWhilePlaying)
        {
            return;
        }
        if (!source.isPlaying && source.time != 0)
        { // unpause
            source.UnPause();
        }
        else
        { // play from beginning
            source.Play();
        }
    }

    public void StopAllSounds() {
        // Leaves the current song playing and stops every other scene source that has a clip.
        var sources = FindObjectsOfType<AudioSource>();
        foreach (var src in sources) {
            if (src.clip != null && src.clip != currentSong) {
                src.Stop();
            }
        }

    }
}
