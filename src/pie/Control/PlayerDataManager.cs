/*
 * Wraps the single PlayerData record that Initialize loads or creates. Initialize must run before
 * any other member is used. Season save data is matched by title, and the first match wins. Some
 * changes are saved at once (RemoveSeason). Others, such as a newly created season, wait for the
 * caller's SaveData.
 */
using System.Collections.Generic;
using pie.IO;
using pie.Data.Player;
using pie.Data.Stories;
using UnityEngine;

namespace pie.Control
{
public static class PlayerDataManager
{
	public static PlayerProfile Profile { get { return data.Profile; } }
	public static PlayerCurrencyData Currencies { get { return data.Currencies; } }
	static PlayerData data;

	public static void Initialize()
	{
		data = PlayerDataParser.ReadOrCreateData();
	}

	public static void SaveData()
	{
		PlayerDataParser.WriteData(data);
	}

	public static PlayerSeasonData FindSeasonData(string seasonTitle)
	{
		return data.Seasons.Find(x => x.Title == seasonTitle);
	}

	public static int GetSeasonNextEpisodeIndex(string seasonTitle)
	{
		var seasonData = FindSeasonData(seasonTitle);
		// A season with no save data starts at episode index 0.
		return seasonData?.NextEpisodeIndex ?? 0;
	}

	public static bool IsSeasonActive(string seasonTitle)
	{
		var seasonData = FindSeasonData(seasonTitle);
		// This applies the same rule as DataManager.IsCurrentSeasonActive, but for any title.
		return seasonData != null && !seasonData.IsEpisodeCompleted;
	}

	public static PlayerSeasonData FindOrCreateSeasonData(string seasonTitle)
	{
		// A new record is added to the list here but not saved. DataManager.StartEpisode saves it.
		return FindSeasonData(seasonTitle) ?? CreateSeasonData(seasonTitle);
	} 

	public static void RemoveSeason(PlayerSeasonData seasonData)
	{
		data.Seasons.Remove(seasonData);
		SaveData();
	}

	static PlayerSeasonData CreateSeasonData(string seasonTitle)
	{
		Debug.Log("Creating new season save data for " + seasonTitle);
		var seasonData = new PlayerSeasonData(seasonTitle);
		data.Seasons.Add(seasonData);
		return seasonData;
	}
}

}
