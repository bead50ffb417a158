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
	/// ignored.
	/// </summary>
	public void Execute(List<string> parameters) {
        Debug.Log ("Execute: playSound " + parameters [0]);
		if (parameters.Count != 1) {
			Debug.LogError ("incorrect number of parameters to command playSound (expected 1)");
		}

		var clipName = parameters [0];

        Player.PlaySound (clipName);

	}
}
