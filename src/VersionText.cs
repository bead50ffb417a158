/*
 * Shows the game's version string in a text field at Start.
 */
using pie.Control;
using TMPro;
using UnityEngine;

public class VersionText : MonoBehaviour
{
    public TMP_Text Text;

    void Start()
    {
        Text.text = Game.Flow.VersionString;
    }
}
