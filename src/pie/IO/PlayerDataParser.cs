/*
 * Reads the player's save as indented JSON from the persistent data folder, upgrading older
 * versions and writing them back on load. When no file exists, it builds a fresh record from the
 * remote starting diamonds and keys instead.
 */
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using pie.Data.Player;
using static pie.Control.Game;
using UnityEngine;

namespace pie.IO
{
    public static class PlayerDataParser
    {
        private const int SaveDataVersionCode = 12;

        private static readonly string DataPath =
            Path.Combine(Application.persistentDataPath, "playerData.json");

        public static PlayerData ReadOrCreateData()
        {
            if (!File.Exists(DataPath))
            {
                // The fresh record is returned without being written; it reaches disk only through
                // WriteData.
                return CreateData();
            }

            Debug.Log("Loading player data from: " + DataPath);
            var jsonString = File.ReadAllText(DataPath);
            var playerData = JsonConvert.DeserializeObject<PlayerData>(jsonString);
            UpdateSaveData(playerData);
            return playerData;
        }

        public static void WriteData(PlayerData data)
        {
            File.WriteAllText(DataPath, JsonConvert.SerializeObject(data, Formatting.Indented));
        }

        /// <summary>
        /// Any version other than the current one is restamped and saved. A version 10 file gets
        /// its season data rebuilt and is saved as 12, while a version 11 file is only restamped.
        /// </summary>
        private static void UpdateSaveData(PlayerData data)
        {
            if (data.Version == SaveDataVersionCode) { return; }
            Debug.LogWarning("Updating save data from v" + data.Version + " to v" + SaveDataVersionCode + "!");

            if (data.Version < 11)
            {
                Update10To11(data);
            }

            data.Version = SaveDataVersionCode;
            WriteData(data);
        }

        /// <summary>
        /// Rebuilds each season with the same values but a new empty dictionary as the fifth
        /// constructor argument, replacing the list entries in place.
        /// </summary>
        private static void Update10To11(PlayerData data)
        {
            for (int i = 0; i < data.Seasons.Count; i++)
            {
                var season = data.Seasons[i];
                data.Seasons[i] = new PlayerSeasonData(
                    season.Title, 
                    season.NextEpisodeIndex, 
                    season.IsEpisodeCompleted,
                    season.Variables,
                    new Dictionary<int, int>(), 
                    season.State
                );
            }
        }

        private static PlayerData CreateData() {
            Debug.Log("Creating new player data!");
            return new PlayerData(
                SaveDataVersionCode,
                new PlayerProfile(),
                new PlayerCurrencyData(Remote.StartingDiamonds, Remote.StartingKeys),
                new List<PlayerSeasonData>()
            );
        }

        /// <summary>
        /// Overwrites the save file with a fresh record; data already loaded in memory is not
        /// touched here.
        /// </summary>
        public static void Debug_ResetData()
        {
            var data = CreateData();
            WriteData(data);
        }
    }
}
