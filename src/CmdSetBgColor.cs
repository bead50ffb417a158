/*
 * Registers "setBgColor" at Start and sets the dialogue background from its single parameter, the
 * same call that setScene makes.
 */
using System.Collections.Generic;
using UnityEngine;

public class CmdSetBgColor : MonoBehaviour, Command {

	public string Name { get { return "setBgColor"; } }


    public DialogueUI dui;

	public void Execute(List<string> parameters) {
		// A wrong count is only logged. The background changes only when there is exactly one
		// parameter, so extra parameters do nothing.
		if (parameters.Count != 1) {
			Debug.LogError ("incorrect number of parameters to command setBgColor");
		}

		Debug.Log ("Execute: setBgColor " + string.Join (" ", parameters) + "   frame " + Time.frameCount);
		if (parameters.Count == 1) {
			dui.SetBackground (parameters [0]);
		}
	}

    // Use this for initialization
    void Start () {
        CommandParser.RegisterCommand (this);
    }
}
