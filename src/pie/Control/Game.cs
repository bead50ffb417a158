/*
 * Gives global access to the manager components on the GameObject named "__app". The static
 * constructor runs on the first access to any Game member, so "__app" and its components must
 * exist by then. The references are read once and never refreshed, and a component that is missing
 * stays null.
 */
using UnityEngine;

namespace pie.Control
{

public static class Game
{
    public static readonly CurrencyManager Currency;
    public static readonly Gameflow Flow;
    public static readonly StoryDataManager Stories;
    public static readonly RemoteSettingsProvider Remote;
    public static readonly NotificationManager Notifications;
    public static readonly KeyTimer KeyTimer;

    static Game()
    {
        var app = GameObject.Find("__app");
        Currency = app.GetComponent<CurrencyManager>();
        Flow = app.GetComponent<Gameflow>();
        Stories = app.GetComponent<StoryDataManager>();
        Remote = app.GetComponent<RemoteSettingsProvider>();
        Notifications = app.GetComponent<NotificationManager>();
        KeyTimer = app.GetComponent<KeyTimer>();
    }
}

}
