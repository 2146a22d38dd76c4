using System.IO;
using UnityEngine;
using Xunit;

public class EditorTests {
    [Fact]
    public void DevModeShowsTheEditorAndStopsTheArrows() {
        Game.Load(Scenes.Board);
        var editor = Game.Get<InGameEditor>();
        editor.OnClickToggleDevMode(true);
        Assert.True(Game.Get<BoardGame>().editorMode);
        Assert.True(Game.Get<TopLevelGameManager>().IsDevModeEnabled());
        Assert.True(Game.Field<GameObject>(editor, "_devModeCanvas").activeSelf);
        Game.NoExceptions();
    }

    [Fact]
    public void PaintStrokeClearsThenDragContinuesClearing() {
        Game.Load(Scenes.Board);
        Game.Get<InGameEditor>().OnClickToggleDevMode(true);
        Game.Get<InGameEditor>().OnClickToggleTerrainMode();
        var board = Game.Get<BoardGame>();
        Input.SetMouseButton(0, true);
        Game.Click(5, 5);
        Assert.Equal(TerrainType.nothing, board.GetTileAt(5, 5).terrain);
        board.GetTileAt(6, 5).gameObject.SendMessage("OnMouseEnter");
        Assert.Equal(TerrainType.nothing, board.GetTileAt(6, 5).terrain);
        Input.SetMouseButton(0, false);
        Engine.Step();
        Input.SetMouseButton(1, true);
        Engine.Step();
        Input.SetMouseButton(1, false);
        Assert.Equal(EditInteraction.None, Game.Get<InGameEditor>().currentInteraction);
        Game.NoExceptions();
    }

    [Fact]
    public void SavedLevelLoadsBack() {
        Game.Load(Scenes.Board);
        Game.PlayNode("level1");
        var editor = Game.Get<InGameEditor>();
        editor.GetLevelNameInput().text = "mine";
        editor.OnClickSaveLevelWithName();
        Assert.True(File.Exists(Path.Combine(Game.DataDir, "mine.json")));
        var board = Game.Get<BoardGame>();
        board.GenerateNewMap(4, 4);
        Assert.Equal(6, board.getWidth());
        Game.Get<LevelReader>().LoadLevelFromFileName("mine");
        Engine.Run(60);
        Assert.Equal(16, board.getWidth());
        Assert.Equal(2, board.getAllUnitsAsList().Count);
        Assert.Equal(2, board.GetLevelUploadSpots().Length);
        Game.NoExceptions();
    }
}
