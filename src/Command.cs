using System.Collections.Generic;

/// <summary>
/// A story command that CommandParser runs by its name, e.g. "setScene park".
/// </summary>
public interface Command
{
    string Name { get; }

    void Execute(List<string> parameters);
}
