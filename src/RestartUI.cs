/*
 * Connects the episode and season buttons to DataManager's restart actions; DetailUI initializes
 * its Background before showing it.
 */
using pie.Control;
using UnityEngine;
using UnityEngine.UI;

public class RestartUI : MonoBehaviour
{
    public Button EpisodeButton;
    public Button SeasonButton;

    public BackgroundCloser Background;

    private void Start()
    {
        EpisodeButton.onClick.AddListener(DataManager.RestartEpisode);
        SeasonButton.onClick.AddListener(DataManager.RestartSeason);
    }
}
