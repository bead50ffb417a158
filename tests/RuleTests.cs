/*
 * Runs game classes in the test process, with Engine.Step advancing one frame. The tests cover
 * season progress and replays, wallet rules and premium choices, naming, save migration, asset
 * lists, typing, layout, command parsing, downloads and login. The tests do not touch each other's
 * state except through statics such as CommandParser's registry and the PlayFab login.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Cdn;
using Newtonsoft.Json.Linq;
using pie.Data.Player;
using pie.Data.Stories;
using pie.IO;
using PlayFab;
using PlayFab.AuthenticationModels;
using TMPro;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules the jobs rest on, run in this process.
/// </summary>
public class RuleTests
{
    /// <summary>
    /// Keeps the parameters it was executed with, so the test can see how CommandParser split a
    /// line whose first word is this command's name.
    /// </summary>
    class RecordedCommand : Command
    {
        public List<string> Parameters;

        public string Name { get { return "record"; } }

        public void Execute(List<string> parameters)
        {
            Parameters = parameters;
        }
    }

    [Fact]
    public void SeasonDataCountsReplaysAndMovesTheEpisodeIndex()
    {
        var season = new PlayerSeasonData("Season");
        // A new season starts at index 0, and preparing it records 0 replays.
        Assert.Equal(0, season.PrepareNextEpisode());
        Assert.Equal(0, season.ReplayCount[0]);

        // Resuming an episode in progress is not a replay.
        season.State.Node = "Start";
        season.State.Variables["$met"] = true;
        // Preparing again leaves both the index and the replay count as they were.
        Assert.Equal(0, season.PrepareNextEpisode());
        Assert.Equal(0, season.ReplayCount[0]);

        season.SetEpisodeCompleted();
        // Completing moves on to index 1, copies the episode's $met into the season's variables
        // and clears the episode state.
        Assert.Equal(1, season.PrepareNextEpisode());
        Assert.Equal(true, season.Variables["$met"]);
        Assert.False(season.State.IsInitialized());

        // Restarting a finished episode goes back to it and counts a replay.
        season.SetEpisodeCompleted();
        // After the second completion the index is 2. The reset takes it back to 1, and preparing
        // that episode counts its first replay.
        season.ResetLastEpisode();
        Assert.Equal(1, season.NextEpisodeIndex);
        Assert.Equal(1, season.PrepareNextEpisode());
        Assert.Equal(1, season.ReplayCount[1]);
    }

    [Fact]
    public void DiamondsAreSpentOnlyWhenThereAreEnoughAndChoicesAreKeptPerEpisode()
    {
        var currencies = new PlayerCurrencyData(5, 0);
        // Asking for 6 of 5 diamonds fails and leaves the balance untouched.
        Assert.False(currencies.TryConsumeDiamonds(6));
        Assert.Equal(5, currencies.Diamonds);
        Assert.True(currencies.TryConsumeDiamonds(5));
        Assert.Equal(0, currencies.Diamonds);

        // Choices are kept per episode file name. Two indices for the same episode are both kept,
        // and another episode's name has neither.
        currencies.AddPremiumChoice("a_s1_e1_v1", 1);
        currencies.AddPremiumChoice("a_s1_e1_v1", 2);
        Assert.True(currencies.HasPremiumChoice("a_s1_e1_v1", 2));
        Assert.False(currencies.HasPremiumChoice("a_s1_e2_v1", 1));
    }

    [Fact]
    public void EpisodeFileNamesAreOneBasedWithAtLeastVersionOne()
    {
        var first = new Episode();
        // Season 2, episode 1 of series abc gives abc_s2_e1_v1. An episode with no version set is
        // named v1.
        first.SetEpisodeName("abc", 2, 1);
        Assert.Equal("abc_s2_e1_v1", first.file);
        var revised = new Episode { version = 3 };
        revised.SetEpisodeName("abc", 1, 4);
        Assert.Equal("abc_s1_e4_v3", revised.file);
    }

    [Fact]
    public void SaveParserOnlyStampsVersion11AndLeavesCurrentSavesAlone()
    {
        // The save path follows Application.dataRoot, so this test writes into its own temp
        // folder.
        Application.dataRoot = Directory.CreateTempSubdirectory("game-test").FullName;
        var path = Path.Combine(Application.persistentDataPath, "playerData.json");
        var save = new JObject
        {
            ["Version"] = 11,
            ["Profile"] = new JObject(),
            ["Currencies"] = new JObject { ["Diamonds"] = 4, ["UnlockedPremiumChoices"] = new JObject() },
            ["Seasons"] = new JArray(new JObject { ["Title"] = "S", ["ReplayCount"] = new JObject { ["0"] = 2 }, ["State"] = new JObject() }),
        };
        File.WriteAllText(path, save.ToString());
        // The version 11 save is raised to 12 in memory and on disk, and its replay count
        // survives.
        var data = PlayerDataParser.ReadOrCreateData();
        Assert.Equal(12, data.Version);
        Assert.Equal(2, data.Seasons[0].ReplayCount[0]);
        Assert.Equal(12, (int)JObject.Parse(File.ReadAllText(path))["Version"]);

        File.WriteAllText(path, "{\"Version\": 12, \"Seasons\": []}");
        PlayerDataParser.ReadOrCreateData();
        // A version 12 save is left byte for byte as it was, not even reformatted.
        Assert.Equal("{\"Version\": 12, \"Seasons\": []}", File.ReadAllText(path));
    }

    [Fact]
    public void AssetListNamesBackgroundsSongsCommandsAndTagsWithAliases()
    {
        // Expected entries: #Happy gives anna/happy1.png, @Bell gives bell.ogg once, "# 1 #" gives
        // nothing, and empty music or a bare setMusic gives no song. After setAlias, Anna Marie's
        // #sad2 uses anna_old/sad2.png. Both lists are sorted before comparing, so order is
        // ignored.
        var nodes = new[]
        {
            new Yarn.NodeInfo { title = "Start", background = "park", music = "", body = "Anna: Hi #Happy @Bell\nAnna: It is # 1 # @Bell\nNarration: no tags\n<<setScene street>>\n<<setMusic>>" },
            new Yarn.NodeInfo { title = "Next", music = "theme", body = "<<setAlias Anna Marie anna_old>>\nAnna Marie: Hello #sad2\n<<playSound door>>\n<<setMusic night>>" },
        };
        var assets = new AssetListBuilder().GenerateAssetList(nodes);
        Assert.Equal(new[]
        {
            "images/backgrounds/park.png", "images/characters/anna/happy1.png", "sounds/bell.ogg", "images/backgrounds/street.png",
            "songs/theme.ogg", "images/characters/anna_old/sad2.png", "sounds/door.ogg", "songs/night.ogg",
        }.OrderBy(a => a), assets.OrderBy(a => a));
    }

    [Fact]
    public void TypingKeepsRichTextTagsClosedAndReportsTheEndOnce()
    {
        var go = new GameObject("Typing");
        var typer = go.AddComponent<ProgressiveText>();
        var text = go.GetComponent<TMP_Text>();
        var finished = 0;
        typer.OnLineFinished = () => finished++;
        typer.GoalText = "I <b>lo<i>v</i>e</b> it";
        var seen = new List<string>();
        // Only distinct successive texts are recorded over 200 frames, which gives one entry per
        // typing step.
        for (var i = 0; i < 200; i++)
        {
            Engine.Step();
            if (seen.LastOrDefault() != text.text)
            {
                seen.Add(text.text);
            }
        }
        // Each partial text closes the tags it has opened: after "l" a </b> follows, and entering
        // the italic gives an empty <i></i>.
        Assert.Contains("I <b>l</b>", seen);
        Assert.Contains("I <b>lo<i></i></b>", seen);
        Assert.Contains("I <b>lo<i>v</i></b>", seen);
        Assert.Equal("I <b>lo<i>v</i>e</b> it", seen.Last());
        Assert.Equal(1, finished);

        // A '<' that opens no tag is typed as a character.
        typer.GoalText = "1 < 2";
        for (var i = 0; i < 50; i++)
        {
            Engine.Step();
        }
        Assert.Equal("1 < 2", text.text);
        // The second line also ends with one callback, which brings the total to 2.
        Assert.Equal(2, finished);
    }

    [Fact]
    public void NotchMovesTheTopBarDownByTheTopInset()
    {
        Screen.safeArea = new Rect(0, 0, 720, 1200);
        var bar = new GameObject("TopBar").AddComponent<NotchAdjuster>();
        Engine.Step();
        Screen.safeArea = new Rect(0, 0, 720, 1280);
        // No frame runs after the reset, so -80 is what the adjuster set from the 1200-high area:
        // a 1280 - 1200 = 80 pixel top inset.
        Assert.Equal(-80, bar.transform.localPosition.y);
    }

    [Fact]
    public void CommandLinesSplitOnSpaceRunsAndAliasesJoinTheActorsName()
    {
        var command = new RecordedCommand();
        CommandParser.RegisterCommand(command);
        // Runs of spaces split as one, and the command word is dropped. GetActorFromAliasCommand
        // then joins every parameter but the last into "Mary Ann".
        new GameObject("Parser").AddComponent<CommandParser>().Parse("record  Mary Ann   red");
        Assert.Equal(new[] { "Mary", "Ann", "red" }, command.Parameters);
        Assert.Equal("Mary Ann", CmdSetAlias.GetActorFromAliasCommand(command.Parameters));
    }

    [Fact]
    public void DownloadsReportNotFoundAtOnceAndFailAfterTheRetries()
    {
        var server = new ContentServer();
        server.Start();
        var folder = Directory.CreateTempSubdirectory("game-test").FullName;
        var retries = 2;
        Assert.Equal(DownloadResult.Success, FileDownloader.DownloadFile(server.AssetsUrl + "songs/calm.ogg", Path.Combine(folder, "a/calm.ogg"), ref retries));
        Assert.True(File.Exists(Path.Combine(folder, "a/calm.ogg")));
        Assert.Equal(DownloadResult.NotFound, FileDownloader.DownloadFile(server.AssetsUrl + "songs/none.ogg", Path.Combine(folder, "none.ogg"), ref retries));
        // A success and a 404 leave the shared retry counter at 2. A connection failure uses it up
        // to 0.
        Assert.Equal(2, retries);
        server.Stop();
        // Port 0 never answers, while the stopped server's port may be taken by another test's host.
        Assert.Equal(DownloadResult.Failure, FileDownloader.DownloadFile("http://127.0.0.1:0/songs/calm.ogg", Path.Combine(folder, "b.ogg"), ref retries));
        Assert.Equal(0, retries);
    }

    [Fact]
    public void EntityTokenIsTheLoggedInPlayersAndForgettingCredentialsLogsOut()
    {
        LiveOps.Login();
        Assert.True(LiveOps.IsLoggedIn());
        GetEntityTokenResponse token = null;
        PlayFabAuthenticationAPI.GetEntityToken(new GetEntityTokenRequest(), result => token = result, null);
        Assert.Equal("title_player_account", token.Entity.Type);
        // The logged-in player's entity id is 16 upper-case hex digits.
        Assert.Matches("^[0-9A-F]{16}$", token.Entity.Id);
        Assert.NotEmpty(token.EntityToken);

        PlayFabAuthenticationAPI.ForgetAllCredentials();
        Assert.False(PlayFabClientAPI.IsClientLoggedIn());
        PlayFabError error = null;
        PlayFabAuthenticationAPI.GetEntityToken(new GetEntityTokenRequest(), result => token = null, e => error = e);
        Assert.NotNull(error);
        // Once logged out, GetEntityToken calls only the error callback. The success callback
        // would have set token to null, so a non-null token shows it never ran.
        Assert.NotNull(token);
    }
}
