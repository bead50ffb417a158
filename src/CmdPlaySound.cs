using System.Collections.Generic;
using UnityEngine;

public class CmdPlaySound : MonoBehaviour, Command {

    public string Name {
        get {
            return "playSound";
        }
    }

    public AudioPlayer Player;

    // Use this for initialization
    void Start () {
        CommandParser.RegisterCommand (this);
    }
	
	/// <summary>
	/// Expects exactly one parameter, the sound path; extra ones are logged as an error but
	/// ignored, and none is logged and does nothing.
	/// </summary>
	public void Execute(List<string> parameters) {
        Debug.Log ("Execute: playSound " + string.Join (" ", parameters));
		if (parameters.Count != 1) {
			Debug.LogError ("incorrect number of parameters to command playSound (expected 1)");
		}
		if (parameters.Count == 0) {
			return;
		}

		var clipName = parameters [0];

        Player.PlaySound (clipName);

	}
}
