/*
 * Holds the session state for the season the player is looking at. SetCurrentSeason must be called
 * first, because the other members read currentSeason and currentSeasonData. PlayEpisode,
 * RestartEpisode and RestartSeason decide whether a key is charged, then send analytics, then
 * share StartEpisode. StartEpisode ensures the save data exists, advances it to the next episode,
 * saves, and loads the Loading scene. currentSeasonData is null for a season with no save data,
 * and the query methods treat that as not started.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using pie.IO;
using pie.liveops;
using pie.Data.Stories;
using pie.Data.Player;
using UnityEngine.SceneManagement;

namespace pie.Control
{
public static class DataManager
{
	public static Episode CurrentEpisode { get; private set; }
	public static StoryIdentifier CurrentStoryIdentifier;

	static Season currentSeason;
	static PlayerSeasonData currentSeasonData;


	public static void SetCurrentSeason(Season season)
	{
		currentSeason = season;
		// Stays null when the player has never started this season.
		currentSeasonData = PlayerDataManager.FindSeasonData(currentSeason.title);
		var series = Game.Stories.GetSeasonSeries(season.title);
		string seriesName = series.name;
		int seasonIndex = series.seasons.ToList().FindIndex(x => x.title == season.title);
		int nextEpisode = currentSeasonData?.NextEpisodeIndex ?? 0;
		int replayCount = 0;
		// When save data exists, TryGetValue sets replayCount to 0 if this episode has no entry.
		// When save data is null the call is skipped, so replayCount also stays 0.
		currentSeasonData?.ReplayCount.TryGetValue(nextEpisode, out replayCount);

		// Season and episode become 1-based. For example, the second season with NextEpisodeIndex
		// 2 gives season 2, episode 3.
		CurrentStoryIdentifier = new StoryIdentifier(seriesName, seasonIndex + 1, nextEpisode + 1, replayCount);
	}

	public static void PlayEpisode()
	{
		// An active season, one whose last episode is not completed, resumes with no charge and no
		// start tracking. Otherwise the key check decides. If TryUnlockEpisode fails, it shows its
		// own dialog and nothing starts.
		if (IsCurrentSeasonActive())
		{
			StartEpisode();
		}
		else if (DoesNextEpisodeCostKey())
		{
			if (Game.Currency.TryUnlockEpisode()) {
				TrackAndStartEpisode(wasFree: false);
			}
		}
		else
		{
			TrackAndStartEpisode(wasFree: true);
		}
	}

	public static void RestartEpisode()
	{
		// The key is charged before any state changes, so a failed charge leaves the save
		// untouched.
		if (!Game.Currency.TryUnlockEpisode()) {
			return;
		}
		Analytics.TrackStoryEvent("episode_restarted", null);
		// This requires existing save data. Restart is only meaningful for a started season.
		currentSeasonData.ResetLastEpisode();
		PlayerDataManager.SaveData();
		StartEpisode();
	}

	public static void RestartSeason()
	{
		if (!Game.Currency.TryUnlockEpisode()) {
			return;
		}
		Analytics.TrackStoryEvent("season_restarted", null);
		// RemoveSeason saves immediately. StartEpisode then finds no data, so
		// FindOrCreateSeasonData makes a fresh record and currentSeasonData is pointed at it.
		PlayerDataManager.RemoveSeason(currentSeasonData);
		StartEpisode();
	}

	public static Episode GetNextEpisode(Season season)
	{
		var index = PlayerDataManager.GetSeasonNextEpisodeIndex(season.title);
		// An index equal to the episode count means every episode is done. The last episode is
		// returned instead of indexing past the end.
		if (season.episodes.Length == index)
		{
			Debug.LogWarning("Season '" + season.title + "' has been completed. Showing last episode.");
			return season.episodes.Last();
		}
		return season.episodes[index];
	}

	public static void SetEpisodeCompleted()
	{
		// All of these changes are persisted by the single SaveData at the end.
		PlayerDataManager.Currencies.AddDiamonds(Game.Remote.DiamondsPerEpisode);
		Analytics.TrackStoryEventWithReplay("episode_finished", null);
		// The season counts as finished once this episode is marked completed.
		currentSeasonData.SetEpisodeCompleted();
		if (IsCurrentSeasonFinished())
		{
			Analytics.TrackStoryEventWithReplay("season_finished", null);
		}
		PlayerDataManager.SaveData();
	}

	public static bool DoesNextEpisodeCostKey()
	{
		// For example, no save data and a free first episode gives no cost. No save data without
		// the free first episode costs a key. A started season whose episode is completed costs a
		// key, and an active season does not.
		return !IsCurrentSeasonActive() && (IsCurrentSeasonStarted() || !Game.Remote.IsFirstEpisodePerSeasonFree);
	}

	public static bool IsCurrentSeasonStarted()
	{
		return currentSeasonData != null;
	}

	public static bool IsCurrentSeasonActive()
	{
		return currentSeasonData != null && !currentSeasonData.IsEpisodeCompleted;
	}

	public static bool IsCurrentSeasonFinished()
	{
		// This is a lifted comparison, so null save data gives false instead of throwing.
		return currentSeasonData?.NextEpisodeIndex == currentSeason.episodes.Length;
	}

	public static bool IsCurrentSeasonBookmarked()
	{
		return PlayerDataManager.Profile.IsSeasonBookmarked(currentSeason.title);
	}

	public static bool ToggleCurrentSeasonBookmark()
	{
		bool result = PlayerDataManager.Profile.ToggleBookmark(currentSeason.title);
		PlayerDataManager.SaveData();
		return result;
	}

	public static Dictionary<string, object> GetCurrentVariables()
	{
		return currentSeasonData.Variables;
	}

	public static EpisodeState GetState()
	{
		return new EpisodeState(currentSeasonData.State);
	}

	public static void SaveState(EpisodeState state)
	{
		currentSeasonData.State = new EpisodeState(state);
	}

	static void TrackAndStartEpisode(bool wasFree)
	{
		// This check has to run before StartEpisode creates the save data, or season_started would
		// never fire.
		if (!IsCurrentSeasonStarted()) {
			Analytics.TrackStoryEventWithReplay("season_started", null);
		}

		// A free start reports a key_cost of 0. A paid one reports the current remote episode
		// price.
		int keyCost = wasFree ? 0 : Game.Remote.EpisodePrice;
		
		Analytics.TrackStoryEventWithReplay("episode_started", new Dictionary<string, object>() 
		{
			{ "key_cost", keyCost }
		});
		
		StartEpisode();
	}

	static void StartEpisode()
	{
		// also execute on replay for bookmark update
		PlayerDataManager.Profile.BookmarkSeason(currentSeason.title);

		currentSeasonData = PlayerDataManager.FindOrCreateSeasonData(currentSeason.title);
		// PrepareNextEpisode returns the index used directly into the season's episodes array.
		int nextEpisodeIndex = currentSeasonData.PrepareNextEpisode();
		CurrentEpisode = currentSeason.episodes[nextEpisodeIndex];
		Debug.Log("Setting current episode to: " + CurrentEpisode.file);
		// Saving happens before the scene load, so the advanced episode is persisted even if
		// loading is interrupted.
		PlayerDataManager.SaveData();
		SceneManager.LoadScene("Loading");
	}
}

public struct StoryIdentifier
{
	public readonly string Series;
	public readonly int Season;
	public readonly int Episode;
	public readonly int ReplayCount;

	public StoryIdentifier(string series, int season, int episode, int replayCount)
	{
		Series = series;
		Season = season;
		Episode = episode;
		ReplayCount = replayCount;
	}

	public override string ToString()
	{
		// ReplayCount is left out. For example, ("Tales", 2, 3, 1) gives "Tales_s2_e3".
		return Series + "_s" + Season + "_e" + Episode;
	}
}

}
