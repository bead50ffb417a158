/*
 * Refreshes the key count and the countdown to the next key on every frame, and sets its
 * visibility from ShowOnStart.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using pie.Control;
using TMPro;

public class KeyUI : MonoBehaviour
{
    public TMP_Text Indicator;
    public Image TimerPanel;
    public TMP_Text TimerText;
    public Button StoreButton;

    public bool ShowOnStart = true;

    void Start()
    {
        StoreButton.onClick.AddListener(OpenStore);
        gameObject.SetActive(ShowOnStart);
    }

    void Update()
    {
        Indicator.text = PlayerDataManager.Currencies.Keys.ToString();

        // Show timer only when below the maximum number of keys
        TimerPanel.gameObject.SetActive(PlayerDataManager.Currencies.Keys < Game.Remote.MaxKeys);
        // Formats as hours:minutes:seconds, so 3725 seconds shows 01:02:05; hh drops whole days.
        TimerText.text = TimeSpan.FromSeconds(Game.KeyTimer.SecondsToKey).ToString(@"hh\:mm\:ss");
    }

    void OpenStore()
    {
    }
}
