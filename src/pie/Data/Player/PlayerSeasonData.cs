/*
 * Tracks progress through one season: the next episode index, whether the last episode finished,
 * variables carried over from finished episodes, per-episode replay counts, and the in-progress
 * EpisodeState. SetEpisodeCompleted marks an episode done and advances the index. Callers then
 * call PrepareNextEpisode before playing, which folds the finished state's variables into the
 * season and clears that state.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace pie.Data.Player
{
    public class PlayerSeasonData
    {
        public readonly string Title;
        public int NextEpisodeIndex { get; private set; }
        public bool IsEpisodeCompleted { get; private set; }
        public readonly Dictionary<string, object> Variables = new Dictionary<string, object>();
        public readonly Dictionary<int, int> ReplayCount = new Dictionary<int, int>();
        public EpisodeState State = new EpisodeState();

        [JsonConstructor]
        public PlayerSeasonData(string title, int nextEpisodeIndex, bool isEpisodeCompleted, Dictionary<string, object> variables,
                                Dictionary<int, int> replayCount, EpisodeState state)
        {
            Title = title;
            NextEpisodeIndex = nextEpisodeIndex;
            IsEpisodeCompleted = isEpisodeCompleted;
            Variables = variables;
            ReplayCount = replayCount;
            State = state;
        }

        public PlayerSeasonData(string title)
        {
            Title = title;
        }

        /// <summary>
        /// Example: after episode 0 completes, IsEpisodeCompleted is true and NextEpisodeIndex is
        /// 1. This call bumps the replay count for episode 1, merges the finished variables, starts
        /// a fresh state and returns 1. Resuming a started but unfinished episode changes nothing
        /// and returns the same index.
        /// </summary>
        public int PrepareNextEpisode()
        {
            bool stateUninitialized = !State.IsInitialized();
            bool needToIncrementReplay = IsEpisodeCompleted || stateUninitialized;
            if (needToIncrementReplay)
            {
                IncrementReplayCountForNextEpisode();
            }

            if (IsEpisodeCompleted)
            {
                IsEpisodeCompleted = false;
                // The merge must happen before State is replaced, or the episode's variables would
                // be lost.
                AddVariables(State.Variables);
                State = new EpisodeState();
            }

            return NextEpisodeIndex;
        }

        public void SetEpisodeCompleted()
        {
            IsEpisodeCompleted = true;
            NextEpisodeIndex += 1;
        }

        public void ResetLastEpisode()
        {
            // The state is discarded whether or not the episode finished, so a reset always
            // restarts that episode from its beginning.
            State = new EpisodeState();

            // Only if it's completed, let's decrement the episode index... this takes care of the case
            // for the season finale.
            if (IsEpisodeCompleted)
            {
                IsEpisodeCompleted = false;
                NextEpisodeIndex -= 1;
            }
        }

        private void AddVariables(Dictionary<string, object> newVariables)
        {
            foreach (var variable in newVariables)
            {
                // Later episodes overwrite variables with the same name.
                Variables[variable.Key] = variable.Value;
            }
        }

        private void IncrementReplayCountForNextEpisode()
        {
            // The first play of an episode stores 0, so the count records replays after the first;
            // three plays leave 2.
            if (ReplayCount.ContainsKey(NextEpisodeIndex))
            {
                ReplayCount[NextEpisodeIndex]++;
            }
            else
            {
                ReplayCount[NextEpisodeIndex] = 0;
            }
        }
    }
}
