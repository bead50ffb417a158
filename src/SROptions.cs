/*
 * Options object for an in-game debug panel. The nested attributes carry range, step, sort and
 * display-name metadata for properties and methods. The public methods tagged with Category act as
 * debug actions for the cache, player data, currencies and story. Story actions look up the live
 * DialogueUI on each call and do nothing outside the episode scene. One shared instance is exposed
 * through Current, and OnPropertyChanged raises PropertyChanged for listeners.
 */
using System;
using System.IO;
using System.Collections;
using System.ComponentModel;
using pie.Control;
using pie.IO;
using UnityEngine;
using SimpleFileBrowser;

public class SROptions {

    private DialogueUI ui;

    /// <summary>
    /// Declares the allowed numeric range of a property as Min and Max.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class NumberRangeAttribute : Attribute
    {
        // See the attribute guidelines at
        //  http://go.microsoft.com/fwlink/?LinkId=85236
        public readonly double Max;
        public readonly double Min;

        public NumberRangeAttribute(double min, double max)
        {
            Min = min;
            Max = max;
        }
    }

    /// <summary>
    /// Declares the step size for a numeric property.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class IncrementAttribute : Attribute
    {
        // See the attribute guidelines at
        //  http://go.microsoft.com/fwlink/?LinkId=85236
        public readonly double Increment;

        public IncrementAttribute(double increment)
        {
            Increment = increment;
        }
    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Method)]
    public sealed class SortAttribute : Attribute
    {
        // See the attribute guidelines at
        //  http://go.microsoft.com/fwlink/?LinkId=85236
        public readonly int SortPriority;

        public SortAttribute(int priority)
        {
            SortPriority = priority;
        }
    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Method)]
    public sealed class DisplayNameAttribute : Attribute
    {
        // See the attribute guidelines at
        //  http://go.microsoft.com/fwlink/?LinkId=85236
        public readonly string Name;

        public DisplayNameAttribute(string name)
        {
            Name = name;
        }
    }

    [Category("Data")]
    public void ClearFileCache()
    {
        Debug.Log("Clearing local cache...");
        var cachePath = Application.temporaryCachePath;

        // Subdirectories are deleted recursively and then the loose files; the cache root
        // directory itself stays in place.
        DirectoryInfo directory = new DirectoryInfo(cachePath);
        foreach (DirectoryInfo subDir in directory.EnumerateDirectories())
        {
            subDir.Delete(recursive: true);
        }

        foreach (FileInfo file in directory.EnumerateFiles())
        {
            file.Delete();
        }
    }

    [Category("Data")]
    public void ResetData()
    {
        // Initialize runs after the reset, so it starts from the reset data.
        PlayerDataParser.Debug_ResetData();
        PlayerDataManager.Initialize();
    }
    
    [Category("Currencies")]
    public void AddKey()
    {
        PlayerDataManager.Currencies.AddKeys(1);
    }

    [Category("Currencies")]
    public void AddTenDiamonds()
    {
        PlayerDataManager.Currencies.AddDiamonds(10);
    }

    [Category("Story")]
    public void CompleteEpisode()
    {
        // The found DialogueUI is kept in the field so ShowLoadDialogCoroutine can still reach it
        // after the dialog returns.
        ui = GetUI();
        if (ui == null) // Not an error, see GetUI()
        {
            return;
        }

        ui.Debug_CompleteEpisode();
    }

    [Category("Story")]
    public void LoadEpisode()
    {
        ui = GetUI();
        if (ui == null) // Not an error, see GetUI()
        {
            return;
        }

        // Only .json episode files are offered, with .json preselected.
        FileBrowser.SetFilters( true, new FileBrowser.Filter("Hook Files", ".json"));
        FileBrowser.SetDefaultFilter(".json");
        // The coroutine runs on the DialogueUI because SROptions is not a MonoBehaviour and cannot
        // start coroutines itself.
        ui.StartCoroutine(ShowLoadDialogCoroutine());
    }

    private DialogueUI GetUI()
    {
        // The scene is searched on every call. When no DialogueUI exists the result is null and
        // only a warning is logged.
        ui = UnityEngine.Object.FindObjectOfType<DialogueUI>();
        if (ui == null)
        {
            Debug.LogWarning("Trying to call a story debug function outside of the episode scene!");
        }

        return ui;
    }

    private IEnumerator ShowLoadDialogCoroutine()
    {
        // Show a load file dialog and wait for a response from user
        // Load file/folder: folder = false, file = true
        yield return FileBrowser.WaitForLoadDialog(false, null, "Load Episode", "Load");

        // When Result is null, the story is left unchanged.
        if (FileBrowser.Result != null)
        {
            ui.LoadStoryFromDisk(FileBrowser.Result);
        }
    }
    #region singleton

    /// <summary>
    /// Created when the type is first used; all callers share this single instance.
    /// </summary>
    private static readonly SROptions _current = new SROptions();
    public static SROptions Current {
        get
        {
            return _current;
        }
    }

    #endregion

    public event SROptionsPropertyChanged PropertyChanged;
    public void OnPropertyChanged(string propertyName)
    {
        // The null check skips raising the event when nobody has subscribed.
        if (PropertyChanged != null)
            PropertyChanged(this, propertyName);
    }

}
