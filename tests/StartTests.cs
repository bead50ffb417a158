/*
 * These xUnit tests drive the game as a player would, through a Host that takes text commands such
 * as "click", "key", "wait" and "select" and returns the screen as lines of text. Each test reads
 * the rendered screen or the log in Output, and some wait for a screen to appear. Passing a data
 * directory to a new Host, or calling Relaunch, starts a second launch over the same saved state.
 * That is how the tests check what persists: consent, key timers, sound settings and save
 * migration. Relaunch's callback edits the saved JSON before the next launch reads it.
 */
using System;
using System.IO;
using Newtonsoft.Json.Linq;
using Xunit;
using static Host;

/// <summary>
/// The jobs from launch to the store, each run through the host as a player would.
/// </summary>
public class StartTests
{
    [Fact]
    public void PhoneLaunchAsksConsentOnceThenOpensTheStore()
    {
        // Declared outside the using block so the first launch's data directory is still at hand
        // after that host is disposed.
        string data;
        using (var host = new Host())
        {
            data = host.Data;
            Assert.Contains("== GDPRConsent", host.Screen);
            host.Send("click Accept");
            Assert.Contains("Logged into PlayFab with id", host.Output);
            Assert.Contains("AppsFlyer: initialised", host.Output);
            Assert.Contains("UTNotifications: initialised", host.Output);
            // Waits, because the store appears only after PlayFab login and the other start-up
            // steps have logged.
            var store = host.WaitFor("== Store");
            Assert.Contains("Creating new player data!", host.Output);
            Assert.Contains("text Diamonds: 2", store);
            Assert.Contains("text Keys: 2", store);
        }
        // Reusing the same data directory makes the second launch see the consent already given,
        // so it opens at Start, not GDPRConsent.
        using (var again = new Host(data))
        {
            Assert.Contains("== Start", again.Screen);
            again.WaitFor("== Store");
            Assert.DoesNotContain("GDPRConsent", again.Output);
        }
    }

    [Fact]
    public void ConsentExplanationClosesByButtonBackgroundAndBackKey()
    {
        using (var host = new Host())
        {
            // Each pass opens the explanation again and then closes it by a different route. The
            // consent screen with its Accept button must be left in place every time.
            foreach (var close in new[] { "click ExplanationClose", "click ExplanationBackground", "key Escape" })
            {
                Assert.Contains("text ExplanationTitle: Why we ask", host.Send("click Explain"));
                var screen = host.Send(close);
                Assert.DoesNotContain("ExplanationTitle", screen);
                Assert.Contains("button Accept", screen);
            }
        }
    }

    [Fact]
    public void DesktopLaunchPicksAResolutionThenStarts()
    {
        using (var host = new Host(null, "--desktop"))
        {
            // Option 0 is selected at first, and the picker's heading shows that choice as
            // 480x720.
            Assert.Contains("dropdown Resolution: 0 of 480 x 720 (3:2) | 720 x 1280 (16:9) | 720 x 1485 (33:16) | 1080 x 1440 (4:3) | 1080 x 1920 (16:9) | 1200 x 1920 (16:10 / 8:5)", host.Screen);
            Assert.Contains("== ResolutionPicker (480x720)", host.Screen);
            // Index 4 is the fifth option, so the heading changes to 1080x1920.
            Assert.Contains("== ResolutionPicker (1080x1920)", host.Send("select Resolution 4"));
            Assert.Contains("== Start", host.Send("click Finish"));
            host.WaitFor("== Store");
            // A desktop launch never initialises notifications, unlike the phone launch in the
            // first test.
            Assert.DoesNotContain("UTNotifications", host.Output);
        }
    }

    [Fact]
    public void NoConnectionDialogThenRetryReachesTheStore()
    {
        using (var host = new Host(null, "--offline"))
        {
            host.Send("click Accept");
            // Three seconds in, the dialog must not show yet; the next line then waits for it to
            // appear.
            Assert.DoesNotContain("NoConnectionText", host.Send("wait 3"));
            host.WaitFor("text NoConnectionText: No connection");
            Assert.Contains("Could not connect to remote settings!", host.Output);
            // Connectivity is restored before Retry, so the retried connection can succeed.
            host.Send("online");
            host.Send("click Retry");
            host.WaitFor("== Store");
        }
    }

    [Fact]
    public void StoreHasARowPerFranchiseAndGenreBookmarksBannerAndVersion()
    {
        using (var host = Host.AtStore())
        {
            var store = host.Screen;
            // A fresh save has nothing played or bookmarked, so there is no Continue reading row.
            Assert.DoesNotContain("Continue reading", store);
            // Night Shift appears under both the Drama and the Mystery rows, so one title can sit
            // in more than one genre row.
            AssertInOrder(store, "RowTitle: Drama", "button Harbor Lights", "button Harbor Lights: Winter", "button Night Shift",
                "RowTitle: Harbor Lights", "RowTitle: Mystery", "button Night Shift", "RowTitle: Night Shift", "RowTitle: Romance",
                "image Cover: 1x1", "ComingSoon", "CrossPromo", "text Version: v1.0b41m3");
            Assert.Contains("image BannerImage: 1x1", store);
            Assert.DoesNotContain("slider", store);

            host.Play("Night Shift");
            // After one play, Continue reading becomes the first row, ahead of Drama, with the
            // title's progress at 0.25.
            AssertInOrder(host.Home(), "RowTitle: Continue reading", "button Night Shift", "slider ProgressBar: 0.25", "RowTitle: Drama");
        }
    }

    [Fact]
    public void SeasonDetailShowsTheNextEpisodeAndBookmarksAndCloses()
    {
        using (var host = Host.AtStore())
        {
            var detail = host.Send("click Harbor Lights: Winter");
            // The season has not been started, so Restart is shown disabled.
            AssertInOrder(detail, "text DetailTitle: Harbor Lights: Winter", "text EpisodeNumber: Episode 1 of 2", "text SeasonNumber: Season 2",
                "text Synopsis: Snow falls on the harbor.", "text ReleaseStatus: New episodes coming soon", "text PlayLabel: Play",
                "button Restart (disabled)");
            Assert.DoesNotContain("image KeyIcon", detail);
            Assert.DoesNotContain("image Bookmarked", detail);

            // Bookmarking moves the season into the Continue reading row and marks it with the
            // Bookmarked image.
            AssertInOrder(host.Send("click Bookmark"), "RowTitle: Continue reading", "button Harbor Lights: Winter", "image Bookmarked");
            Assert.Contains("season_bookmark {", host.Screen);
            var closed = host.Send("click DetailBackground");
            Assert.DoesNotContain("DetailTitle", closed);
            // Closing by tapping the background also logs the season_closed analytics event.
            Assert.Contains("Unity Analytics: season_closed", closed);
        }
    }

    [Fact]
    public void KeysRegenerateAndAreRecoveredAfterTimeAway()
    {
        var host = Host.AtStore();
        // The countdown reads 00:00:5x, which is less than a minute to the next key.
        Assert.Contains("text NextKey: 00:00:5", host.Screen);
        // One minute later the count goes from 2 to 3. The pending notification is cancelled and
        // the countdown goes away, because no further key is coming.
        Assert.Contains("text Keys: 3", host.Send("wait 60"));
        Assert.Contains("UTNotifications: #1 cancelled", host.Screen);
        Assert.DoesNotContain("NextKey", host.Screen);

        using (var again = host.Relaunch(save =>
        {
            save["Currencies"]["Keys"] = 0;
            // The asserted values fit one key when NextKeyTime passes and one more every 60 s
            // after it. At 70 s overdue that gives keys at -70 s and -10 s, with the next one
            // about 50 s away, hence "00:00:4".
            save["Currencies"]["NextKeyTime"] = DateTime.UtcNow.AddSeconds(-70);
        }))
        {
            Assert.Contains("Recovered 2 keys from background time", again.Output);
            Assert.Contains("UTNotifications: #1 'Full keys' in 60 s", again.Output);
            Assert.Contains("text Keys: 2", again.Screen);
            Assert.Contains("text NextKey: 00:00:4", again.Screen);
        }
    }

    [Fact]
    public void KeyRecoveryStopsAtMaxKeysAndLeavesOutKeysGrantedLive()
    {
        var host = Host.AtStore();
        host = host.Relaunch(save =>
        {
            save["Currencies"]["Keys"] = 0;
            // At 1000 s overdue the timing alone would give far more keys, but recovery stops at
            // the maximum of 3.
            save["Currencies"]["NextKeyTime"] = DateTime.UtcNow.AddSeconds(-1000);
        });
        Assert.Contains("Recovered 3 keys from background time", host.Output);
        using (var again = host.Relaunch(save =>
        {
            save["Currencies"]["Keys"] = 1;
            // One key was already granted while the game was live. It is subtracted from the two
            // that 70 s would earn, so 1 is recovered and the total is 1 + 1 = 2.
            save["Currencies"]["OfflineKeysGained"] = 1;
            save["Currencies"]["NextKeyTime"] = DateTime.UtcNow.AddSeconds(-70);
        }))
        {
            Assert.Contains("Recovered 1 keys from background time", again.Output);
            Assert.Contains("text Keys: 2", again.Screen);
        }
    }

    [Fact]
    public void SoundSettingsAreSavedAndApplied()
    {
        var host = Host.AtStore();
        Assert.Contains("toggle Music: on", host.Screen);
        host.Send("toggle Music off");
        Assert.Contains("Toggling music to False", host.Screen);
        // An empty edit relaunches on the save exactly as the first launch wrote it.
        using (var again = host.Relaunch(save => { }))
        {
            Assert.Contains("toggle Music: off", again.Screen);
            // With music off, the dialogue track starts in the stopped state.
            Assert.Contains("audio Dialogue: noir stopped", again.Play("Night Shift"));

            // The dealWithIt command's pause and unpause leave a song that never started silent.
            again.Home();
            again.PlayToFirstChoice();
            again.Send("key Alpha1");
            again.SkipTo("EpisodeComplete");
            Assert.Contains("audio Dialogue: calm stopped", again.Send("wait 6"));
        }
    }

    [Fact]
    public void BackButtonClosesTheFrontMostPanel()
    {
        using (var host = Host.AtStore())
        {
            host.Play("Night Shift");
            host.Home();
            host.Send("click Night Shift");
            // Restart opens a confirmation panel on top of the season detail.
            Assert.Contains("button RestartEpisode", host.Send("click Restart"));
            // The first Escape closes only that front-most confirmation and leaves the detail
            // open; the second Escape then closes the detail.
            var screen = host.Send("key Escape");
            Assert.DoesNotContain("RestartEpisode", screen);
            Assert.Contains("DetailTitle", screen);
            Assert.DoesNotContain("DetailTitle", host.Send("key Escape"));
        }
    }

    [Fact]
    public void ExternalLinkOpensThePlatformsLink()
    {
        using (var host = Host.AtStore())
        {
            // A launch without --desktop opens the phone platform's store page.
            Assert.Contains("Application.OpenURL: https://play.google.com/store/apps/details?id=com.example.stories", host.Send("click Link"));
        }
    }

    [Fact]
    public void LanguageSwitcherChangesTheTextsLookedUpAfterIt()
    {
        using (var host = Host.AtStore())
        {
            host.Send("click Japanese");
            // Texts looked up after the switch come out in the new language. The detail panel is
            // closed and reopened so that it looks them up again.
            var detail = host.Send("click Harbor Lights");
            Assert.Contains("text ReleaseStatus: 全話配信中", detail);
            Assert.Contains("text PlayLabel: プレイ", detail);
            host.Send("click CloseDetail");
            host.Send("click Dutch");
            Assert.Contains("text ReleaseStatus: Alle afleveringen nu uit", host.Send("click Harbor Lights"));
        }
    }

    [Fact]
    public void DebugPanelAddsCurrenciesResetsDataAndClearsTheCache()
    {
        using (var host = Host.AtStore())
        {
            Assert.Contains("text Keys: 3", host.Send("debug AddKey"));
            host.Send("debug AddTenDiamonds");
            // The event reports the currencies after the debug commands: keys 2 + 1 = 3 and
            // diamonds 2 + 10 = 12.
            Assert.Contains("season_opened {episode=1, season=1, series=night, version=1.0, build=41, manifest=3, keys=3, diamonds=12}", host.Send("click Night Shift"));
            host.Send("click Bookmark");
            // ResetData goes back to new-player values: 2 keys and no bookmarks.
            Assert.Contains("text Keys: 2", host.Send("debug ResetData"));
            Assert.Empty(host.Save["Profile"]["Bookmarks"]);
            // Playing and browsing have filled the cache, so clearing it has something to remove.
            Assert.NotEmpty(Directory.GetFileSystemEntries(Path.Combine(host.Data, "cache")));
            host.Send("debug ClearFileCache");
            Assert.Empty(Directory.GetFileSystemEntries(Path.Combine(host.Data, "cache")));
        }
    }

    [Fact]
    public void SaveOfVersion10IsMigratedAtLaunch()
    {
        var data = Directory.CreateTempSubdirectory("game-test").FullName;
        Directory.CreateDirectory(Path.Combine(data, "persistent"));
        // Hand-written version-10 save with one played season, given to the game as if an older
        // build had left it.
        File.WriteAllText(Path.Combine(data, "persistent", "playerData.json"), @"{
            ""Version"": 10,
            ""Profile"": { ""Bookmarks"": [""Night Shift""], ""HasMusic"": true, ""HasSound"": true },
            ""Currencies"": { ""Diamonds"": 7, ""Keys"": 3, ""OfflineKeysGained"": 0, ""NextKeyTime"": ""0001-01-01T00:00:00"", ""UnlockedPremiumChoices"": {} },
            ""Seasons"": [ { ""Title"": ""Night Shift"", ""NextEpisodeIndex"": 1, ""IsEpisodeCompleted"": true, ""Variables"": {},
                ""State"": { ""Node"": ""Office"", ""ActorEmotions"": {}, ""ActorAliases"": {}, ""Variables"": {} } } ]
        }");
        using (var host = new Host(data))
        {
            host.Send("click Accept");
            var store = host.WaitFor("== Store");
            // Migration runs at launch, while keeping existing values such as the 7 diamonds.
            Assert.Contains("Updating save data from v10 to v12!", host.Output);
            Assert.Contains("text Diamonds: 7", store);
            Assert.Contains("slider ProgressBar: 0.5", store);
            var save = JObject.Parse(File.ReadAllText(Path.Combine(data, "persistent", "playerData.json")));
            Assert.Equal(12, (int)save["Version"]);
            // The migrated save gains a ReplayCount object on each season entry.
            Assert.NotNull(save["Seasons"][0]["ReplayCount"] as JObject);
        }
    }
}
