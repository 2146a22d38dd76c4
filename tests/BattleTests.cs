/*
 * Drives the board scene through xUnit facts: each test loads the Board scene and plays a map node
 * such as level1. It then acts either through the player's entry points (roster picks, tile
 * clicks, key presses, button events) or through BoardGame methods called directly. Engine.Step or
 * Engine.Run advances frames so that coroutines such as the enemy turn or the column reveal can
 * finish. Assertions read public state and, through Game.Field, private fields named by string, so
 * renaming such a field breaks a test at run time rather than at compile time. TurnTests share one
 * setup that leaves a Seeker at (3,5) with the match begun.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class BattleTests {
    [Fact]
    public void NodeLevelLoadsOntoBoardInUploadPhase() {
        Game.Load(Scenes.Board);
        Game.PlayNode("level1");
        var board = Game.Get<BoardGame>();
        // Before any upload, level1 is in phase Init with a 16-wide board, two units already
        // placed and two open upload spots.
        Assert.Equal(phase.Init, board.currentPhase);
        Assert.Equal(16, board.getWidth());
        Assert.Equal(2, board.getAllUnitsAsList().Count);
        Assert.Equal(TerrainType.nothing, board.GetTileAt(0, 0).terrain);
        Assert.Equal(2, board.GetLevelUploadSpots().Length);
        // security level 1 rolls 250 to 340 in steps of 10
        Assert.All(board.GetAllCredits().Values, v => Assert.True(v >= 250 && v <= 340 && v % 10 == 0));
        // the columns are revealed from the right
        board.RestartLevel();
        // After 8 frames the reveal has reached column 13 but not column 2, and 60 more frames
        // finish it; Shown samples row 5 through each tile's private _renderer.
        Engine.Run(8);
        bool Shown(int x) => Game.Field<SpriteRenderer>(board.GetTileAt(x, 5), "_renderer").enabled;
        Assert.True(Shown(13) && !Shown(2));
        Engine.Run(60);
        Assert.True(Shown(2));
        Game.NoExceptions();
    }

    [Fact]
    public void ALevelWithItsOwnInventoryFillsTheRosterWithIt() {
        Game.Load(Scenes.Board);
        Game.Get<NetMapManager>().GetNodeByName("DisarrayHQ").Unlock();
        Game.PlayNode("DisarrayHQ");
        var roster = Game.Field<TierInventoryScript>(Game.Get<UIManager>(), "_roster").GetComponentsInChildren<BaseUnitImageScrollViewScript>();
        // Both sides are sorted by name, so only the set of names with their repeats must match,
        // not the roster order.
        Assert.Equal(Game.Get<BoardGame>().GetLevelData().playerInventory.OrderBy(n => n), roster.Select(e => e.baseUnitSO.name).OrderBy(n => n));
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
        // Placing a single unit on an upload spot is enough to move the phase to
        // AwaitingBeginMatch.
        Assert.Equal(phase.AwaitingBeginMatch, board.currentPhase);
        Game.PickFromRoster("Seeker");
        // Picking Seeker and clicking the occupied spot replaces the Hack there instead of being
        // refused.
        Game.Click(3, 3);
        Assert.Equal("Seeker", board.GetUnitAt(3, 3).getName());
        // This pick is left unplaced, and BeginMatch still starts the match with an active unit.
        Game.PickFromRoster("Hack");
        board.BeginMatch();
        Assert.Equal(phase.AwaitingInput, board.currentPhase);
        Assert.NotNull(board.GetActiveUnit());
        Game.NoExceptions();
    }
}

public class UnitInfoTests {
    static string Text(UnitInfoScript info, string field) => Game.Field<TMPro.TMP_Text>(info, field).text;

    [Fact]
    public void UnitInfoShowsStatsColouredAgainstTheDefinitionAndTheChosenAction() {
        Game.Load(Scenes.Board);
        Game.PlayNode("level1");
        var board = Game.Get<BoardGame>();
        var ui = Game.Get<UIManager>();
        var info = Game.Field<UnitInfoScript>(ui, "_unitInfo");
        // Two enemy entries are listed, one for each unit that level1 places.
        Assert.Equal(2, Game.Field<EnemyInfoScrollViewScript>(ui, "_enemyInfo").GetComponentsInChildren<UnitInfoScript>().Length);
        Game.PickFromRoster("Hack");
        Game.Click(3, 5);
        board.BeginMatch();
        var button1 = Game.Field<GameObject>(info, "_button1");
        // With the Hack uploaded at (3,5) and the match begun, the second action button reads Dice
        // (3) and is disabled.
        Assert.Equal("Dice (3)", button1.GetComponentInChildren<TMPro.TMP_Text>().text);
        Assert.False(button1.GetComponent<UnityEngine.UI.Button>().interactable);

        var pup = board.GetUnitAt(12, 4);
        // Against the unit's definition, speed drops by one and damage rises by one. The moves
        // label shows 1 (the pup's two moves, which the enemy-turn test relies on, minus one) in
        // red. Strength shows green, and the unchanged max size stays white.
        pup.increaseSpeed(-1);
        pup.increaseDamage(1);
        Game.Click(12, 4);
        Assert.Equal("Guard Pup", Text(info, "_name"));
        Assert.Equal("1", Text(info, "_movesValue"));
        Assert.Equal(Color.red, Game.Field<TMPro.TMP_Text>(info, "_movesValue").color);
        Assert.Equal(Color.green, Game.Field<TMPro.TMP_Text>(info, "_strengthValue").color);
        Assert.Equal(Color.white, Game.Field<TMPro.TMP_Text>(info, "_maxSizeValue").color);
        Assert.Equal(pup.unitType.FlavorText, Text(info, "_flavorText"));

        // the hack again: its action button shows the action, arms it and shows it in the ability info
        Game.Click(3, 5);
        // onClick is invoked directly, which runs the button's listeners as a click would.
        Game.Field<GameObject>(info, "_button0").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
        Assert.Equal("Deals 2 damage", Text(info, "_actionFlavorText"));
        Assert.Equal("Range 1", Text(info, "_actionRange"));
        Assert.Equal(interactionMode.AwaitAction, board.currentInteraction);
        Assert.Equal("Slice", Game.Field<TMPro.TMP_Text>(Object.FindObjectOfType<AbilityDefInfoScript>(), "_actionName").text);
        Game.NoExceptions();
    }
}

public class TurnTests {
    /// <summary>
    /// Shared setup: level1 with a Seeker uploaded at (3,5), the match begun and two frames run,
    /// leaving the Seeker as the active unit.
    /// </summary>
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
        // The key is held for one frame and released on the next, so one step is taken; the body
        // grows from size 1 to 2.
        Input.SetKey(KeyCode.RightArrow, true);
        Engine.Step();
        Input.SetKey(KeyCode.RightArrow, false);
        Engine.Step();
        Assert.Equal(new Vector2Int(4, 5), (Vector2Int)unit.GetHead());
        Assert.Equal(2, unit.size);
        // Undo reverts both the head position and the growth.
        board.Undo();
        Assert.Equal(new Vector2Int(3, 5), (Vector2Int)unit.GetHead());
        Assert.Equal(1, unit.size);
        Game.NoExceptions();
    }

    [Fact]
    public void SkippingTheLastUnitLetsTheEnemyPlayAndANewRoundStart() {
        var board = StartMatch();
        var pup = board.GetUnitAt(12, 4);
        // Skipping the only player unit hands the turn to the enemies, and 600 frames cover the
        // whole enemy turn.
        board.skipUnit();
        Engine.Run(600);
        // Worked numbers: the pup starts |12-3| + |4-5| = 10 steps from the Seeker and must end 8
        // away; the Seeker's moves are back at 3 for round 1.
        Assert.Equal(1, board.GetCurrentRound());
        Assert.Equal(phase.AwaitingInput, board.currentPhase);
        // the guard pup walks its two moves towards the seeker
        Assert.Equal(G3Utils.Manhattan(12, 4, 3, 5) - 2, G3Utils.Manhattan(pup.GetHead().x, pup.GetHead().y, 3, 5));
        Assert.Equal(3, board.GetUnitAt(3, 5).movesRemaining);
        Game.NoExceptions();
    }

    [Fact]
    public void AnEnemyBesideTheLastProgramDeletesItForADefeat() {
        Game.Load(Scenes.Board);
        Game.PlayNode("level1");
        var board = Game.Get<BoardGame>();
        Game.PickFromRoster("Seeker");
        Game.Click(3, 5);
        // A Sentinel placed at (4,5), beside the only program at (3,5), deletes it on the enemy
        // turn, which ends the match in defeat.
        board.SpawnUnitAt(1, 1, "Sentinel", 4, 5);
        board.BeginMatch();
        board.skipUnit();
        Engine.Run(600);
        Assert.Equal(phase.MatchEndedDefeat, board.currentPhase);
        var map = Game.Get<NetMapManager>();
        // A defeat leaves the node Available, pays nothing and returns to the map.
        Assert.Equal(NodeState.Available, map.GetNodeByName("level1").nodeState);
        Assert.Equal(0, Game.Get<SaveManager>().GetPlayerCredits());
        Assert.True(Game.Get<TopLevelGameManager>().IsMapView());
        Game.NoExceptions();
    }

    [Fact]
    public void ForcingTheEndIsADefeatThatSavesNothing() {
        var board = StartMatch();
        // Forcing the end counts as a defeat: after 5 frames the node is still Available and no
        // save named saveGame exists.
        board.OnClickForceEndMatch();
        Engine.Run(5);
        Assert.Equal(phase.MatchEndedDefeat, board.currentPhase);
        Assert.Equal(NodeState.Available, Game.Get<NetMapManager>().GetNodeByName("level1").nodeState);
        Assert.False(SaveUtil.DoesSaveExist("saveGame"));
        Assert.True(Game.Get<TopLevelGameManager>().IsMapView());
    }

    [Fact]
    public void RestartDuringTheEnemyTurnReloadsTheLevelAfterIt() {
        var board = StartMatch();
        board.skipUnit();
        // The enemy turn starts at once on skip, so RestartLevel is called while it runs; the
        // assertions wait 600 frames for the turn and the reload.
        Assert.Equal(phase.AiTurn, board.currentPhase);
        board.RestartLevel();
        Engine.Run(600);
        Assert.Equal(phase.Init, board.currentPhase);
        // After the reload the uploaded Seeker is gone, both upload spots are open again and the
        // Guard Pup is back at its start (12,4).
        Assert.Null(board.GetUnitAt(3, 5));
        Assert.Equal(2, board.GetCountOpenUploadSpots());
        Assert.Equal("Guard Pup", board.GetUnitAt(12, 4).getName());
        Game.NoExceptions();
    }

    [Fact]
    public void LegalMovesAreOneOrthogonalStepOntoOpenFreeTiles() {
        var board = StartMatch();
        var seeker = board.GetActiveUnit();
        var sentinel = board.GetUnitAt(10, 8);
        var at = new Vector2Int(3, 5);
        // One orthogonal step to (4,5) is legal; a diagonal to (4,6) and a two-tile jump to (5,5)
        // are not, nor is (3,4) once its terrain is nothing, nor (10,8), which the Sentinel holds.
        Assert.True(seeker.IsValidMove(at, new Vector2Int(4, 5)));
        Assert.False(seeker.IsValidMove(at, new Vector2Int(4, 6)));
        Assert.False(seeker.IsValidMove(at, new Vector2Int(5, 5)));
        board.GetTileAt(3, 4).SetTerrain(TerrainType.nothing);
        Assert.False(seeker.IsValidMove(at, new Vector2Int(3, 4)));
        Assert.False(seeker.IsValidMove(new Vector2Int(10, 7), new Vector2Int(10, 8)));
        Assert.True(sentinel.IsValidMove(new Vector2Int(10, 8), new Vector2Int(11, 8)));
        // credits block enemies only
        board.SpawnBoardItemAt(board._creditSO, 9, 8);
        // The credit at (9,8) blocks the Sentinel, while the one at (2,5) leaves the Seeker's move
        // legal.
        Assert.False(sentinel.IsValidMove(new Vector2Int(10, 8), new Vector2Int(9, 8)));
        board.SpawnBoardItemAt(board._creditSO, 2, 5);
        Assert.True(seeker.IsValidMove(at, new Vector2Int(2, 5)));
    }

    [Fact]
    public void TheBodyGrowsToItsMaxSizeThenDropsItsTailAndMayCrossItself() {
        var board = StartMatch();
        var seeker = board.GetActiveUnit();
        // Six moves cover all four clicks. Trace: (4,5) gives size 2, (4,6) size 3, and (3,6)
        // keeps size 3, so the tail cell (3,5) is dropped.
        seeker.movesRemaining = 6;
        foreach (var (x, y) in new[] { (4, 5), (4, 6), (3, 6) }) Game.Click(x, y);
        Assert.Equal(3, seeker.size);
        Assert.Null(board.GetUnitAt(3, 5));
        // onto its own tail end
        Game.Click(3, 5);
        // Moving onto (3,5) keeps the size at 3 and drops the next tail cell, (4,5).
        Assert.Equal(3, seeker.size);
        Assert.Equal(seeker, board.GetUnitAt(3, 5));
        Assert.Null(board.GetUnitAt(4, 5));
        Game.NoExceptions();
    }

    [Fact]
    public void UndoPutsBackTheCollectedCredit() {
        Game.Load(Scenes.Board);
        Game.PlayNode("level1");
        var board = Game.Get<BoardGame>();
        board.SpawnBoardItemAt(board._creditSO, 4, 5);
        // The credit's value is set to 100 so that both the popup text and the final total are
        // known.
        board.GetAllCredits()[new Vector2Int(4, 5)] = 100;
        Game.PickFromRoster("Seeker");
        Game.Click(3, 5);
        board.BeginMatch();
        Game.Click(4, 5);
        Assert.Null(board.GetBoardItemAt(4, 5));
        Assert.Equal("100 Credits", Object.FindObjectOfType<AlertPopupScript>().message.text);
        // The credit sound is looked for in the list of clips the sound source has played.
        Assert.Contains(Game.Get<SoundManager>().credit, Game.Field<AudioSource>(Game.Get<SoundManager>(), "_soundSource").played);
        // Undo puts the credit back on (4,5); it is collected again and, going by the 600 total,
        // counted once.
        board.Undo();
        Assert.Equal(board._creditSO, board.GetBoardItemAt(4, 5));
        Game.Click(4, 5);
        board.ForceEndMatchVictory();
        // the node's reward of 500 and the credit's 100
        Assert.Equal(600, Game.Get<SaveManager>().GetPlayerCredits());
    }

    [Fact]
    public void CreditsAreRolledFromTheSecurityLevelOrKeepTheLevelsValue() {
        Game.Load(Scenes.Board);
        var map = Game.Get<NetMapManager>();
        // Security level 0 makes every credit worth 100, while level 9 keeps the values written in
        // the level data, which are compared as sorted lists.
        map.GetNodeByName("level1").securityLevel = 0;
        Game.PlayNode("level1");
        Assert.All(Game.Get<BoardGame>().GetAllCredits().Values, v => Assert.Equal(100, v));
        map.GetNodeByName("level1").securityLevel = 9;
        Game.Get<BoardGame>().RestartLevel();
        var level = Game.Get<BoardGame>().GetLevelData();
        Assert.Equal(level.credits.Select(c => c.value).OrderBy(v => v), Game.Get<BoardGame>().GetAllCredits().Values.OrderBy(v => v));
    }

    [Fact]
    public void CollectingTheLastDataObjectiveWinsTheMatch() {
        Game.Load(Scenes.Board);
        Game.PlayNode("level1");
        var board = Game.Get<BoardGame>();
        board.SpawnBoardItemAt(board._dataObjectiveSO, 4, 5);
        board.RecalcStartingObjectives();
        Game.PickFromRoster("Seeker");
        Game.Click(3, 5);
        board.BeginMatch();
        // Collecting the only data objective ends the match in victory at once, with no frames
        // run.
        Game.Click(4, 5);
        Assert.Equal(phase.MatchEndedVictory, board.currentPhase);
        Game.NoExceptions();
    }

    [Fact]
    public void AnEnemyHemmedInByItsOwnTailStepsOntoItOnlyWithTheTrappedSelfSetting() {
        // Each pass restarts the match. Walls at (9,8), (10,7) and (10,9) leave the Sentinel at
        // (10,8) only (11,8). With the pause menu toggle on, it steps there; with the toggle off,
        // it stays.
        foreach (var fix in new[] { true, false }) {
            var board = StartMatch();
            Game.Field<UnityEngine.UI.Toggle>(Game.Get<TopLevelGameManager>().pauseMenu, "_trappedSelfFix").isOn = fix;
            foreach (var (x, y) in new[] { (9, 8), (10, 7), (10, 9) }) board.GetTileAt(x, y).SetTerrain(TerrainType.nothing);
            var sentinel = board.GetUnitAt(10, 8);
            board.skipUnit();
            Engine.Run(600);
            Assert.Equal(fix ? new Vector2Int(11, 8) : new Vector2Int(10, 8), (Vector2Int)sentinel.GetHead());
        }
        // still hemmed in, and then with no program left to chase, the unit picks its own head
        var game = Game.Get<BoardGame>();
        // The board comes from the second pass (toggle off), so the Sentinel is still at (10,8).
        var trapped = game.GetUnitAt(10, 8);
        // First with the Seeker present, then after removing it: moves are refilled each time, and
        // the coroutine gets 60 frames to report its choice through the callback, which is its own
        // head both times.
        foreach (var last in new[] { false, true }) {
            if (last) game.RemoveUnitFromBoardGame(game.GetUnitAt(3, 5));
            trapped.movesRemaining = trapped.stats.speed;
            Link picked = null;
            game.StartCoroutine(trapped.PickGLPath(l => picked = l));
            Engine.Run(60);
            Assert.Equal(new Vector2Int(10, 8), (Vector2Int)picked);
        }
        Game.NoExceptions();
    }

    [Fact]
    public void AStarGoesAroundWallsAndFindsNothingWhenTheGoalIsClosedIn() {
        var board = StartMatch();
        var seeker = board.GetActiveUnit();
        // On the open board it is 3 steps from (6,5) to (3,5). A wall on column 4, rows 4 to 6,
        // forces a 7-step detour such as (5,5), (5,6), (5,7), (4,7), (3,7), (3,6), (3,5), so Count
        // is the number of steps.
        Assert.Equal(3, seeker.AStar(new Vector2Int(6, 5), new Vector2Int(3, 5)).Count);
        foreach (var y in new[] { 4, 5, 6 }) board.GetTileAt(4, y).SetTerrain(TerrainType.nothing);
        Assert.Equal(7, seeker.AStar(new Vector2Int(6, 5), new Vector2Int(3, 5)).Count);
        foreach (var (x, y) in new[] { (5, 5), (7, 5), (6, 4), (6, 6) }) board.GetTileAt(x, y).SetTerrain(TerrainType.nothing);
        // With all four neighbours of (6,5) removed there is no path, and the result is null
        // rather than an empty list.
        Assert.Null(seeker.AStar(new Vector2Int(6, 5), new Vector2Int(3, 5)));
    }

    [Fact]
    public void VictoryBeatsTheNodeAndReturnsToTheMapWithItsPopup() {
        var board = StartMatch();
        // After 30 frames of victory, level1 is Beaten and level2 Available. The 500 reward is
        // credited, the map is shown with the level info popup, and the save is written.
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
        // The Guard Pup at (4,5) is in range 1 of the Seeker at (3,5); action 0 is armed, the
        // enemy clicked, and 120 frames let the attack finish.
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
