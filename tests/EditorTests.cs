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

public class ContextMenuTests {
    [Fact]
    public void RightClickOnACreditEditsItsValueAndOnAUnitPlacesATail() {
        Game.Load(Scenes.Board);
        Game.PlayNode("level1");
        var editor = Game.Get<InGameEditor>();
        editor.OnClickToggleDevMode(true);
        var board = Game.Get<BoardGame>();
        var tile = board.GetTileAt(6, 6);
        Input.SetMouseButton(1, true);
        tile.gameObject.SendMessage("OnMouseOver");
        Input.SetMouseButton(1, false);
        Engine.Step();
        var input = Game.Field<GameObject>(editor, "_rightClickInput").GetComponent<TMPro.TMP_InputField>();
        Assert.Equal(board.GetAllCredits()[new Vector2Int(6, 6)].ToString(), input.text);
        input.text = "not a number";
        editor.OnChangeRightClickInput(input.text);
        input.text = "777";
        editor.OnChangeRightClickInput(input.text);
        Assert.Equal(777, board.GetAllCredits()[new Vector2Int(6, 6)]);

        editor.OnClickRightMouseTileAt(12, 4);
        editor.OnClickPlaceTailButton();
        Game.Click(12, 6);
        Assert.Equal(1, board.GetUnitAt(12, 4).size);
        Game.Click(12, 5);
        Assert.Equal(2, board.GetUnitAt(12, 4).size);
        Game.NoExceptions();
    }
}
