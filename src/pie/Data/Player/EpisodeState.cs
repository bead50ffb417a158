/*
 * Snapshot of the player's place inside an episode: current node, background, music, each actor's
 * emotion and alias, and story variables.
 */
using System.Collections.Generic;

namespace pie.Data.Player
{
    public class EpisodeState
    {
        public string Node;
        public string Background;
        public string Music;
        public readonly Dictionary<string, string> ActorEmotions = new Dictionary<string, string>();
        public readonly Dictionary<string, string> ActorAliases = new Dictionary<string, string>();
        public Dictionary<string, object> Variables = new Dictionary<string, object>();

        public EpisodeState() {}

        /// <summary>
        /// New dictionaries are made, so adding or removing keys on the copy leaves the source
        /// untouched; object values in Variables are still shared.
        /// </summary>
        public EpisodeState(EpisodeState state)
        {
            Node = state.Node;
            Background = state.Background;
            Music = state.Music;
            ActorEmotions = new Dictionary<string, string>(state.ActorEmotions);
            ActorAliases = new Dictionary<string, string>(state.ActorAliases);
            Variables = new Dictionary<string, object>(state.Variables);
        }

        /// <summary>
        /// A null Node means the episode has not started; PlayerSeasonData uses this to decide
        /// replay counting.
        /// </summary>
        public bool IsInitialized()
        {
            return Node != null;
        }
    }
}
