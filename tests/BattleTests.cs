using System.Linq;
using UnityEngine;
using Xunit;

public class BattleTests {
    [Fact]
    public void NodeLevelLoadsOntoBoardInUploadPhase() {
        Game.Load(Scenes.Board);
        Game.PlayNode("level1");
        var board = Game.Get<BoardGame>();
        Assert.Equal(phase.Init, board.currentPhase);
        Assert.Equal(16, board.getWidth());
        Assert.Equal(2, board.getAllUnitsAsList().Count);
        Assert.Equal(TerrainType.nothing, board.GetTileAt(0, 0).terrain);
        Assert.Equal(2, board.GetLevelUploadSpots().Length);
        // security level 1 rolls 250 to 340 in steps of 10
        Assert.All(board.GetAllCredits().Values, v => Assert.True(v >= 250 && v <= 340 && v % 10 == 0));
        Game.NoExceptions();
    }

    [Fact]
    public void UploadSwapAndBeginMatch() {
        Game.Load(Scenes.Board);
        Game.PlayNode("level1");
        var board = Game.Get<BoardGame>();
        Game.PickFromRoster("Hack");
        Game.Click(3, 3);
        Assert.Equal("Hack", board.GetUnitAt(3, 3).getName());
        Assert.Equal(phase.AwaitingBeginMatch, board.currentPhase);
        Game.PickFromRoster("Seeker");
        Game.Click(3, 3);
        Assert.Equal("Seeker", board.GetUnitAt(3, 3).getName());
        Game.PickFromRoster("Hack");
        board.BeginMatch();
        Assert.Equal(phase.AwaitingInput, board.currentPhase);
        Assert.NotNull(board.GetActiveUnit());
        Game.NoExceptions();
    }
}
