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

public class TurnTests {
    static BoardGame StartMatch() {
        Game.Load(Scenes.Board);
        Game.PlayNode("level1");
        Game.PickFromRoster("Seeker");
        Game.Click(3, 5);
        var board = Game.Get<BoardGame>();
        board.BeginMatch();
        Engine.Run(2);
        return board;
    }

    [Fact]
    public void ArrowKeysMoveTheActiveUnitAndUndoRestoresIt() {
        var board = StartMatch();
        var unit = board.GetActiveUnit();
        Assert.Equal(new Vector2Int(3, 5), (Vector2Int)unit.GetHead());
        Input.SetKey(KeyCode.RightArrow, true);
        Engine.Step();
        Input.SetKey(KeyCode.RightArrow, false);
        Engine.Step();
        Assert.Equal(new Vector2Int(4, 5), (Vector2Int)unit.GetHead());
        Assert.Equal(2, unit.size);
        board.Undo();
        Assert.Equal(new Vector2Int(3, 5), (Vector2Int)unit.GetHead());
        Assert.Equal(1, unit.size);
        Game.NoExceptions();
    }

    [Fact]
    public void SkippingTheLastUnitLetsTheEnemyPlayAndANewRoundStart() {
        var board = StartMatch();
        board.skipUnit();
        Engine.Run(600);
        Assert.Equal(1, board.GetCurrentRound());
        Assert.Equal(phase.AwaitingInput, board.currentPhase);
        Game.NoExceptions();
    }

    [Fact]
    public void VictoryBeatsTheNodeAndReturnsToTheMapWithItsPopup() {
        var board = StartMatch();
        board.ForceEndMatchVictory();
        Engine.Run(30);
        var map = Game.Get<NetMapManager>();
        var node = map.GetNodeByName("level1");
        Assert.Equal(NodeState.Beaten, node.nodeState);
        Assert.Equal(NodeState.Available, map.GetNodeByName("level2").nodeState);
        Assert.Equal(500, Game.Get<SaveManager>().GetPlayerCredits());
        Assert.True(Game.Get<TopLevelGameManager>().IsMapView());
        Assert.True(Game.Field<LevelInfoPopupScript>(map, "_levelInfoPopupScript").gameObject.activeSelf);
        Assert.True(SaveUtil.DoesSaveExist("saveGame"));
        Game.NoExceptions();
    }
}

public class ActionTests {
    [Fact]
    public void BaseAttackDeletesTheEnemyInRange() {
        Game.Load(Scenes.Board);
        Game.PlayNode("level1");
        var board = Game.Get<BoardGame>();
        board.SpawnUnitAt(1, 1, "Guard Pup", 4, 5);
        var enemy = board.GetUnitAt(4, 5);
        Game.PickFromRoster("Seeker");
        Game.Click(3, 5);
        board.BeginMatch();
        Engine.Run(2);
        Assert.Equal("Seeker", board.GetActiveUnit().getName());
        board.setActiveUnitToActionMode(0);
        Assert.Equal(interactionMode.AwaitAction, board.currentInteraction);
        Game.Click(4, 5);
        Engine.Run(120);
        Assert.True(enemy.isDead);
        Assert.Null(board.GetUnitAt(4, 5));
        Game.NoExceptions();
    }
}
