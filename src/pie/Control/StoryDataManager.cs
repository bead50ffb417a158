/*
 * Loads the story manifest JSON into Series, Season and Episode objects and answers lookups over
 * it. Initialize must run before any other method. It parses the manifest and then stamps every
 * episode with a file name built from the series name and the 1-based season and episode
 * positions.
 */
using System.Collections.Generic;
using System.Linq;
using pie.Data;
using pie.Data.Stories;
using pie.IO;
using UnityEngine;

namespace pie.Control
{
    public class StoryDataManager : MonoBehaviour
    {
        private Manifest manifest;

        public void Initialize()
        {
            var json = ResourceLoader.LoadManifest();
            manifest = JsonUtility.FromJson<Manifest>(json);
            SetEpisodeNames();
        }

        public bool IsInitialized()
        {
            return manifest != null;
        }

        public Series[] GetAllSeries()
        {
            return manifest.series;
        }

        public Series GetSeasonSeries(string seasonTitle)
        {
            // Single throws unless exactly one series has a season with this title, so season
            // titles are expected to be unique across the manifest.
            return manifest.series.Single(series => series.seasons.Any(season => season.title == seasonTitle));
        }

        public IEnumerable<Season> GetSeasonsByTitles(IEnumerable<string> seasonTitles)
        {
            var seasons = new List<Season>();
            foreach (var series in manifest.series)
            {
                // Results keep manifest order, series by series; requested titles with no match
                // are simply dropped.
                seasons.AddRange(series.seasons.Where(season => seasonTitles.Contains(season.title)));
            }

            return seasons;
        }

        private void SetEpisodeNames()
        {
            foreach (var series in manifest.series)
            {
                for (var seasonNumber = 0; seasonNumber < series.seasons.Length; seasonNumber++)
                {
                    var season = series.seasons[seasonNumber];
                    for (var episodeNumber = 0; episodeNumber < season.episodes.Length; episodeNumber++)
                    {
                        var episode = season.episodes[episodeNumber];
                        // Positions come from array order, not from Season.seasonNumber. For
                        // example, the second episode of the first season becomes season 1,
                        // episode 2.
                        episode.SetEpisodeName(series.name, seasonNumber + 1, episodeNumber + 1);
                    }
                }
            }
        }
    }
}
