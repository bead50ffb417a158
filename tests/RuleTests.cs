using pie.Data.Player;
using Xunit;

public class RuleTests
{
    [Fact]
    public void SeasonDataCountsReplaysAndMovesTheEpisodeIndex()
    {
        var season = new PlayerSeasonData("Season");
        Assert.Equal(0, season.PrepareNextEpisode());
        Assert.Equal(0, season.ReplayCount[0]);

        // Resuming an episode in progress is not a replay.
        season.State.Node = "Start";
        season.State.Variables["$met"] = true;
        Assert.Equal(0, season.PrepareNextEpisode());
        Assert.Equal(0, season.ReplayCount[0]);

        season.SetEpisodeCompleted();
        Assert.Equal(1, season.PrepareNextEpisode());
        Assert.Equal(true, season.Variables["$met"]);
        Assert.False(season.State.IsInitialized());

        // Restarting a finished episode goes back to it and counts a replay.
        season.SetEpisodeCompleted();
        season.ResetLastEpisode();
        Assert.Equal(1, season.NextEpisodeIndex);
        Assert.Equal(1, season.PrepareNextEpisode());
        Assert.Equal(1, season.ReplayCount[1]);
    }
}
