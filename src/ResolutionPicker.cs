/*
 * Fills a dropdown with fixed portrait resolutions labelled with their aspect ratio and applies
 * the chosen one in windowed mode, re-reading width and height from the label text on each change;
 * OnFinished moves on to the Start scene.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// This class displays a dropdown of possible resolutions and allows the user to change their selection.
/// </summary>
public class ResolutionPicker : MonoBehaviour
{
    public Dropdown ResolutionDropDown;

    private List<Vector2Int> Options = new List<Vector2Int>();

    void Start()
    {
        Options.Add(new Vector2Int(480, 720));
        Options.Add(new Vector2Int(720, 1280));
        Options.Add(new Vector2Int(720, 1485));
        Options.Add(new Vector2Int(1080, 1440));
        Options.Add(new Vector2Int(1080, 1920));
        Options.Add(new Vector2Int(1200, 1920));


        var optionLabels = new List<string>();
        foreach (var entry in Options)
        {
            optionLabels.Add(entry.x + " x " + entry.y + " (" + AspectRatioName(entry.x, entry.y) + ")");
        }

        ResolutionDropDown.ClearOptions();
        ResolutionDropDown.AddOptions(optionLabels);

        // Applies whatever index the dropdown already holds, so the resolution is set once at
        // startup and not only on user changes.
        SetSelectedResolution();
    }

    private void SetSelectedResolution()
    {
        var selectedIdx = ResolutionDropDown.value;
        var resString = ResolutionDropDown.options[selectedIdx].text;
        // Splitting on both space and 'x' leaves empty entries, so "480 x 720 (3:2)" becomes
        // "480", "", "", "720", "(3:2)" and the height sits at index 3.
        var resValues = resString.Split(' ', 'x');

        var width = int.Parse(resValues[0]);
        var height = int.Parse(resValues[3]);

        Debug.Log("Setting resolution to " + width + " x " + height);
        Screen.SetResolution(width, height, false);
    }

    /// <summary>
    /// Called by the dropdown when the user selects a new index. This applies the selected screen resolution.
    /// </summary>
    /// <param name="newIdx">The selected index</param>
    public void OnValueChanged(int newIdx)
    {
        SetSelectedResolution();
    }

    public void OnFinished()
    {
        SceneManager.LoadScene("Start");
    }

    private string AspectRatioName(int x, int y)
    {
        // Height over width, since the options are portrait: 720 by 1280 gives 1.7777778 and maps
        // to 16:9, while 720 by 1485 gives exactly 2.0625 and matches 33:16. Ratios that match
        // nothing fall back to the number itself.
        float ratio = (float) y / x;

        if (Mathf.Approximately(ratio, 4.0f / 3.0f))
        {
            return "4:3";
        }

        if (Equals(ratio, 3.0f / 2.0f))
        {
            return "3:2";
        }

        if (Equals(ratio, 16.0f / 10.0f))
        {
            return "16:10 / 8:5";
        }

        if (Mathf.Approximately(ratio, 1.777777f))
        {
            return "16:9";
        }

        if (Equals(ratio, 17.0f / 10.0f))
        {
            return "17:10";
        }

        if (Equals(ratio, 33.0f / 16.0f))
        {
            return "33:16";
        }

        return ratio.ToString(CultureInfo.InvariantCulture);
    }
}
