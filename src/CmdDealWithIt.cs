/*
 * Plays a timed "deal with it" gag when the command parser runs it with no parameters. It parents
 * a glasses prefab to the character art, plays its "yeah" animation at quarter speed, pauses the
 * AudioPlayer and plays a one-shot clip. After 5.5 seconds Finish plays "unyeah" at speed 5 and
 * unpauses the player, and one second later the glasses are destroyed. The spawned instance is
 * held in one field shared by these three steps.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class CmdDealWithIt : MonoBehaviour, Command
{
    public AudioPlayer Player;
    public AudioClip Yeah;
    public GameObject Glasses;
    public GameObject CharacterArt;

    public AudioSource YeahSource;
    private GameObject glasses;

    public string Name => "dealWithIt";

    void Start()
    {
        YeahSource = GetComponent<AudioSource>();

        CommandParser.RegisterCommand(this);
    }

    public void Execute(System.Collections.Generic.List<string> parameters)
    {
        Debug.Log("Execute: dealWithIt");

        if (parameters.Count > 0)
        {
            Debug.LogError("incorrect number of parameters to command dealWithIt (expected 0)");
        }

        // Extra parameters are only logged above; this guard is what actually skips the effect.
        if (parameters.Count == 0)
        {
            glasses = Instantiate(Glasses, CharacterArt.transform);
            var anim = glasses.GetComponent<Animation>();
            anim["yeah"].speed = 0.25f;
            anim.Play();
            Player.Pause();
            YeahSource.PlayOneShot(Yeah);
            Invoke(nameof(Finish), 5.5f);
        }
    }

    void Finish()
    {
        var anim = glasses.GetComponent<Animation>();
        anim.clip = anim.GetClip("unyeah");
        anim["unyeah"].speed = 5;
        anim.Play();
        Player.Unpause();
        Invoke(nameof(DestroyGlasses), 1);
    }

    void DestroyGlasses()
    {
        Destroy(glasses);
    }
}
