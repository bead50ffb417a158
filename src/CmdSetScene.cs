/*
 * Registers "setScene". With exactly one parameter it sets the dialogue background to it; any
 * other count is logged and nothing changes.
 */
using System.Collections.Generic;
using UnityEngine;

public class CmdSetScene : MonoBehaviour, Command {
    public string Name {
        get {
            return "setScene";
        }
    }

    public DialogueUI dui;

	public void Execute(List<string> parameters) {
		if (parameters.Count != 1) {
			Debug.LogError ("incorrect number of parameters to command SetScene (expected 1)");
		} else {
			Debug.Log ("Execute: setScene " + parameters[0] + "   frame " + Time.frameCount);
			dui.SetBackground (parameters [0]);
		}
	}

    // Use this for initialization
    void Start () {
        CommandParser.RegisterCommand (this);
    }
}
