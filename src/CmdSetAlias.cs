/*
 * Rebuilds a multi-word actor name that the command parser split on spaces and passes it with its
 * alias to the dialogue UI. Execute takes the last parameter as the alias and joins all earlier
 * ones as the actor name.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class CmdSetAlias : MonoBehaviour, Command {
    public string Name {
        get {
            return "setAlias";
        }
    }

    public DialogueUI dui;

    // Use this for initialization
    void Start () {
        CommandParser.RegisterCommand (this);
    }
	

	public void Execute(List<string> parameters) {
        var actorName = GetActorFromAliasCommand(parameters);
        Debug.Log("Execute: setAlias " + actorName + " " + parameters.Last());
        dui.SetActorAlias(actorName, parameters.Last());

	}

    /// <summary>
    /// Joins every parameter but the last with single spaces. For example, [Old, Man, Bob] gives
    /// "Old Man". It requires at least two parameters, because Aggregate has no seed and needs one
    /// or more elements.
    /// </summary>
    public static string GetActorFromAliasCommand(List<string> parameters) {
        return parameters.Take(parameters.Count - 1)
                         .Aggregate((i, j) => i + " " + j);
    }
}
