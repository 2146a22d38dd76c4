/*
 * xUnit tests that load game scenes, drive the engine step by step and check what widgets,
 * backdrop animations, effects, sample scripts and utilities produce. Most tests start with
 * Game.Load, change components found in the scene, then call Engine.Run or Engine.Step and assert
 * on transforms, colours, texts or files. Private fields are set through Scenes.Set or read
 * through Game.Field, and file pickers are stubbed through StandaloneFileBrowser.NextChosenPath.
 * Many tests end with Game.NoExceptions. SampleTests reuses WidgetTests.Type, so that helper is
 * internal and static.
 */
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

public class WidgetTests {
    /// <summary>
    /// Simulates typing into a TMP input field: text and caret start empty at 0 and both pass by
    /// ref, so the validator can rewrite them. A returned character is appended only when the
    /// validator moved pos past the end of text without writing it there itself. This way,
    /// validators that insert characters or formatting into text are not doubled, and a '\0' return
    /// drops the keystroke.
    /// </summary>
    internal static string Type(TMP_InputValidator validator, string typed) {
        string text = "";
        int pos = 0;
        foreach (char ch in typed) {
            char accepted = validator.Validate(ref text, ref pos, ch);
            if (accepted != '\0' && text.Length < pos) text += accepted;
        }
        return text;
    }

    [Fact]
    public void PhoneValidatorFormatsTypedDigits() {
        // Ten digits fill the whole pattern, while three digits already bring the closing bracket
        // and space after the area code.
        Assert.Equal("(123) 456-7890", Type(ScriptableObject.CreateInstance<TMP_PhoneNumberValidator>(), "1234567890"));
        Assert.Equal("(123) ", Type(ScriptableObject.CreateInstance<TMP_PhoneNumberValidator>(), "123"));
    }

    [Fact]
    public void ScramblerTurnsOneTextIntoAnotherOverTime() {
        Game.Load(Scenes.Board);
        string shown = "abc";
        // The callback receives each intermediate string, and shown holds the latest. After 30
        // steps the one-second scramble is still running, and after 90 it has landed on the
        // target. The second call checks that a shorter target is also reached.
        Game.Get<BoardGame>().Scramble("abc", "hello world", 1f, s => shown = s);
        Engine.Run(30);
        Assert.NotEqual("hello world", shown);
        Engine.Run(60);
        Assert.Equal("hello world", shown);
        Game.Get<BoardGame>().Scramble("hello world", "hi", 0.5f, s => shown = s);
        Engine.Run(60);
        Assert.Equal("hi", shown);
    }

    [Fact]
    public void SaveTextureToFileWritesAScaledPngAndRefusesOtherTextures() {
        Game.Load(Scenes.Board);
        var tex = new Texture2D(4, 4);
        tex.SetPixel(0, 0, Color.red);
        string path = Path.Combine(Game.DataDir, "shot");
        bool? ok = null;
        // The 4x4 texture is scaled to 2x2. With asynchronous off, the done callback has fired by
        // the time the call returns, so ok can be checked at once.
        G3Utils.SaveTextureToFile(tex, path, 2, 2, SaveTextureFileFormat.PNG, asynchronous: false, done: b => ok = b);
        Assert.True(ok);
        // The file name gets the format as an upper-case extension.
        var bytes = File.ReadAllBytes(path + ".PNG");
        // Checks the first four bytes of the standard PNG signature.
        Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, bytes[..4]);
        ok = null;
        // A plain Texture rather than a Texture2D makes the callback report false, and no file is
        // written.
        G3Utils.SaveTextureToFile(new Texture(), path + "2", 2, 2, done: b => ok = b);
        Assert.False(ok);
        Assert.False(File.Exists(path + "2.PNG"));
    }

    [Fact]
    public void AlertPopupShowsItsMessageThenRemovesItself() {
        Game.Load(Scenes.Board);
        Game.Get<TopLevelGameManager>().StartAppearPopup(100, 200, "title", "hello", 1f);
        var popup = Object.FindObjectOfType<AlertPopupScript>();
        Assert.Equal("hello", popup.message.text);
        // The popup keeps the given x and y, with z set to 1.
        Assert.Equal(new Vector3(100, 200, 1), popup.transform.position);
        Engine.Run(70);
        // Unity's overloaded == reports a destroyed object as null, so this shows the popup
        // removed itself within 70 steps.
        Assert.True(popup == null);
        Game.NoExceptions();
    }
}

public class BackdropTests {
    /// <summary>
    /// Loads the board, takes the first T in the scene (inactive objects included) and activates
    /// its parent so that the backdrop runs. It throws if the scene has no T.
    /// </summary>
    static T Backdrop<T>() where T : Component {
        Game.Load(Scenes.Board);
        var backdrop = Object.FindObjectsOfType<T>(true)[0];
        backdrop.transform.parent.gameObject.SetActive(true);
        return backdrop;
    }

    [Fact]
    public void TheTextWallFillsItsGridAndRevealsItRowByRow() {
        var ped = Backdrop<PEDAnim>();
        var wall = ped.GetComponentInChildren<PEDTextWallScript>();
        wall.numCols = 5;
        wall.columnTypes = new[] { PEDTextColType.dates, PEDTextColType.dollars, PEDTextColType.numbers, PEDTextColType.mixed, PEDTextColType.words };
        wall.RegenerateGrid();
        var cells = wall.GetComponentsInChildren<PEDElemScript>(true);
        // 5 columns times 6 rows gives 30 cells.
        Assert.Equal(5 * 6, cells.Length);
        // rowCols is indexed column first. Column 4, row 5 sits at x = 10*4 and y = 2*5, which is
        // a spacing of 10 per column and 2 per row.
        Assert.Equal(new Vector3(10 * 4, 2 * 5, 0), wall.rowCols[4][5].transform.localPosition);
        // Column 1 was given the dollars type, so its cells start with "$". Column 4 holds words,
        // checked against its two allowed strings below.
        Assert.StartsWith("$", wall.rowCols[1][2].GetComponent<PEDElemScript>().text.text);
        Assert.Contains(wall.rowCols[4][0].GetComponent<PEDElemScript>().text.text, new[] { "Access Denied", "Access is Restricted" });
        // Every cell whose text is empty or hidden shows its dash instead.
        Assert.All(cells.Where(c => c.text.text == "" || !c.text.gameObject.activeSelf), c => Assert.True(c.dash.gameObject.activeSelf));
        Assert.All(cells, c => Assert.Equal(Color.cyan, c.text.color));
        // The first cell's outline state serves as the reference, so this assumes all cells start
        // alike. ToggleLines must then flip every one.
        var outline = cells[0].outline.gameObject.activeSelf;
        wall.ToggleLines();
        Assert.All(cells, c => Assert.Equal(!outline, c.outline.gameObject.activeSelf));

        var camStart = ped.cam.transform.localPosition;
        ped.DoAnimCam();
        // DoAnimCam snaps the camera to startTEasy and hides every cell. Then it brings the camera
        // back to where it was and shows the rows again.
        Assert.Equal(ped.startTEasy.localPosition, ped.cam.transform.localPosition);
        Assert.All(cells, c => Assert.False(c.gameObject.activeSelf));
        // the slowest rate, 6 rows at 1.2 to 3.5, takes about 4 seconds
        Engine.Run(300);
        Assert.Equal(camStart, ped.cam.transform.localPosition);
        Assert.All(cells, c => Assert.True(c.gameObject.activeSelf));
        // DoAnim switches on about a third of the walls each call, flickering
        wall.gameObject.SetActive(false);
        // A fixed seed makes the 20 random DoAnim calls repeatable, so the wall is sure to end up
        // active.
        Random.InitState(1);
        for (int i = 0; i < 20; i++) ped.DoAnim();
        Engine.Run(120);
        Assert.True(wall.gameObject.activeSelf);
        Game.NoExceptions();
    }

    [Fact]
    public void TheMonkeyBlocksAndThePharmhausHexesComeBackIn() {
        var monkey = Backdrop<LuckyMonkeyAnimScript>();
        // One step lets the sprite settle before its starting yaw is read.
        Engine.Step();
        var sprite = monkey.GetComponentInChildren<LuckyMonkeySpriteScript>().transform;
        float yaw = sprite.localEulerAngles.y;
        monkey.OnBegin();
        var blocks = monkey.GetComponentsInChildren<MeshRenderer>(true);
        // OnBegin hides every block, inactive ones included in the search.
        Assert.All(blocks, b => Assert.False(b.gameObject.activeSelf));
        Engine.Run(5);
        // the monkey jumps at once, turning between 0 and 90 degrees
        Assert.Equal(90f - yaw, sprite.localEulerAngles.y, 1);
        Engine.Run(55);
        // Fifty-five steps later some blocks are still hidden, and after 70 more all are back.
        Assert.Contains(blocks, b => !b.gameObject.activeSelf);
        Engine.Run(70);
        Assert.All(blocks, b => Assert.True(b.gameObject.activeSelf));

        var pharm = Object.FindObjectsOfType<PharmhausAnim>(true)[0];
        pharm.gameObject.SetActive(true);
        pharm.RunAnimation();
        var hexes = pharm.GetComponentInChildren<HexGrid>().hexes;
        // The pharmhaus grid builds nine hexes.
        Assert.Equal(9, hexes.Count);
        Engine.Step();
        // One step in, the hexes start below full size and the Petri dish starts above 3x scale.
        // After 120 steps both have eased to unit scale.
        Assert.True(hexes[0].transform.localScale.x < 1);
        Assert.True(pharm.GetComponentInChildren<Petri>().transform.localScale.x > 3);
        Engine.Run(120);
        Assert.All(hexes, h => Assert.Equal(Vector3.one, h.transform.localScale));
        Assert.Equal(Vector3.one, pharm.GetComponentInChildren<Petri>().transform.localScale);
        var grid = pharm.GetComponentInChildren<HexGrid>();
        grid.SetColor(Color.red);
        // Colouring the grid recolours every Shapes.Line under it, and a single Hex3Script colours
        // its own polygon.
        Assert.All(grid.GetComponentsInChildren<Shapes.Line>(), l => Assert.Equal(Color.red, l.Color));
        grid.GetComponentInChildren<Hex3Script>().SetColor(Color.blue);
        Assert.Equal(Color.blue, grid.GetComponentInChildren<Hex3Script>().GetComponentInChildren<Shapes.RegularPolygon>().Color);
        grid.DestroyAll();
        // DestroyAll leaves no polygons, counting inactive ones too.
        Assert.Empty(grid.GetComponentsInChildren<Shapes.RegularPolygon>(true));
        Game.NoExceptions();
    }
}

public class EffectTests {
    [Fact]
    public void TheMenusLoadingTextGrowsAndItsImageShimmers() {
        Game.Load(Scenes.Menu);
        var modal = Game.Get<NightfallHD.NightfallMenuManager>().loadingModal;
        modal.SetActive(true);
        var text = modal.GetComponentInChildren<TMP_Text>();
        Engine.Step();
        // After one step the loading text is still the bare word. After 130 it has grown by
        // exactly two lowercase letters.
        Assert.Equal("text", text.text);
        Engine.Run(130);
        Assert.Matches("^text[a-z]{2}$", text.text);
        var image = modal.GetComponentInChildren<UnityEngine.UI.Image>();
        // Sixty per-step samples of the image alpha must stay between 0.2 and 0.6 (with float
        // slack) and swing by more than 0.3.
        var alphas = Enumerable.Range(0, 60).Select(_ => { Engine.Step(); return image.color.a; }).ToList();
        Assert.All(alphas, a => Assert.InRange(a, 0.2f, 0.6f + 1e-4f));
        Assert.True(alphas.Max() - alphas.Min() > 0.3f);
    }

    [Fact]
    public void NumberPopupsGrowWithTheNumberRiseFadeAndGo() {
        Game.Load(Scenes.Board);
        // Builds a bare popup whose message and _gameObject fields are set by hand before Setup,
        // at (100, 100) with a 1.5 duration.
        SpriteTextPopupScript Popup(string number) {
            var go = new GameObject("popup");
            var popup = go.AddComponent<SpriteTextPopupScript>();
            popup.message = go.AddComponent<TextMeshProUGUI>();
            popup._gameObject = go;
            popup.Setup(100, 100, number, 1.5f);
            return popup;
        }
        var small = Popup("4");
        var big = Popup("25");
        // Scale follows the number: "4" gives 1.2 and "25" gives 1.5.
        Assert.Equal(1.2f, small.transform.localScale.x, 3);
        Assert.Equal(1.5f, big.transform.localScale.x, 3);
        Engine.Run(70);
        // After 70 steps the popup has risen 100 units to y = 200 and faded to zero alpha. Thirty
        // steps later it has been destroyed.
        Assert.Equal(200f, small.transform.position.y, 1);
        Assert.Equal(0f, small.message.alpha, 2);
        Engine.Run(30);
        Assert.True(small == null);
        Game.NoExceptions();
    }

    [Fact]
    public void BillboardsFaceTheMapCameraAndTheObliqueCameraResetsWhenDisabled() {
        Game.Load(Scenes.Board);
        var cam = Game.Get<TopLevelGameManager>().camera3D;
        cam.transform.rotation = Quaternion.Euler(30, 0, 0);
        Engine.Step();
        // After one step every billboard copies the map camera's rotation exactly.
        Assert.All(Object.FindObjectsOfType<G3Billboard>(), b => Assert.Equal(cam.transform.rotation, b.transform.rotation));

        var oblique = Object.FindObjectsOfType<ObliqueProjection>(true)[0];
        oblique.transform.root.GetComponentsInChildren<Transform>(true).First(t => t.name == "Backdrops").gameObject.SetActive(true);
        // [0, 2] and [1, 2] are the off-centre terms of the projection matrix. The oblique camera
        // sets 0.5 and 0.3 there, and disabling the component resets the vertical one to 0.
        Assert.Equal(0.3f, oblique.camera.projectionMatrix[1, 2]);
        Assert.Equal(0.5f, oblique.camera.projectionMatrix[0, 2]);
        oblique.enabled = false;
        Assert.Equal(0f, oblique.camera.projectionMatrix[1, 2]);
        // with no camera set, the one beside it is used
        Assert.Equal(0.5f, new GameObject("Oblique").AddComponent<ObliqueProjection>().camera.projectionMatrix[0, 2]);
        Game.NoExceptions();
    }

    [Fact]
    public void UnitsShimmerAndFlashAndThemedEntriesTakeTheTheme() {
        Game.Load(Scenes.Board);
        Game.PlayNode("level1");
        Game.PickFromRoster("Seeker");
        Game.Click(3, 5);
        Game.PickFromRoster("Seeker");
        Game.Click(3, 3);
        var board = Game.Get<BoardGame>();
        board.BeginMatch();
        Engine.Run(2);
        // waiting for a unit to be chosen: the heads shimmer
        Game.Click(8, 8);
        // Game.Field reads the tile's private _unit object to reach the unit's effect scripts.
        var shimmer = Game.Field<GameObject>(board.GetTileAt(3, 3), "_unit").GetComponent<ShimmerScript>();
        Assert.True(shimmer.enabled);
        var alphas = Enumerable.Range(0, 40).Select(_ => { Engine.Step(); return shimmer.spriteRenderer.color.a; }).ToList();
        // An alpha range above 0.5 over 40 steps shows the shimmer is animating.
        Assert.True(alphas.Max() - alphas.Min() > 0.5f);
        // a unit at its full length flashes its tail
        Game.Click(3, 5);
        Game.Click(4, 5);
        Game.Click(4, 6);
        var flashing = Game.Field<GameObject>(board.GetTileAt(3, 5), "_unit").GetComponent<FlashingEffectScript>();
        Assert.True(flashing.enabled);
        alphas = Enumerable.Range(0, 40).Select(_ => { Engine.Step(); return flashing.spriteRenderer.color.a; }).ToList();
        // The flash is a hard on/off: sampled alphas are only ever 0 or 1.
        Assert.Equal(new[] { 0f, 1f }, alphas.Distinct().OrderBy(a => a));

        var theme = ScriptableObject.CreateInstance<ThemeSO>();
        theme.TextColor1 = Color.blue;
        var entry = Object.FindObjectOfType<LoadResourceIntoContent>().GetComponentInChildren<BaseUnitImageScrollViewScript>();
        entry.ApplyTheme(theme);
        // ApplyTheme gives the entry's Themed_Text the theme's TextColor1.
        Assert.Equal(Color.blue, entry.GetComponentInChildren<Themed_Text>().GetComponent<TMP_Text>().color);
        Game.NoExceptions();
    }
}

public class SampleTests {
    [Fact]
    public void DigitsOnlyAndTheDropdownSampleNeedsASelection() {
        // Letters and the dash are dropped, so "1a-2" leaves "12".
        Assert.Equal("12", WidgetTests.Type(ScriptableObject.CreateInstance<TMP_DigitValidator>(), "1a-2"));
        Game.Load(Scenes.Menu);
        var go = new GameObject("DropdownSample");
        var sample = go.AddComponent<DropdownSample>();
        var text = go.AddComponent<TextMeshProUGUI>();
        var plain = new GameObject("a").AddComponent<TMP_Dropdown>();
        var withPlaceholder = new GameObject("b").AddComponent<TMP_Dropdown>();
        foreach (var (f, v) in new (string, object)[] { ("text", text), ("dropdownWithoutPlaceholder", plain), ("dropdownWithPlaceholder", withPlaceholder) })
            Scenes.Set(sample, f, v);
        // A value of -1 on the placeholder dropdown means nothing is chosen, and the click reports
        // an error. The result text lists the plain value first, then the placeholder value.
        withPlaceholder.value = -1;
        sample.OnButtonClick();
        Assert.Equal("Error: Please make a selection", text.text);
        plain.value = 2;
        withPlaceholder.value = 1;
        sample.OnButtonClick();
        Assert.Equal("Selected values:\n2 - 1", text.text);
    }

    [Fact]
    public void FileDialogSamplesReadAndWriteTheChosenFile() {
        Game.Load(Scenes.Menu);
        var file = Path.Combine(Game.DataDir, "in.txt");
        Directory.CreateDirectory(Game.DataDir);
        File.WriteAllText(file, "from disk");
        var open = new GameObject("Open");
        open.AddComponent<UnityEngine.UI.Button>();
        var opener = open.AddComponent<CanvasSampleOpenFileText>();
        opener.output = open.AddComponent<UnityEngine.UI.Text>();
        var save = new GameObject("Save");
        save.AddComponent<UnityEngine.UI.Button>();
        save.AddComponent<CanvasSampleSaveFileText>();
        // One step lets the new components start before their buttons are clicked.
        Engine.Step();
        // NextChosenPath stands in for the user's pick in the file dialog. Null means the dialog
        // is cancelled, and the save then writes nothing.
        SFB.StandaloneFileBrowser.NextChosenPath = file;
        open.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
        Engine.Step();
        Assert.Equal("from disk", opener.output.text);
        var outFile = Path.Combine(Game.DataDir, "out.txt");
        SFB.StandaloneFileBrowser.NextChosenPath = null;
        save.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
        Assert.False(File.Exists(outFile));
        SFB.StandaloneFileBrowser.NextChosenPath = outFile;
        save.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
        Assert.Equal("Example text created by StandaloneFileBrowser", File.ReadAllText(outFile));
        Game.NoExceptions();
    }
}

public class UtilityTests {
    [Fact]
    public void GridMathAndPickN() {
        // |1-4| + |2-0| = 3 + 2 = 5. Pythagorean gives sqrt(3*3 + 4*4) = 5.
        Assert.Equal(5, G3Utils.Manhattan(1, 2, 4, 0));
        Assert.Equal(5f, G3Utils.Pythagorean(0, 0, 3, 4));
        Assert.Equal(4.002f, G3Utils.Heuristic(Vector2Int.zero, new Vector2Int(1, 1), new Vector2Int(4, 2)), 4);
        // Angles run clockwise from up: right is 90, down is 180 and left is -90.
        Assert.Equal(new[] { 0f, 90f, 180f, -90f }, new[] { Vector2Int.up, Vector2Int.right, Vector2Int.down, Vector2Int.left }.Select(G3Utils.GetAngleFromDir));
        // 200 random draws are expected to hit all four cardinal directions.
        Assert.Equal(4, Enumerable.Range(0, 200).Select(_ => G3Utils.GetRandomCardinalDir()).Distinct().Count());
        var list = new System.Collections.Generic.List<int> { 1, 2, 3 };
        // Asking for more items than the list holds returns all three. Asking for two returns two
        // distinct items, and the source list stays unchanged.
        Assert.Equal(new[] { 1, 2, 3 }, G3Utils.PickN(list, 10).OrderBy(i => i));
        Assert.Equal(2, G3Utils.PickN(list, 2).Distinct().Count());
        Assert.Equal(new[] { 1, 2, 3 }, list);
    }

    [Fact]
    public void TransformDataCopiesATransformBack() {
        var a = new GameObject("a").transform;
        a.localPosition = new Vector3(1, 2, 3);
        a.localScale = new Vector3(2, 2, 2);
        // TransformData takes a snapshot of local position and scale, and ApplyTo later restores
        // them.
        var data = new TransformData(a);
        a.localPosition = Vector3.zero;
        a.localScale = Vector3.one;
        data.ApplyTo(a);
        Assert.Equal((new Vector3(1, 2, 3), new Vector3(2, 2, 2)), (a.localPosition, a.localScale));
    }

    [Fact]
    public void UnitColoursComeFromTheHeadTexture() {
        var tex = new Texture2D(5, 5);
        // Only two pixels are set: red at (0, 4) and blue at (3, 0). OnValidate must take
        // mainColor from the red one and secondColor from the blue one.
        tex.SetPixel(0, 4, Color.red);
        tex.SetPixel(3, 0, Color.blue);
        var unit = ScriptableObject.CreateInstance<BaseUnitSO>();
        Scenes.Set(unit, "_headTexture", tex);
        unit.OnValidate();
        Assert.Equal((Color32)Color.red, unit.mainColor);
        Assert.Equal((Color32)Color.blue, unit.secondColor);
    }

    [Fact]
    public void TheFactorysActionAttacksWithTheUnitsOwnStats() {
        Game.Load(Scenes.Board);
        Game.PlayNode("level1");
        var board = Game.Get<BoardGame>();
        board.SpawnUnitAt(1, 1, "Guard Pup", 4, 5);
        Game.PickFromRoster("Seeker");
        Game.Click(3, 5);
        var seeker = board.GetUnitAt(3, 5);
        var action = AbilityFactory.CreateUnit(0, 0, seeker.unitType);
        // -2 is a sentinel distinct from both outcomes, so a missing callback would be noticed.
        int result = -2;
        board.StartCoroutine(action.TryDoActionAnimated(5, 5, seeker, r => result = r));
        Engine.Step();
        // Targeting (5, 5), where no unit stands, reports -1 within one step. Targeting the Guard
        // Pup at (4, 5) reports 1, and the pup is gone after 60 steps.
        Assert.Equal(-1, result);
        board.StartCoroutine(action.TryDoActionAnimated(4, 5, seeker, r => result = r));
        Engine.Run(60);
        Assert.Equal(1, result);
        Assert.Null(board.GetUnitAt(4, 5));
        Game.NoExceptions();
    }
}
