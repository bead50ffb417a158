/*
 * Builds the store catalog at startup. Each season of each series is copied into one horizontal
 * row per franchise and per genre; rows are created on first use and attached to the catalog in
 * name order, and the fixed footer items are moved below them. A separate Bookmarks row is rebuilt
 * from the player's profile, and tapping any entry opens the detail view for its season.
 */
using System.Collections.Generic;
using System.Linq;
using pie.Control;
using static pie.Control.Game;
using pie.Data.Stories;
using pie.ui;
using TMPro;
using UnityEngine;

namespace pie
{
    public class StoreManager : MonoBehaviour
    {
        public GameObject SeriesPrefab;
        public GameObject SeasonPrefab;
        public GameObject BottomScrollFiller;
        public GameObject ComingSoon;
        public GameObject CrossPromo;

        public GameObject Catalog;
        public GameObject Bookmarks;

        public DetailUI Detail;

        /// <summary>
        /// Rows created during startup, looked up by GameObject name, which is also the row's
        /// label.
        /// </summary>
        private readonly List<GameObject> rows = new List<GameObject>();

        void Start()
        {
            CreateEpisodeButtons();
            AddRowsToCatalog();
            // Moved after the rows in this order, which leaves the bottom filler as the last
            // child.
            ComingSoon.GetComponent<Transform>().SetAsLastSibling();
            CrossPromo.GetComponent<Transform>().SetAsLastSibling();
            BottomScrollFiller.GetComponent<Transform>().SetAsLastSibling();
            UpdateBookmarks();
        }

        /// <summary>
        /// Public so other code can refresh the row. It clears all entries, refills from the
        /// bookmarked titles, and hides the row when no season matches.
        /// </summary>
        public void UpdateBookmarks()
        {
            // remove
            foreach (Transform child in GetRowContent(Bookmarks))
            {
                Destroy(child.gameObject);
            }

            // add
            var bookmarkTitles = PlayerDataManager.Profile.Bookmarks;
            var bookmarkedSeasons = Stories.GetSeasonsByTitles(bookmarkTitles).ToList();

            Bookmarks.SetActive(bookmarkedSeasons.Count > 0);
            foreach (var season in bookmarkedSeasons)
            {
                AddSeasonToRow(season, Bookmarks);
            }
        }

        private void AddRowsToCatalog()
        {
            // Alphabetical by row name, so a "Drama" row comes before "Romance" whatever order the
            // series listed them in.
            var sortedRows = rows.OrderBy(x => x.name);
            foreach (var row in sortedRows)
            {
                row.transform.SetParent(Catalog.transform, false);
            }
        }

        private void CreateEpisodeButtons()
        {
            foreach (var series in Stories.GetAllSeries())
            {
                ParseSeasons(series);
            }
        }

        private void ParseSeasons(Series series)
        {
            // Seasons are numbered from 1 within each series in list order, and the number is
            // written onto the season itself.
            var seasonNumber = 0;
            foreach (var season in series.seasons)
            {
                seasonNumber++;
                season.seasonNumber = seasonNumber;
                // One template entry is built, cloned into every matching row, then destroyed. A
                // season with two franchises and one genre gets three clones.
                var seasonEntry = CreateSeasonEntry(season);
                AddSeasonToRows(seasonEntry, series.franchises);
                AddSeasonToRows(seasonEntry, series.genres);
                Destroy(seasonEntry);
            }
        }

        private Transform GetRowContent(GameObject row)
        {
            return row.transform.Find("Viewport").Find("Content");
        }

        private void AddSeasonToRow(Season season, GameObject row)
        {
            var seasonEntry = CreateSeasonEntry(season);
            AddSeasonToRow(seasonEntry, row);
            Destroy(seasonEntry);
        }

        private void AddSeasonToRow(GameObject seasonEntry, GameObject row)
        {
            var content = GetRowContent(row);
            var go = Instantiate(seasonEntry, content);
            var entry = go.GetComponent<SeasonEntryUI>();
            // The click handler reads the season from the clone's own component when tapped.
            entry.button.onClick.AddListener(() => { Detail.ShowSeason(entry.season); });
        }

        private void AddSeasonToRows(GameObject seasonEntry, params string[] rowNames)
        {
            if (rowNames == null)
            {
                return;
            }

            foreach (var rowName in rowNames)
            {
                // A franchise and a genre with the same name share one row.
                var row = rows.Find(x => x.name == rowName)
                          ?? CreateRow(rowName);
                AddSeasonToRow(seasonEntry, row);
            }
        }

        private GameObject CreateRow(string rowName)
        {
            // Created without a parent; the row joins the catalog only in AddRowsToCatalog.
            var rowGO = Instantiate(SeriesPrefab);
            var rowText = rowGO.GetComponentInChildren<TMP_Text>();
            rowText.text = rowName;
            rowGO.name = rowName;
            rows.Add(rowGO);
            return rowGO;
        }

        private GameObject CreateSeasonEntry(Season season)
        {
            var seasonEntry = Instantiate(SeasonPrefab);
            var seasonEntryUI = seasonEntry.GetComponent<SeasonEntryUI>();
            seasonEntryUI.Initialize(season);
            return seasonEntry;
        }
    }
}
