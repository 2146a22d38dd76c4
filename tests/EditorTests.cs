using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class EditorTests {
    [Fact]
    public void DevModeShowsTheEditorAndStopsTheArrows() {
        Game.Load(Scenes.Board);
        var editor = Game.Get<InGameEditor>();
        Assert.False(Game.Field<GameObject>(editor, "_lineVert").activeSelf);
        editor.OnClickToggleDevMode(true);
        Assert.True(Game.Get<BoardGame>().editorMode);
        Assert.True(Game.Get<TopLevelGameManager>().IsDevModeEnabled());
        Assert.True(Game.Field<GameObject>(editor, "_devModeCanvas").activeSelf);
        Assert.True(Game.Field<NetMapNodeScript>(Game.Get<NetMapManager>(), "_MasterShop").gameObject.activeSelf);
        editor.OnClickSwitchMapViewButton();
        Assert.False(Game.Get<TopLevelGameManager>().IsMapView());
        Game.Field<GameObject>(editor, "_toggleGridLines").GetComponent<UnityEngine.UI.Toggle>().isOn = true;
        editor.OnClickToggleDevMode(true);
        var music = Game.Field<AudioSource>(Game.Get<SoundManager>(), "_musicSource");
        Assert.Same(Game.Get<SoundManager>().levelEditorMusic, music.clip);
        Assert.True(Game.Field<GameObject>(editor, "_lineVert").activeSelf);
        Assert.Equal(new Vector3(7.5f, 6f, 2f), Game.Field<GameObject>(editor, "_lineVert").transform.position);
        editor.OnClickToggleGearIcon();
        Assert.True(Game.Field<GameObject>(editor, "_gearMenu").activeSelf);
        var backdrop = Game.Field<SpriteRenderer>(editor, "_backdrop");
        editor.OnClickChangeBackdrop();
        Assert.Same(editor.Companies[1].backDrop, backdrop.sprite);
        editor.OnClickToggleDevMode(false);
        Assert.Same(Game.Get<SoundManager>().battle1, music.clip);
        Assert.False(Game.Field<GameObject>(editor, "_lineVert").activeSelf);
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
        var board = Game.Get<BoardGame>();
        board.GetTileAt(1, 1).SetTerrain(TerrainType.impassable);
        board.GetTileAt(2, 2).SetDecorative(5);
        board.GetAllCredits()[new Vector2Int(6, 6)] = 777;
        board.GetUnitAt(12, 4).AddTailAt(12, 5);
        editor.GetLevelNameInput().text = "mine";
        editor.OnClickSaveLevelWithName();
        Assert.True(File.Exists(Path.Combine(Game.DataDir, "mine.json")));
        Assert.Contains("mine.json", Game.Get<LevelReader>().GetAllFilenames());
        board.GenerateNewMap(4, 4);
        Assert.Equal(6, board.getWidth());
        editor.GetLevelNameInput().text = "";
        // a security level past 4 keeps the saved credit values
        Game.Get<NetMapManager>().GetNodeByName("mine").securityLevel = 9;
        Game.Get<LevelReader>().LoadLevelFromFileName("mine");
        Engine.Run(60);
        Assert.Equal(16, board.getWidth());
        Assert.Equal("mine", editor.GetLevelNameInput().text);
        Assert.Equal(TerrainType.impassable, board.GetTileAt(1, 1).terrain);
        Assert.Equal(5, board.GetTileAt(2, 2).decorativeIndex);
        Assert.Equal(777, board.GetAllCredits()[new Vector2Int(6, 6)]);
        Assert.Equal(board._creditSO, board.GetBoardItemAt(6, 6));
        Assert.Equal(2, board.getAllUnitsAsList().Count);
        Assert.Equal(2, board.GetUnitAt(12, 5).size);
        Assert.Same(board.GetUnitAt(12, 4), board.GetUnitAt(12, 5));
        Assert.Equal(2, board.GetLevelUploadSpots().Length);
        Game.NoExceptions();
    }
}

public class PaintRuleTests {
    static BoardGame board;

    static InGameEditor Paint() {
        Game.Load(Scenes.Board);
        Game.PlayNode("level1");
        board = Game.Get<BoardGame>();
        var editor = Game.Get<InGameEditor>();
        editor.OnClickToggleDevMode(true);
        editor.OnClickToggleTerrainMode();
        return editor;
    }

    static void Drag(int x, int y) => board.GetTileAt(x, y).gameObject.SendMessage("OnMouseEnter");

    [Fact]
    public void AltOnlyClearsShiftOnlyFillsAndUnitsAreRefused() {
        Paint();
        board.GetTileAt(5, 6).SetTerrain(TerrainType.nothing);
        Input.SetKey(KeyCode.LeftAlt, true);
        Input.SetMouseButton(0, true);
        Game.Click(5, 6);
        Assert.Equal(TerrainType.nothing, board.GetTileAt(5, 6).terrain);
        Drag(6, 6);
        Assert.Equal(TerrainType.nothing, board.GetTileAt(6, 6).terrain);
        Input.SetKey(KeyCode.LeftAlt, false);
        Input.SetKey(KeyCode.LeftShift, true);
        Drag(5, 6);
        Assert.Equal(TerrainType.open, board.GetTileAt(5, 6).terrain);
        Game.Click(5, 7);
        Assert.Equal(TerrainType.open, board.GetTileAt(5, 7).terrain);
        Input.SetKey(KeyCode.LeftShift, false);
        // a plain stroke that began by filling never clears
        board.GetTileAt(5, 8).SetTerrain(TerrainType.nothing);
        Game.Click(5, 8);
        Drag(5, 7);
        Assert.Equal(TerrainType.open, board.GetTileAt(5, 7).terrain);
        // a unit's tile is kept, by a click (with a sound) and by a drag
        var sounds = Game.Field<AudioSource>(Game.Get<SoundManager>(), "_soundSource").played;
        Game.Click(12, 4);
        Assert.Same(Game.Get<SoundManager>().rattleshort, sounds.Last());
        Drag(12, 4);
        Assert.Equal(TerrainType.open, board.GetTileAt(12, 4).terrain);
        Input.SetMouseButton(0, false);
        Game.NoExceptions();
    }

    [Fact]
    public void PoolsPlaceUnitsItemsAndDecorativeTiles() {
        var editor = Paint();
        editor.OnClickToggleTerrainMode();
        var unitPool = Object.FindObjectOfType<LoadResourceIntoContent>().GetComponentsInChildren<BaseUnitImageScrollViewScript>();
        var units = unitPool.Select(e => e.baseUnitSO).ToList();
        Assert.Equal(units.OrderBy(u => u.tier).ThenBy(u => u.name, System.StringComparer.Ordinal), units);
        unitPool.First(e => e.baseUnitSO.name == "Sentinel").OnClickUnitSelected();
        Game.Field<UnityEngine.UI.Toggle>(editor, "_factionToggle").isOn = true;
        Game.Click(7, 7);
        Assert.Equal(1, board.GetUnitAt(7, 7).faction);

        var itemPool = Object.FindObjectOfType<BoardItemEditorScrollViewScript>().GetComponentsInChildren<ItemSelectorScrollViewScript>();
        var items = StaticInstance<ResourceManager>.Instance.getAllBoardItems();
        void Pick(string name) => itemPool[items.FindIndex(i => i.name == name)].OnClickUnitSelected();
        Pick("Credit");
        Game.Click(8, 7);
        Assert.Equal(board._creditSO, board.GetBoardItemAt(8, 7));
        Pick("Erase");
        Game.Click(8, 7);
        Assert.Null(board.GetBoardItemAt(8, 7));
        Pick("Impassable");
        Game.Click(8, 7);
        Assert.Equal(TerrainType.impassable, board.GetTileAt(8, 7).terrain);

        Object.FindObjectOfType<DecorativeTilesScrollView>().GetComponentsInChildren<ItemSelectorScrollViewScript>()[3].OnClickUnitSelected();
        Input.SetMouseButton(0, true);
        Game.Click(9, 7);
        Drag(9, 8);
        board.GetTileAt(9, 9).SetTerrain(TerrainType.nothing);
        Drag(9, 9);
        Input.SetMouseButton(0, false);
        Assert.Equal(3, board.GetTileAt(9, 7).decorativeIndex);
        Assert.Equal(3, board.GetTileAt(9, 8).decorativeIndex);
        Assert.NotEqual(3, board.GetTileAt(9, 9).decorativeIndex);
        Game.NoExceptions();
    }
}

public class LevelFileTests {
    [Fact]
    public void TheDropdownListsTheLevelAssetsAndLoadsTheChosenOne() {
        Game.Load(Scenes.Board);
        var levels = Object.FindObjectOfType<LoadLevelNamesIntoContent>();
        var dropdown = levels.GetComponentInChildren<TMPro.TMP_Dropdown>();
        Assert.Equal(new[] { "DisarrayHQ", "level1", "level2" }, dropdown.options.Select(o => o.text).OrderBy(n => n, System.StringComparer.Ordinal));
        dropdown.value = dropdown.options.FindIndex(o => o.text == "level2");
        Assert.Equal("level2", Game.Get<InGameEditor>().GetLevelNameInput().text);
        levels.GetComponentInChildren<UnityEngine.UI.Button>().onClick.Invoke();
        Engine.Run(60);
        Assert.True(Game.Get<BoardGame>().GetBoardItemCount(Game.Get<BoardGame>()._dataObjectiveSO) > 0);
        Game.NoExceptions();
    }

    [Fact]
    public void EmptyNamesAreRefusedAndASelectedNodeGetsACampaignCopy() {
        Game.Load(Scenes.Board);
        var editor = Game.Get<InGameEditor>();
        Game.Get<BoardGame>().GenerateNewMap(4, 4);
        foreach (var name in new[] { "", "null", "fresh" }) {
            editor.GetLevelNameInput().text = name;
            editor.OnClickSaveLevelWithName();
        }
        Assert.Equal(new[] { "fresh.json" }, Directory.GetFiles(Game.DataDir, "*.json").Select(Path.GetFileName));
        Game.PlayNode("level1");
        editor.GetLevelNameInput().text = "mine";
        editor.OnClickSaveLevelWithName();
        Assert.Equal("mine", Game.Get<NetMapManager>().GetNodeByName("mine").levelName);
        // a level saved as default is on the board at the next start
        editor.GetLevelNameInput().text = "default";
        editor.OnClickSaveLevelWithName();
        Engine.LoadSceneNow(Scenes.Board);
        Engine.Run(2);
        Assert.Equal(2, Game.Get<BoardGame>().getAllUnitsAsList().Count);
        Assert.True(File.Exists(Path.Combine(Game.DataDir, "Campaigns", Game.Get<NetMapManager>().campaignExportName, "Levels", "mine.json")));
    }
}

public class NewMapTests {
    [Fact]
    public void GeneratedBoardsHaveAnEmptyBorderOrACentredClassicArea() {
        Game.Load(Scenes.Board);
        Game.PlayNode("level1");
        var board = Game.Get<BoardGame>();
        var ui = Object.FindObjectOfType<GenerateMapUIScript>();
        ui.OnClickGenerateMap();
        Assert.Equal((16, 13), (board.getWidth(), board.getHeight()));
        board.SpawnBoardItemAt(board._creditSO, 6, 6);
        Assert.False(board.GetAllCredits().ContainsKey(new Vector2Int(6, 6)));
        Assert.Equal(TerrainType.nothing, board.GetTileAt(15, 12).terrain);
        Assert.Equal(TerrainType.open, board.GetTileAt(14, 11).terrain);
        Game.Field<GameObject>(ui, "_inputX").GetComponent<TMPro.TMP_InputField>().text = "x";
        Game.Field<GameObject>(ui, "_inputY").GetComponent<TMPro.TMP_InputField>().text = "4";
        ui.OnClickGenerateMap();
        Assert.Equal(16, board.getWidth());
        board.GenerateNewMap1613(10, 5);
        Assert.Equal(16 * 13 - 50, board.getTilesAsList().Count(t => t.terrain == TerrainType.nothing));
        Assert.Equal(TerrainType.open, board.GetTileAt(3, 4).terrain);
        Assert.Equal(TerrainType.nothing, board.GetTileAt(2, 4).terrain);
        board.GenerateNewMap1613(17, 5);
        Assert.Equal(TerrainType.nothing, board.GetTileAt(2, 4).terrain);
        Game.NoExceptions();
    }

    [Fact]
    public void TheMapGeneratorMakesIslandsWithUploadSpotsAndEnemies() {
        Game.Load(Scenes.Board);
        var board = Game.Get<BoardGame>();
        Random.InitState(7);
        Object.FindObjectOfType<MapGenerator>().OnClickGenerate();
        Assert.True(board.GetBoardItemCount(board._uploadSpotSO) > 0);
        Assert.NotEmpty(board.getAllUnitsAsList());
        Assert.All(board.getAllUnitsAsList(), u => Assert.Equal(1, u.faction));
        Assert.All(board.getAllUnitsAsList(), u => Assert.True(board.GetTileAt(u.GetHead().x, u.GetHead().y).IsOpenTerrain()));
        Assert.All(board.getTilesAsList().Where(t => t.x == 0), t => Assert.Equal(TerrainType.nothing, t.terrain));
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

    [Fact]
    public void TakeControlStepsAUnitPerClickAndTheMenuDeletesTailsAndRemoves() {
        Game.Load(Scenes.Board);
        Game.PlayNode("level1");
        var editor = Game.Get<InGameEditor>();
        editor.OnClickToggleDevMode(true);
        var board = Game.Get<BoardGame>();
        var pup = board.GetUnitAt(12, 4);
        editor.OnClickRightMouseTileAt(12, 4);
        Assert.False(Game.Field<GameObject>(editor, "_rightClickDeleteTail").activeSelf);
        editor.OnClickTakeControl();
        pup.movesRemaining = 0;
        foreach (var y in new[] { 5, 6, 7 }) Game.Click(12, y);
        Assert.Equal(new Vector2Int(12, 7), (Vector2Int)pup.GetHead());
        Assert.Equal(2, pup.size);
        editor.OnClickRightMouseTileAt(12, 7);
        Assert.True(Game.Field<GameObject>(editor, "_rightClickDeleteTail").activeSelf);
        editor.OnClickDeleteTailButton();
        Assert.Equal(1, pup.size);
        editor.OnClickRemoveContextMenu();
        Assert.Null(board.GetUnitAt(12, 7));
        editor.OnClickRightMouseTileAt(6, 6);
        editor.OnClickRemoveContextMenu();
        Assert.Null(board.GetBoardItemAt(6, 6));
        Game.NoExceptions();
    }
}
