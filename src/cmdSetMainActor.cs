/*
 * Registers "setMainActor" and stores its single trimmed parameter as the line runner's MainActor.
 * Any other parameter count is logged and changes nothing.
 */
using System.Collections.Generic;
using UnityEngine;

public class cmdSetMainActor : MonoBehaviour, Command {
    public string Name {
        get {
            return "setMainActor";
        }
    }

    public DialogueUI dialogue;

    // Use this for initialization
    void Start () {
        CommandParser.RegisterCommand (this);
    }
	

	public void Execute(List<string> parameters) {
		if (parameters.Count != 1) {
			Debug.LogError ("incorrect number of parameters to command setMainActor (expected 1)");
		} 

		else {
			Debug.Log("Execute: setMainActor" + parameters[0]);
			// Trim removes whitespace other than spaces, such as a trailing tab or newline, that
			// the parser's space-only split leaves on the token.
			dialogue.lineRunner.MainActor = parameters [0].Trim();

		}
	}
}
