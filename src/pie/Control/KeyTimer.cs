/*
 * Regenerates keys over time. Update counts SecondsToKey down while keys are below the maximum. A
 * server-time-based NextKeyTime is persisted, so keys earned while the app was closed or unfocused
 * can be recovered. OfflineKeysGained links the two paths. The live timer increments it and
 * recovery subtracts it, so no key is counted twice. Each stored NextKeyTime resets it to zero.
 */
using System;
using UnityEngine;
using pie.liveops;
using pie.Data.Player;

namespace pie.Control
{
public class KeyTimer : MonoBehaviour
{
    public float SecondsToKey;

    bool isPaused;
    PlayerCurrencyData currencies;

    public void Initialize()
    {
        currencies = PlayerDataManager.Currencies;
        ResetSecondsToKey();

        // A MinValue NextKeyTime means no time has been stored yet, so a fresh timer starts
        // instead of a recovery.
        if (currencies.NextKeyTime == DateTime.MinValue)
        {
            ResetTimerAsync();
        }
        else
        {
            RecoverKeysAsync();
        }
    }

    public int GetTimeToMaxKeys()
    {
        // For example, with MaxKeys 5, Keys 2, SecondsPerKey 600 and SecondsToKey 120, the result
        // is (5-2-1)*600+120 = 1320.
        var secondsToFullKeys = (Game.Remote.MaxKeys - currencies.Keys - 1) * Game.Remote.SecondsPerKey;
        return (int) SecondsToKey + secondsToFullKeys;
    }

    public void ResetTimerAsync()
    {
        ServerTime.UpdateTime((currentTime) => ResetTimerCallback(currentTime), null);
    }

    void RecoverKeysAsync()
    {
        ServerTime.UpdateTime((currentTime) => RecoverKeysCallback(currentTime), HandleTimeError);
    }

    void HandleTimeError()
    {
        Debug.LogError("Couldn't get time to recover keys!");
        isPaused = false;
    }

    /// <summary>
    /// Losing focus pauses the countdown. Regaining it starts a recovery, and either the callback
    /// or HandleTimeError clears the pause.
    /// </summary>
    void OnApplicationFocus(bool hasFocus)
	{
		if (hasFocus)
		{
			RecoverKeysAsync();
		}
		else
		{
			isPaused = true;
		}
	}

    void Update()
    {
        if (isPaused) { return; }
        if (currencies == null) { return; }
        if (currencies.Keys >= Game.Remote.MaxKeys) { return; }

        SecondsToKey -= Time.deltaTime;

        if (SecondsToKey <= 0)
        {
            HandleTimerFinished();
        }
    }

    void RecoverKeysCallback(DateTime currentTime)
    {
        var timerValue = GetSecondsToKey(currentTime);

        // A negative timerValue means NextKeyTime has passed. For example, with SecondsPerKey 600
        // and 1300 seconds overdue, 1300/600+1 = 3 keys are earned, the +1 covering the key that
        // was due at NextKeyTime. The next key then comes in 600-100 = 500 seconds. An exactly
        // zero value takes the else branch, and Update grants the key on the next frame.
        if (currencies.Keys < Game.Remote.MaxKeys && timerValue < 0)
        {
            timerValue = Math.Abs(timerValue);
            int backgroundKeys = (timerValue / Game.Remote.SecondsPerKey) + 1;
            AddKeys(backgroundKeys);
            timerValue = Game.Remote.SecondsPerKey - (timerValue % Game.Remote.SecondsPerKey);
            StoreNextKeyTime(currentTime, timerValue);
        }
        else
        {
            SecondsToKey = timerValue;
        }

        isPaused = false;
    }

    void HandleTimerFinished()
    {
        ResetSecondsToKey();
        // This counts keys granted live since the last stored NextKeyTime.
        currencies.OfflineKeysGained++;
        // The live timer grants KeysPerTime keys. Background recovery counts one key per interval.
        currencies.AddKeys(Game.Remote.KeysPerTime);
        PlayerDataManager.SaveData();
        ResetTimerAsync();
    }

    int GetSecondsToKey(DateTime currentTime)
    {
        // The int cast truncates toward zero, so -599.7 seconds becomes -599.
        return (int) (currencies.NextKeyTime - currentTime).TotalSeconds;
    }

    void AddKeys(int backgroundKeys)
    {
        // remove keys that were gained offline in the current session
        int unaccountedKeys = backgroundKeys - currencies.OfflineKeysGained;

        // make sure the player doesn't exceed the max key count
        int backgroundMaxKeys = Game.Remote.MaxKeys - currencies.Keys;
        int totalKeys = Math.Min(unaccountedKeys, backgroundMaxKeys);

        currencies.AddKeys(totalKeys);
        Debug.Log("Recovered " + totalKeys + " keys from background time");
    }

    void ResetTimerCallback(DateTime currentTime)
    {
        StoreNextKeyTime(currentTime, Game.Remote.SecondsPerKey);
    }

    /// <summary>
    /// Anchors the next key to server time, clears the live-gain count, syncs the countdown, and
    /// saves at once.
    /// </summary>
    void StoreNextKeyTime(DateTime currentTime, int addedSeconds)
    {
        currencies.NextKeyTime = currentTime.AddSeconds(addedSeconds);
        currencies.OfflineKeysGained = 0;
        SecondsToKey = addedSeconds;
        PlayerDataManager.SaveData();
    }

    void ResetSecondsToKey()
    {
        SecondsToKey = Game.Remote.SecondsPerKey;
    }
}

}
