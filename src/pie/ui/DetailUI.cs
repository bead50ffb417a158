/*
 * Shows a season's detail panel. ShowSeason makes the season current, fills the cover, release
 * status, next-episode number and synopsis, picks the play or restart-state button, then sets up
 * the background closer and activates the panel. The restart buttons open RestartUI over its own
 * background. The bookmark button toggles the bookmark and refreshes the store's bookmark list.
 * Opening, closing and bookmarking send analytics events.
 */
using pie.Control;
using pie.IO;
using pie.Data.Stories;
using pie.liveops;
using System;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace pie.ui
{
    public class DetailUI : MonoBehaviour
    {
        public TMP_Text Title;

        public TMP_Text EpisodeTitle;
        public TMP_Text SeasonLabel;
        public TMP_Text Synopsis;

        public TMP_Text ReleaseStatus;

        public Button PlayButton;
        public Button PlayButtonRestartState;
        public Button RestartButton;

        public Button BookmarkButton;
        public GameObject BookmarkButtonIcon;

        public BackgroundCloser Background;

        public Image KeyImage;

        public RestartUI RestartDialog;

        public RawImage Cover;

        void Start()
        {
            PlayButton.onClick.AddListener(DataManager.PlayEpisode);
            PlayButtonRestartState.onClick.AddListener(ShowRestart);
            RestartButton.onClick.AddListener(ShowRestart);
            BookmarkButton.onClick.AddListener(BookmarkSeason);
        }

        public void ShowSeason(Season season)
        {
            // Must come first, since the DataManager queries that follow (started, finished,
            // bookmarked, active, key cost) all read the current season.
            DataManager.SetCurrentSeason(season);
            Analytics.TrackStoryEvent("season_opened");

            Cover.texture = ResourceLoader.LoadDetailCover(season.coverDetail);

            ReleaseStatus.text = season.isFullyReleased
                ? LocalizationManager.GetTranslation("Store_ReleaseStatus")
                : LocalizationManager.GetTranslation("Store_ReleaseStatus_Ongoing");

            RestartButton.interactable = DataManager.IsCurrentSeasonStarted();

            var seasonFinished = DataManager.IsCurrentSeasonFinished();
            UpdateBookmarkButton();

            var ep = DataManager.GetNextEpisode(season);
            // Gives a 1-based number, so the third episode shows 3; an episode missing from the
            // array makes IndexOf -1 and shows 0.
            var episodeIndex = Array.IndexOf(season.episodes, ep) + 1;

            Title.text = season.title;
            Synopsis.text = ep.synopsis;
            var episodeParams = EpisodeTitle.GetComponentInChildren<LocalizationParamsManager>();
            episodeParams.SetParameterValue("EPISODE_NUMBER", episodeIndex.ToString());
            episodeParams.SetParameterValue("TOTAL_EPISODES", season.episodes.Length.ToString());
            var seasonParams = SeasonLabel.GetComponentInChildren<LocalizationParamsManager>();
            seasonParams.SetParameterValue("SEASON_NUMBER", season.seasonNumber.ToString());

            // A finished season swaps the play button for one that opens the restart dialog.
            if (seasonFinished)
            {
                PlayButton.gameObject.SetActive(false);
                PlayButtonRestartState.gameObject.SetActive(true);
            }
            else
            {
                PlayButton.gameObject.SetActive(true);
                PlayButtonRestartState.gameObject.SetActive(false);
            }

            // An active season gets the Continue label; otherwise it gets Play.
            var term = DataManager.IsCurrentSeasonActive() ? "Store_PlayButton_Continue" : "Store_PlayButton_Play";
            PlayButton.GetComponentInChildren<TMP_Text>().text = LocalizationManager.GetTranslation(term);

            KeyImage.gameObject.SetActive(DataManager.DoesNextEpisodeCostKey());
            // Each show creates a new background at the panel's sibling index, behind the panel;
            // the callback sends season_closed when the closer closes.
            Background.Initialize();
            Background.SetCloseCallback(OnClose);
            gameObject.SetActive(true);
        }

        void ShowRestart()
        {
            // The restart dialog gets its own background, created at its sibling index, before it
            // is shown.
            RestartDialog.Background.Initialize();
            RestartDialog.gameObject.SetActive(true);
        }

        void UpdateBookmarkButton()
        {
            BookmarkButtonIcon.SetActive(DataManager.IsCurrentSeasonBookmarked());
        }

        void BookmarkSeason()
        {
            var isBookmarked = DataManager.ToggleCurrentSeasonBookmark();
            BookmarkButtonIcon.SetActive(isBookmarked);
            Analytics.TrackStoryEvent(isBookmarked ? "season_bookmark" : "season_bookmark_removed");

            // Finds the scene object named StoreManager on each click so the store's bookmark
            // display matches the new state.
            GameObject.Find("StoreManager").GetComponent<StoreManager>().UpdateBookmarks();
        }

        /// <summary>
        /// Only sends the season_closed analytics event.
        /// </summary>
        static void OnClose()
        {
            Analytics.TrackStoryEvent("season_closed");
        }
    }
}
