using UnityEngine;
using Xunit;

/// <summary>Each unit class's own rule: the unit is uploaded at (3,5), acts on (4,5) and the board reports the result.</summary>
public class UnitTests {
    static BoardGame board;

    /// <summary>Uploads the unit, puts the target beside it, begins the match and arms the action.</summary>
    static BaseUnit Arm(string unitName, string targetName = null, int targetFaction = 1, int action = 0) {
        Game.Load(Scenes.Board);
        Game.PlayNode("level1");
        board = Game.Get<BoardGame>();
        board.TryPlaceProgramAtUploadSpot(3, 5, StaticInstance<ResourceManager>.Instance.getUnit(unitName), out _);
        if (targetName != null) board.SpawnUnitAt(targetFaction, targetFaction, targetName, 4, 5);
        board.BeginMatch();
        Engine.Run(2);
        board.setActiveUnitToActionMode(action);
        return board.GetUnitAt(3, 5);
    }

    static BaseUnit Act(string unitName, string targetName = null, int targetFaction = 1, int action = 0) {
        Arm(unitName, targetName, targetFaction, action);
        Game.Click(4, 5);
        Engine.Run(150);
        Game.NoExceptions();
        return board.GetUnitAt(4, 5);
    }

    [Fact]
    public void BitmanZeroesOpenTerrain() {
        Act("Bitman");
        Assert.Equal(TerrainType.nothing, board.GetTileAt(4, 5).terrain);
    }

    [Fact]
    public void DarkBitmanCorruptsAnEmptyTileAndGainsStrength() {
        Act("DarkBitman");
        Assert.Equal(TerrainType.impassable, board.GetTileAt(4, 5).terrain);
        Assert.Equal(2, board.GetUnitAt(3, 5).stats.damage);
    }

    [Fact]
    public void KamikazeeKillsTheTargetAndItself() {
        var bomb = Arm("BuzzBomb", "Sentinel", action: 1);
        Assert.Equal("Kamikazee", bomb.GetActionDisplayName(1));
        var target = board.GetUnitAt(4, 5);
        Game.Click(4, 5);
        Engine.Run(150);
        Assert.True(target.isDead);
        Assert.True(bomb.isDead);
        Assert.Equal(phase.MatchEndedDefeat, board.currentPhase);
    }

    [Fact]
    public void LogicBombErasesItselfAfterAHit() {
        var bomb = Arm("LogicBomb", "Sentinel");
        Game.Click(4, 5);
        Engine.Run(150);
        Assert.True(bomb.isDead);
    }

    [Fact]
    public void ClogGuruIceAndDesertBugSlowTheEnemy() {
        Assert.Equal(0, Act("Clog", "Sentinel").stats.speed);
        Assert.Equal(0, Act("Guru", "Sentinel", action: 1).stats.speed);
        Arm("DesertBug", "Sentinel");
        var target = board.GetUnitAt(4, 5);
        Game.Click(4, 5);
        Engine.Run(150);
        Assert.True(target.isDead);
        Assert.Equal(0, target.stats.speed);
    }

    [Fact]
    public void AlliesAreBuffedByDoctorTurboAndSquire() {
        Assert.Equal(4, Act("DataDoctorPro", "Seeker", 0).stats.maxSize);
        Assert.Equal(4, Act("Turbo", "Seeker", 0).stats.speed);
        Assert.Equal(2, Act("Squire", "Seeker", 0).stats.range);
        Assert.True(board.GetUnitAt(4, 5) != null && board.GetUnitAt(3, 5) == null);
    }

    [Fact]
    public void SovereignGetsEveryBuffDoubled() {
        Assert.Equal(3, Act("Turbo", "Sovereign", 0).stats.speed);
    }

    [Fact]
    public void VampyrGainsTheSizeItRemoved() {
        Act("Vampyr", "Sentinel");
        Assert.Equal(4, board.GetUnitAt(3, 5).stats.maxSize);
        Assert.Null(board.GetUnitAt(4, 5));
    }

    [Fact]
    public void ZinwipHalvesTheTarget() {
        Arm("ZinWip", "Sentinel");
        var target = board.GetUnitAt(4, 5);
        target.AddTailAt(5, 5);
        target.AddTailAt(6, 5);
        Game.Click(4, 5);
        Engine.Run(150);
        Assert.Equal(2, target.size);
    }

    [Fact]
    public void HackPicksItsBigAttackOnlyAtItsMinimumSize() {
        var hack = Arm("Hack", "Sentinel");
        Assert.Equal("Dice (3)", hack.GetActionDisplayName(1));
        Assert.False(hack.CanDoAction(1));
        Assert.Equal(0, hack.SetPreferedAction());
        Game.Click(4, 5);
        Engine.Run(150);
        Assert.Null(board.GetUnitAt(4, 5));
    }

    [Fact]
    public void FaeryShowsItsWandWhileUploadingAndOneAbilityPerRound() {
        Game.Load(Scenes.Board);
        Game.PlayNode("level1");
        board = Game.Get<BoardGame>();
        var so = StaticInstance<ResourceManager>.Instance.getUnit("Faery");
        // the roster's unit info describes a temporary unit
        Assert.Equal("Magic Wand", UnitFactory.CreateUnit(0, 0, so).GetActionDisplayName(0));
        board.TryPlaceProgramAtUploadSpot(3, 5, so, out _);
        var faery = board.GetUnitAt(3, 5);
        board.BeginMatch();
        var name = faery.GetActionDisplayName(0);
        Assert.Contains(name, new[] { "Zap", "Clog", "Grow" });
        Assert.Equal(name, faery.GetActionDisplayName(0));
    }

    [Fact]
    public void MultiAbilitiesRunThroughTheirActionDefinitions() {
        // GrowSO: one sector added to the ally
        Assert.Equal(2, Act("Medic", "Seeker", 0).size);
        // SurgerySO
        Assert.Equal(4, Act("Medic", "Seeker", 0, action: 1).stats.maxSize);
        // RushSO: two extra moves this turn
        Assert.Equal(5, Act("Dasher", "Seeker", 0).movesRemaining);
        // TurboSO
        Assert.Equal(4, Act("Dasher", "Seeker", 0, action: 1).stats.speed);
        // ClogSO's Hang sets the rate to its damage
        Assert.Equal(2, Act("Slingshot", "Sentinel", action: 1).stats.speed);
        // past the ability list, the default attack
        var slingshot = Arm("Slingshot");
        Assert.Equal((slingshot.GetDefaultActionDef(), "Deletes 2 sectors from target"), (slingshot.GetActionDef(2), slingshot.GetActionText(2)));
    }
}
