/*
 * Player preferences: season bookmarks by title, plus music and sound toggles that start on.
 */
using System.Collections.Generic;
using UnityEngine;

namespace pie.Data.Player
{
    public class PlayerProfile
    {
        public readonly List<string> Bookmarks = new List<string>();
        public bool HasMusic = true;
        public bool HasSound = true;

      public PlayerProfile() {}
      public bool IsSeasonBookmarked(string seasonTitle)
      {
          return Bookmarks.Contains(seasonTitle);
      }

      public void BookmarkSeason(string seasonTitle)
      {
          // Titles already present are skipped, so the list holds each title once.
          if (!IsSeasonBookmarked(seasonTitle))
          {
              Bookmarks.Add(seasonTitle);
          }
      }

      /// <summary>
      /// Returns the new state: true when the season is now bookmarked, false when the bookmark was
      /// removed.
      /// </summary>
      public bool ToggleBookmark(string seasonTitle)
      {
          if (IsSeasonBookmarked(seasonTitle))
          {
              Bookmarks.Remove(seasonTitle);
              return false;
          }

          Bookmarks.Add(seasonTitle);
          return true;
      }

    }
}
