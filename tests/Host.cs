using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using Newtonsoft.Json.Linq;
using Xunit;

/// <summary>
/// Runs the game's console host in a child process, with a data folder of its own, and reads what
/// it prints for each command.
/// </summary>
public sealed class Host : IDisposable
{
    readonly Process process;
    readonly StringBuilder output = new StringBuilder();
    readonly StringBuilder errors = new StringBuilder();

    public Host(string data = null, params string[] options)
    {
        Data = data ?? Directory.CreateTempSubdirectory("game-test").FullName;
        var info = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true };
        info.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "example.dll"));
        info.ArgumentList.Add("--data");
        info.ArgumentList.Add(Data);
        foreach (var option in options)
        {
            info.ArgumentList.Add(option);
        }
        process = Process.Start(info);
        process.ErrorDataReceived += (sender, e) => errors.AppendLine(e.Data);
        process.BeginErrorReadLine();
        Screen = ReadScreen();
    }

    public string Data { get; }

    public string SavePath { get { return Path.Combine(Data, "persistent", "playerData.json"); } }

    public JObject Save { get { return JObject.Parse(File.ReadAllText(SavePath)); } }

    /// <summary>
    /// What the last command printed: its log lines and the screen.
    /// </summary>
    public string Screen { get; private set; }

    /// <summary>
    /// Everything printed so far.
    /// </summary>
    public string Output { get { return output.ToString(); } }

    /// <summary>
    /// A phone launch on a fresh data folder, through the consent screen to the store.
    /// </summary>
    public static Host AtStore()
    {
        var host = new Host();
        host.Send("click Accept");
        host.WaitFor("== Store");
        return host;
    }

    public string Send(string command)
    {
        process.StandardInput.WriteLine(command);
        return Screen = ReadScreen();
    }

    /// <summary>
    /// Runs the game a simulated second at a time until the text shows (the download thread runs
    /// in real time), then a few frames more, so that a scene loaded in the last frame has started.
    /// </summary>
    public string WaitFor(string text, int seconds = 120)
    {
        for (var i = 0; i < seconds && !Screen.Contains(text); i++)
        {
            Send("wait 1");
        }
        var found = Screen;
        Assert.True(found.Contains(text), text + " not shown\n" + errors + Output.Substring(Math.Max(0, Output.Length - 3000)));
        Send("wait 0.1");
        return found;
    }

    /// <summary>
    /// Plays the season's next episode from the store until its first line shows.
    /// </summary>
    public string Play(string season)
    {
        Send("click " + season);
        Send("click Play");
        return WaitFor("== Episode");
    }

    /// <summary>
    /// Leaves an episode by its Home button for the store.
    /// </summary>
    public string Home()
    {
        Send("click Home");
        return WaitFor("== Store");
    }

    /// <summary>
    /// Holds Space (the dialogue's fast-forward key) until the text shows.
    /// </summary>
    public string SkipTo(string text)
    {
        Send("hold Space");
        var found = WaitFor(text);
        Send("release Space");
        return found;
    }

    /// <summary>
    /// Plays Harbor Lights from the store, fast, up to its first choice.
    /// </summary>
    public string PlayToFirstChoice()
    {
        Play("Harbor Lights");
        return SkipTo("button PremiumChoice");
    }

    /// <summary>
    /// Quits, changes the save file, and launches again on the same data up to the store.
    /// </summary>
    public Host Relaunch(Action<JObject> change)
    {
        Dispose();
        var save = Save;
        change(save);
        File.WriteAllText(SavePath, save.ToString());
        var again = new Host(Data);
        again.WaitFor("== Store");
        return again;
    }

    public static void AssertInOrder(string text, params string[] parts)
    {
        var at = 0;
        foreach (var part in parts)
        {
            at = text.IndexOf(part, at, StringComparison.Ordinal);
            Assert.True(at >= 0, part + " missing or out of order");
        }
    }

    string ReadScreen()
    {
        var screen = new StringBuilder();
        string line;
        while ((line = process.StandardOutput.ReadLine()) != null && line != "==")
        {
            screen.AppendLine(line);
        }
        output.Append(screen);
        return screen.ToString();
    }

    public void Dispose()
    {
        process.StandardInput.WriteLine("quit");
        if (!process.WaitForExit(10000))
        {
            process.Kill();
        }
    }
}
