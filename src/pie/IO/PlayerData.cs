/*
 * Plain save-file record. Version stays writable so an upgraded load can be restamped, while the
 * other fields are fixed at construction, which Newtonsoft's deserializer calls by matching
 * parameter names.
 */
using System.Collections.Generic;
using pie.Data.Player;

namespace pie.IO
{
    public class PlayerData
    {
        public int Version;
        public readonly PlayerProfile Profile;
        public readonly PlayerCurrencyData Currencies;
        public readonly List<PlayerSeasonData> Seasons;

        public PlayerData(int version, PlayerProfile profile, PlayerCurrencyData currencies,
            List<PlayerSeasonData> seasons) {
            Version = version;
            Profile = profile;
            Currencies = currencies;
            Seasons = seasons;
        }
    }
}
