/*
 * Passes the fade-away animation's end event to the line runner's FadeAwayComplete flag.
 */
using UnityEngine;

public class CharacterAnimEventSink : MonoBehaviour
{
    public DialogueUI dui;

    public void FadeAwayFinished()
    {
        Debug.Log("FadeAwayFinished");
        dui.lineRunner.FadeAwayComplete = true;
    }
}
