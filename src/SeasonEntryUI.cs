/*
 * Fills one season list entry with its title, cover and progress bar, and renames the GameObject
 * to the season title.
 */
using pie.Control;
using pie.Data.Stories;
using pie.IO;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SeasonEntryUI : MonoBehaviour
{
    public TMP_Text title;
    public Button button;
    public RawImage image;
    public Slider progressBar;

    public Season season;

    public void Initialize(Season seasonInput)
    {
        season = seasonInput;
        name = seasonInput.title;
        title.text = seasonInput.title;

        var seasonProgress = GetSeasonProgress(seasonInput);

        // Zero progress hides the bar's parent container instead of showing an empty bar.
        if (seasonProgress != 0)
        {
            progressBar.value = (float) seasonProgress;
        }
        else
        {
            progressBar.transform.parent.gameObject.SetActive(false);
        }

        image.texture = ResourceLoader.LoadCover(seasonInput.coverStore);
    }

    private double GetSeasonProgress(Season seasonInput)
    {
        var episodeIndex = PlayerDataManager.GetSeasonNextEpisodeIndex(seasonInput.title);
        var partialProgress = PlayerDataManager.IsSeasonActive(seasonInput.title) ? 0.5d : 0;
        // Next episode index 2 in an active season adds 0.5, and with 5 episodes gives 2.5 / 5 =
        // 0.5.
        return (episodeIndex + partialProgress) / seasonInput.episodes.Length;
    }
}
