/*
 * Dispatches text commands by name. Command components add themselves to a static registry in
 * their Start, so a name becomes callable only after that component has started.
 */
using System.Collections.Generic;
using UnityEngine;

public class CommandParser : MonoBehaviour {
    /// <summary>
    /// Static, so the registry is shared by every parser instance and lives across scene loads.
    /// </summary>
    static Dictionary<string, Command> commands = new Dictionary<string, Command>();

    public void Parse(string line) {
        // Splitting on spaces alone means multi-word values arrive as separate parameters. Tabs or
        // newlines stay inside tokens. The line needs at least one non-space token for parts[0].
        var parts = line.Split(new char[] {' '}, System.StringSplitOptions.RemoveEmptyEntries);
        
        var cmdName = parts[0];
        List<string> parameters = new List<string>();

        string s = "Running command '" + cmdName + "' with parameters:";
        for(int i = 1; i < parts.Length; i++) {
            s += " " + parts[i];
            parameters.Add(parts[i]);
        }
        Debug.Log(s);
        

        if (commands.ContainsKey(cmdName)) {
            commands[cmdName].Execute(parameters);
        } else {
            Debug.LogWarning ("command " + cmdName + " not found");
        }
            
    }

    public static void RegisterCommand(Command c) {
        // Registering a second command with the same Name replaces the first.
        commands[c.Name] = c;
    }
}
