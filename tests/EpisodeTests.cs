/*
 * Plays the game end to end through Host, which runs the console build in a child process with a
 * fresh data folder. Each test reaches the store, then sends clicks, taps, keys, waits and debug
 * commands, and checks three things: the screen a command printed, the whole log (Output) and the
 * saved player JSON. AssertInOrder only requires its fragments to appear in the given order.
 * Analytics lines are mostly checked as leading fragments, so properties after the last one named
 * are not checked.
 */
using System.IO;
using Xunit;
using static Host;

/// <summary>
/// The jobs from Play to the episode's end, each run through the host as a player would.
/// </summary>
public class EpisodeTests
{
    [Fact]
    public void FirstEpisodeIsFreeTheNextCostsAKeyAndAnEpisodeInProgressContinuesFree()
    {
        // Relaunch quits, sets the saved key count to 0 and starts again on the same data, so this
        // run begins with no keys at all.
        using (var host = Host.AtStore().Relaunch(save => save["Currencies"]["Keys"] = 0))
        {
            host.Play("Night Shift");
            // key_cost=0 shows that the first episode is started without a key, even with none in
            // the wallet.
            Assert.Contains("PlayFab event: episode_started {key_cost=0, replay=0, episode=1, season=1, series=night", host.Output);
            host.Send("debug CompleteEpisode");
            // With zero keys, EndContinue opens the out-of-keys dialog instead of the second
            // episode.
            Assert.Contains("text MessageDialogTitle: Out of keys", host.Send("click EndContinue"));

            host.Home();
            // The detail view now offers episode 2 of 2 and shows the key icon, marking it as
            // costing a key.
            AssertInOrder(host.Send("click Night Shift"), "text EpisodeNumber: Episode 2 of 2", "text PlayLabel: Play", "image KeyIcon");
            host.Send("debug AddKey");
            host.Send("click Play");
            host.WaitFor("== Episode");
            // key_cost=1 and keys=0 together show that the one key given by AddKey was spent on
            // starting episode 2.
            Assert.Contains("episode_started {key_cost=1, replay=0, episode=2, season=1, series=night, version=1.0, build=41, manifest=3, keys=0", host.Output);

            host.Home();
            var detail = host.Send("click Night Shift");
            // Coming back to an episode left through Home offers Continue with no key icon.
            Assert.Contains("text PlayLabel: Continue", detail);
            Assert.DoesNotContain("KeyIcon", detail);
            host.Send("click Play");
            host.WaitFor("== Episode");
            // keys=0 is unchanged, so continuing spent nothing. node=Start is the node that was
            // saved when the episode was left.
            Assert.Contains("PlayFab event: episode_continued {node=Start, replay=0, episode=2, season=1, series=night, version=1.0, build=41, manifest=3, keys=0", host.Output);
        }
    }

    [Fact]
    public void DownloadFetchesTheEpisodesAssetsReportsMissingOnesAndShowsErrors()
    {
        using (var host = Host.AtStore())
        {
            host.Send("click Night Shift");
            // The pattern spans line breaks with (.|\n)*, so the loading screen only has to show a
            // whole-number percentage somewhere after its header.
            Assert.Matches("== Loading(.|\n)*text Progress: [0-9]+%", host.Send("click Play"));
            host.WaitFor("== Episode");
            // One asset the server lacks is listed by its relative path once the episode has
            // opened anyway. The same path goes out as a cdn_404 event.
            Assert.Contains("The following 1 assets failed to download:\nsounds/siren.ogg", host.Output);
            Assert.Contains("AppsFlyer event: cdn_404 {filename=sounds/siren.ogg", host.Output);
            // Downloaded files are cached under Data/cache with the server's relative paths. The
            // episode script is named by the series_sN_eN_vN rule.
            foreach (var asset in new[] { "episodes/night_s1_e1_v1.json", "images/backgrounds/office.png", "songs/noir.ogg", "images/characters/detective/tired1.png" })
            {
                Assert.True(File.Exists(Path.Combine(host.Data, "cache", asset)), asset);
            }

            host.Home();
            // After the host's offline command, the next season's download fails. The error
            // screen's Back button returns to the store.
            host.Send("offline");
            host.Send("click Harbor Lights");
            host.Send("click Play");
            host.WaitFor("text DownloadErrorText: The episode could not be downloaded.");
            Assert.Contains("== Store", host.Send("click Back"));
        }
    }

    [Fact]
    public void ReadingTypesLinesShowsActorsOnTheirSidesAndAdvancesOnTaps()
    {
        using (var host = Host.AtStore())
        {
            host.Play("Harbor Lights");
            // WaitFor catches the line while it is still typing. The h?a?r?b?o?r? pattern accepts
            // a partly typed word, and requires that the bold tag is already closed around it.
            Assert.Matches("text DialogueText: The fog rolls over the <b>h?a?r?b?o?r?</b>\n", host.WaitFor("over the <b>"));
            Assert.Contains("image Background: 1x1 x=75", host.Screen);
            host.Send("tap");
            // The tap plus two seconds gives the whole narration line. A line with no speaker
            // shows no name label.
            var narration = host.Send("wait 2");
            Assert.Contains("text DialogueText: The fog rolls over the <b>harbor</b> at dawn.", narration);
            Assert.DoesNotContain("Name:", narration);

            host.Send("tap");
            var mara = host.Send("wait 4");
            // Mara's portrait, name and text appear on the left in that order, and the gulls sound
            // from her line's bark tag has been loaded.
            AssertInOrder(mara, "image LeftPortrait: 1x1", "text LeftName: Mara", "text DialogueText: I'm finally home.");
            Assert.Contains("'sounds/gulls.ogg'", host.Output);

            var tom = host.Send("key Period");
            // Period advances like a tap. Tom, the next speaker, appears on the right, the
            // background moves to a negative x, and Mara's left label goes away.
            AssertInOrder(tom, "image Background: 1x1 x=-", "text RightName: Tom");
            Assert.DoesNotContain("LeftName", tom);
            Assert.Contains("FadeAwayFinished", tom);
            host.Send("key Period");
            host.Send("key Period");
            host.Send("wait 5");
            // The emotion images are loaded in the order the lines use them: Mara happy, Tom
            // surprised, Mara surprised.
            AssertInOrder(host.Output, "'images/characters/mara/happy1.png'", "'images/characters/tom/surprised1.png'", "'images/characters/mara/surprised1.png'");
            Assert.Contains("text DialogueText: You haven't changed a bit.", host.Screen);
        }
    }

    [Fact]
    public void PremiumChoiceNeedsDiamondsAndIsBoughtOncePerEpisode()
    {
        using (var host = Host.AtStore())
        {
            var choices = host.PlayToFirstChoice();
            // The wallet shows 2 diamonds against a premium price of 3.
            AssertInOrder(choices, "text ChoiceText: The lighthouse", "text ChoiceText: The old cafe", "text Price: 3", "text Diamonds: 2");
            var refused = host.Send("click PremiumChoice");
            // With 2 < 3 the premium button stays on screen and a not-enough-diamonds dialog
            // opens.
            AssertInOrder(refused, "button PremiumChoice", "text MessageDialogTitle: Not enough diamonds");
            host.Send("click MessageDialogClose");

            host.Send("debug AddTenDiamonds");
            // With 2 + 10 = 12 diamonds the purchase goes through for 3. choice_index=1 is the
            // second option, whose id is Cafe.
            Assert.Contains("premium_purchase {node=Start, diamond_cost=3, choice_index=1", host.Send("click PremiumChoice"));
            Assert.Contains("User clicked option 1 with id Cafe", host.Screen);
            // The bought choice index is saved under the episode's file name. Carriage returns are
            // removed so the JSON text compares the same on every platform.
            Assert.Contains("\"harbor_s1_e1_v1\": [\n        1\n      ]", host.Save.ToString().Replace("\r", ""));

            host.Send("debug CompleteEpisode");
            host.Send("click EndRestart");
            // After a restart, the already bought option shows as an ordinary Choice button rather
            // than a premium one.
            Assert.DoesNotContain("PremiumChoice", host.SkipTo("button Choice\n"));
            // Alpha2 picks option index 1, so number keys count options from one.
            Assert.Contains("User clicked option 1 with id Cafe", host.Send("key Alpha2"));
        }
    }

    [Fact]
    public void TheSevenStoryCommandsRunFromTheEpisode()
    {
        using (var host = Host.AtStore())
        {
            host.PlayToFirstChoice();
            // Taking the lighthouse option with Alpha1 runs a setMusic with no song, which stops
            // the calm track.
            Assert.Contains("audio Dialogue: calm stopped", host.Send("key Alpha1"));
            Assert.Contains("Execute: setMusic (stop music)", host.Screen);
            var end = host.SkipTo("EpisodeComplete");
            AssertInOrder(host.Output, "Execute: playSound door", "Execute: setScene lighthouse_night", "'images/backgrounds/lighthouse_night.png'", "Execute: setMusic calm",
                "Execute: setBgColor #203040", "Execute: setAlias Tom tom_young", "'images/characters/tom_young/happy1.png'",
                "Execute: dealWithIt", "Execute: setMainActorTom");
            // The end screen shows the background colour with FF alpha appended, Tom on the left
            // and the music paused. Six seconds later it plays again.
            AssertInOrder(end, "image Background: colour #203040FF", "text LeftName: Tom", "audio Dialogue: calm paused");
            Assert.Contains("audio Dialogue: calm playing", host.Send("wait 6"));
        }
    }

    [Fact]
    public void ProgressIsSavedAtEachNodeAndResumedAndCarriedToTheNextEpisode()
    {
        using (var host = Host.AtStore())
        {
            host.PlayToFirstChoice();
            host.Send("key Alpha1");
            // Choosing the lighthouse saves the node it leads to as the season's current node.
            Assert.Equal("Lighthouse", (string)host.Save["Seasons"][0]["State"]["Node"]);

            host.Home();
            Assert.Contains("episode_closed {episode=1", host.Output);
            host.Send("click Harbor Lights");
            Assert.Contains("text PlayLabel: Continue", host.Screen);
            host.Send("click Play");
            host.WaitFor("text DialogueText: The light");
            // Continuing resumes at the saved Lighthouse node, not at Start.
            Assert.Contains("episode_continued {node=Lighthouse", host.Output);

            host.SkipTo("EpisodeComplete");
            var state = host.Save["Seasons"][0]["State"];
            // At the episode's end the saved state holds the last background colour, music, $path
            // variable, Tom's alias and Tom's last emotion.
            Assert.Equal("#203040", (string)state["Background"]);
            Assert.Equal("calm", (string)state["Music"]);
            Assert.Equal("lighthouse", (string)state["Variables"]["$path"]);
            Assert.Equal("tom_young", (string)state["ActorAliases"]["Tom"]);
            Assert.Equal("happy", (string)state["ActorEmotions"]["Tom"]);

            host.Send("click EndContinue");
            // EndContinue opens the next episode on the carried state, and its first line is
            // awaited here.
            host.WaitFor("text DialogueText: Back to the lighthouse?");
        }
    }

    [Fact]
    public void EpisodeEndRewardsDiamondsAndOffersContinueRestartAndHome()
    {
        using (var host = Host.AtStore())
        {
            host.Play("Night Shift");
            // The end screen shows 2 keys. The finish event reports 4 diamonds against the 2 shown
            // at season_opened, so finishing added 2.
            AssertInOrder(host.SkipTo("EpisodeComplete"), "text Keys: 2", "text EpisodeComplete: Episode complete!", "button EndContinue", "button EndRestart");
            Assert.Contains("PlayFab event: episode_finished {episode=1, season=1, series=night, version=1.0, build=41, manifest=3, keys=2, diamonds=4}", host.Output);

            host.Send("click EndRestart");
            host.WaitFor("== Episode");
            // Restarting from the end screen spends a key: 2 becomes 1.
            Assert.Contains("episode_restarted {episode=1, season=1, series=night, version=1.0, build=41, manifest=3, keys=1", host.Output);
            host.Send("debug CompleteEpisode");
            host.Send("click EndContinue");
            host.WaitFor("== Episode");
            var last = host.SkipTo("SeasonComplete");
            // The season's last episode ends with only EndHome, and a season_finished event is
            // sent.
            AssertInOrder(last, "text SeasonComplete: You finished the season!", "button EndHome");
            Assert.DoesNotContain("EndContinue", last);
            Assert.Contains("season_finished", host.Output);
            Assert.Contains("== Store", host.Send("click EndHome"));
            // A finished season's detail view stays on episode 2 of 2 and offers Replay.
            AssertInOrder(host.Send("click Night Shift"), "text EpisodeNumber: Episode 2 of 2", "button Replay");
        }
    }

    [Fact]
    public void DetailViewRestartsTheEpisodeOrTheSeasonForAKeyEach()
    {
        using (var host = Host.AtStore())
        {
            host.Play("Night Shift");
            host.Send("debug CompleteEpisode");
            host.Home();
            host.Send("click Night Shift");
            host.Send("click Restart");
            host.Send("click RestartEpisode");
            host.WaitFor("== Episode");
            // The detail view's episode restart costs a key (2 to 1) and counts one replay under
            // index "0".
            Assert.Contains("episode_restarted {episode=2, season=1, series=night, version=1.0, build=41, manifest=3, keys=1", host.Output);
            Assert.Equal(1, (int)host.Save["Seasons"][0]["ReplayCount"]["0"]);

            host.Home();
            host.Send("click Night Shift");
            host.Send("click Restart");
            host.Send("click RestartSeason");
            host.WaitFor("== Episode");
            // A season restart begins again at episode 1 for another key (1 to 0) and sets that
            // replay count back to 0.
            Assert.Contains("season_restarted {episode=1, season=1, series=night, version=1.0, build=41, manifest=3, keys=0", host.Output);
            Assert.Equal(0, (int)host.Save["Seasons"][0]["ReplayCount"]["0"]);
        }
    }

    [Fact]
    public void DebugPanelLoadsAnEpisodeFromAFileAndCompletesEpisodes()
    {
        var file = Path.Combine(Directory.CreateTempSubdirectory("game-test").FullName, "story.json");
        // The file holds a metadata entry naming the actor Ann and one Start node with a single
        // line of hers.
        File.WriteAllText(file, "[{\"isMetaData\": true, \"actor\": \"Ann\"}, {\"title\": \"Start\", \"body\": \"Ann: Read from a file.\"}]");
        using (var host = Host.AtStore())
        {
            host.Play("Night Shift");
            // The debug LoadEpisode command opens a file browser. The host's pick command answers
            // it with the path.
            Assert.Contains("FileBrowser: Load Episode", host.Send("debug LoadEpisode"));
            host.Send("pick " + file);
            Assert.Contains("Loaded story from disk: " + file, host.Screen);
            AssertInOrder(host.Send("wait 5"), "Name: Ann", "text DialogueText: Read from a file.");
            Assert.Contains("text EpisodeComplete", host.Send("debug CompleteEpisode"));
        }
    }

    [Fact]
    public void StoryEventsReachTheThreeServicesWithTheirProperties()
    {
        using (var host = Host.AtStore())
        {
            host.Play("Night Shift");
            foreach (var service in new[] { "PlayFab event", "AppsFlyer event" })
            {
                // PlayFab and AppsFlyer receive the same events with the same properties.
                // previous_node is empty for the first node.
                Assert.Contains(service + ": season_opened {episode=1, season=1, series=night, version=1.0, build=41, manifest=3, keys=2, diamonds=2}", host.Output);
                Assert.Contains(service + ": node_started {node=Start, previous_node=, replay=0, episode=1, season=1, series=night", host.Output);
            }
            // Unity Analytics gets compact properties: series, season and episode join to
            // night_s1_e1, and version 1.0, build 41 and manifest 3 join to v1.0b41m3.
            Assert.Contains("Unity Analytics: episode_started {key_cost=0, replay=0, episode=night_s1_e1, version=v1.0b41m3}", host.Output);
            host.Send("debug CompleteEpisode");
            Assert.Contains("Unity Analytics: episode_finished {episode=night_s1_e1, version=v1.0b41m3}", host.Output);
        }
    }
}
