/*
 * Registers "setMusic". One parameter switches the dialogue music, and none stops it.
 */
using System.Collections.Generic;
using UnityEngine;

public class CmdSetMusic : MonoBehaviour, Command {
	public string Name { get { return "setMusic"; } }

	public DialogueUI dui;

	void Start() {
		CommandParser.RegisterCommand (this);
	}

	public void Execute (List<string> parameters) {
		// More than one parameter is logged, but execution still goes on and uses only the first.
		if (parameters.Count > 1) {
			Debug.LogError ("incorrect number of parameters to command SetMusic (expected 0 or 1)");
		}
		Debug.Log ("Execute: setMusic " + (parameters.Count == 1 ? parameters [0] : "(stop music)"));

		if (parameters.Count == 0) {
			dui.StopMusic ();
		} else {
			dui.SetMusic (parameters [0]);
		}
	}
}
