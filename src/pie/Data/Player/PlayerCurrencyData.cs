/*
 * Holds the player's diamonds and keys, key-regeneration bookkeeping, and the premium choices
 * unlocked per episode. Spending goes through the Try methods, which refuse when the balance is
 * short. Every key change refreshes the key notification. The JSON constructor rebuilds saved
 * state for Newtonsoft.Json, while the two-argument constructor starts a fresh profile with an
 * empty unlock table.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using pie.Control;
using UnityEngine;

namespace pie.Data.Player
{
    public class PlayerCurrencyData
    {
        public int Diamonds { get; private set; }
        public int Keys { get; private set; }
        public int OfflineKeysGained;
        public DateTime NextKeyTime;
        public readonly Dictionary<string, HashSet<int>> UnlockedPremiumChoices;

        /// <summary>
        /// Newtonsoft matches these parameters to saved members by name, which is how the private
        /// setters of Diamonds and Keys get restored.
        /// </summary>
        [JsonConstructor]
        public PlayerCurrencyData(int diamonds, int keys, int offlineKeysGained, DateTime nextKeyTime, Dictionary<string, HashSet<int>> unlockedPremiumChoices)
        {
            OfflineKeysGained = offlineKeysGained;
            NextKeyTime = nextKeyTime;
            Diamonds = diamonds;
            Keys = keys;
            UnlockedPremiumChoices = unlockedPremiumChoices;
        }

        public PlayerCurrencyData(int diamonds, int keys)
        {
            Diamonds = diamonds;
            Keys = keys;
            UnlockedPremiumChoices = new Dictionary<string, HashSet<int>>();
        }

        public bool TryConsumeKeys(int amount)
        {
            // Example: with 2 keys, a cost of 3 returns false and changes nothing, while a cost of
            // 2 leaves 0.
            if (Keys < amount)
            {
                return false;
            }

            // If at max keys right now, reset the key timer; otherwise, we will gain less keys than we
            // should because the timer hasn't run out yet (since we're at max already).
            if (HasMaxKeys())
            {
                // HasMaxKeys is checked before the subtraction, while the count is still at the
                // cap.
                Game.KeyTimer.ResetTimerAsync();
            }

            Keys -= amount;
            Game.Notifications.UpdateKeyNotification();
            return true;
        }

        public bool TryConsumeDiamonds(int amount)
        {
            if (Diamonds < amount)
            {
                return false;
            }

            Diamonds -= amount;
            return true;
        }

        public bool HasMaxKeys()
        {
            // Uses >= because AddKeys does not clamp, so a count above the remote cap still counts
            // as full.
            return Keys >= Game.Remote.MaxKeys;
        }

        public void AddKeys(int amount)
        { 
            Keys += amount;

            Game.Notifications.UpdateKeyNotification();
        }

        public void AddDiamonds(int amount)
        {
            Diamonds += amount;
        }

        public bool HasPremiumChoice(string episode, int choiceIndex)
        {
            // Short-circuits, so an episode with no entry returns false instead of throwing on the
            // indexer.
            return UnlockedPremiumChoices.ContainsKey(episode) && UnlockedPremiumChoices[episode].Contains(choiceIndex);
        }

        public void AddPremiumChoice(string episode, int choiceIndex)
        {
            // The first unlock for an episode creates its set; adding an index that is already
            // there has no effect because HashSet ignores duplicates.
            if (UnlockedPremiumChoices.ContainsKey(episode))
            {
                UnlockedPremiumChoices[episode].Add(choiceIndex);
            }
            else
            {
                UnlockedPremiumChoices.Add(episode, new HashSet<int> { choiceIndex });
            }
        }
    }
}
