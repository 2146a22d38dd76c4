/*
 * Drives the in-game level editor: UI button handlers set one current interaction mode, and tile
 * clicks and drags are then routed by that mode to paint terrain, set decorations, spawn units or
 * board items, grow unit tails or step a unit. SetInteractionMode is the only method here that
 * changes the mode. It clears the previous unit selection, drops the terrain toggle outside
 * painting, and turns tile broadcasting on only for the two drag-painting modes. A right-click
 * context menu remembers the tile it was opened on, and its actions all work on that tile.
 * Toggling dev mode shows the canvas, refreshes grid lines and swaps music. Saving writes the
 * level by name and, when a map node is selected, also exports it into a campaign folder.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using System;



public class InGameEditor : Singleton<InGameEditor> {
    [SerializeField] GameObject _devModeCanvas;
    [SerializeField] GameObject _factionInput;
    [SerializeField] Toggle _factionToggle;
    [SerializeField] GameObject _specialSomethingButton;
    [SerializeField] GameObject _contextMenu;
    [SerializeField] GameObject _gearMenu;
    [SerializeField] GameObject _rightClickTakeControl;
    [SerializeField] GameObject _rightClickPlaceTail;
    [SerializeField] GameObject _rightClickDeleteTail;
    [SerializeField] GameObject _rightClickInput;
    [SerializeField] GameObject _internalTools;

    [SerializeField] TMP_InputField _levelNameInput;
    [SerializeField] TMP_InputField _levelDescInput;

    /// <summary>
    /// Decides what ClickTileAt, OnMouseEnterTile and OnClickRightMouse do. Inside this class it is
    /// changed through SetInteractionMode, so highlights, cursor and tile broadcasting change with
    /// it.
    /// </summary>
    public EditInteraction currentInteraction;
    BaseUnitSO selectedBaseUnitSO;
    /// <summary>
    /// The tail tools act on this unit: PlacingTail grows it and OnClickDeleteTailButton shrinks
    /// it.
    /// </summary>
    BaseUnit _selectedBaseUnit; //Selected unit - either selected unit clicked in the board game, or from pool
    BoardItemSO _selectedBoardItemSO;
    /// <summary>
    /// The unit stepped around in AwaitMovement; SetInteractionMode sets it to null for every other
    /// mode.
    /// </summary>
    BaseUnit _selectedActiveUnit;
    int _selectedDecorativeTileIndex;

    [SerializeField] SpriteRenderer _backdrop;
    /// <summary>
    /// Index into Companies; it picks both the backdrop and the company name written into saved
    /// levels.
    /// </summary>
    int _companyIndex = 0;

    /// <summary>
    /// The tile the context menu was opened on; the take-control, tail, credit and remove actions
    /// all read it.
    /// </summary>
    Vector2Int _selectedContextMenuTile;

    /// <summary>
    /// Kept in step with the paint toggle; SetInteractionMode sets it to false whenever the new
    /// mode is not PaintTerrain.
    /// </summary>
    bool _terrainMode = false;
    public List<Sprite> DecorativeTiles;

    [SerializeField] Sprite _paintTerrainCursor;

    [SerializeField] GameObject _lineVert;
    [SerializeField] GameObject _lineHorz;
    [SerializeField] GameObject _toggleGridLines;

    public List<CompanySO> Companies;

    /// <summary>
    /// Set by the last plain click while painting: 0 after a click that opened terrain, -1 after
    /// one that cleared it, so a drag repeats that same action. A decorative click also writes its
    /// index here.
    /// </summary>
    int _lastClicked = 0;

    public void OnClickSpecialSomethingButton() {
        StaticInstance<BoardGame>.Instance.ActiveUnitDebug();
    }

    public void OnViewSwitched() {
        ResetCursor();
        SetInteractionMode(EditInteraction.None);
    }

    // Start is called before the first frame update
    void Start() {
        // The editor starts hidden and idle; only OnClickToggleDevMode shows the canvas again.
        _internalTools.SetActive(false);
        currentInteraction = EditInteraction.None;
        ShowContextMenu(false);
        _devModeCanvas.SetActive(false);
    }

    public void OnClickChangeBackdrop() {
        // Wraps around: with 3 companies the index goes 0, 1, 2, 0, and the backdrop follows each
        // step.
        _companyIndex++;
        if (_companyIndex >= Companies.Count) {
            _companyIndex = 0;
        }
        _backdrop.sprite = GetCompany().backDrop;
    }

    /// <summary>
    /// Companies must be non-empty, because the list is indexed directly. LevelReader also calls
    /// this to get the company name it saves.
    /// </summary>
    public CompanySO GetCompany() {
        return Companies[_companyIndex];
    }

    // Update is called once per frame
    void Update() {

    }


    public void OnClickToggleTerrainMode() {

        // Flips first, then applies. On enters PaintTerrain and sets the paint cursor after
        // SetInteractionMode has reset the cursor; off returns to None with the default cursor.
        _terrainMode = !_terrainMode;
        if (_terrainMode) {
            SetInteractionMode(EditInteraction.PaintTerrain);
            SetCursor(_paintTerrainCursor);
        }
        else {
            SetInteractionMode(EditInteraction.None);
            ResetCursor();
        }    
    }

    public void OnMouseEnterTile(Vector2Int v) {
        // Only the two drag-painting modes react to the mouse entering a tile.
        if (currentInteraction == EditInteraction.PaintTerrain || currentInteraction == EditInteraction.PlacingDecorativeTile) {
            // The button must be held but not pressed this frame, so the first tile of a drag is
            // left to ClickTileAt and only tiles entered afterwards are handled here.
            if (Input.GetMouseButton(0) && !Input.GetMouseButtonDown(0)) // on click and drag
            {
                Tile t = StaticInstance<BoardGame>.Instance.GetTileAt(v);
                
                if (currentInteraction == EditInteraction.PaintTerrain) {
                    // cant write over unit 
                    if (StaticInstance<BoardGame>.Instance.GetUnitAt(v) != null) { return; }

                    // Left Alt drags only erase open terrain to nothing and clear its decoration;
                    // Left Shift drags only fill empty tiles with open terrain.
                    if (Input.GetKey(KeyCode.LeftAlt)) {
                        if (t.IsOpenTerrain()) {
                            t.SetTerrain(TerrainType.nothing);
                            t.SetDecorative(0);
                        }
                    }
                    else if (Input.GetKey(KeyCode.LeftShift)) {
                        if (t.terrain == TerrainType.nothing) {
                            t.SetTerrain(TerrainType.open);
                        }
                    }
                
                    else {
                        // A plain drag repeats the first click. After a click that opened terrain
                        // (_lastClicked 0) it opens empty tiles; after one that cleared terrain
                        // (-1) it clears open tiles. Any other value does nothing.
                        if (t.terrain == TerrainType.nothing && _lastClicked == 0) {
                            t.SetTerrain(TerrainType.open);
                        }
                        else if (_lastClicked == -1) {
                            if (t.IsOpenTerrain()) {
                                t.SetTerrain(TerrainType.nothing);
                                t.SetDecorative(0);
                            }
                        }
                    }
                }
                else if (currentInteraction == EditInteraction.PlacingDecorativeTile) {
                    // While dragging, decorations go only onto open terrain; a single click in
                    // ClickTileAt sets them without that check.
                    if (t.IsOpenTerrain()) {
                        t.SetDecorative(_selectedDecorativeTileIndex);
                    }
                }
            }
        }
    }
    
    public void OnClickToggleGearIcon() {
        _gearMenu.SetActive(!_gearMenu.activeSelf);
    }


    void EnableDevMode() {
        _devModeCanvas.SetActive(true);
        SetInteractionMode(EditInteraction.None);
        // Grid line visibility depends on dev mode, so it is worked out again after the canvas
        // changes.
        ShowHideGridLines();
    }

    void DisableDevMode() {
        _devModeCanvas.SetActive(false);
        ShowHideGridLines();
    }

    public void OnMapLoaded() {
        ShowHideGridLines();
    }


    public void ShowHideGridLines() {
        // Lines show only while dev mode is on and the grid toggle is checked. They are centred on
        // the board at (w/2 - 0.5, h/2 - 0.5): for example, an 8 by 6 board gives (3.5, 2.5), at
        // depth 2.
        bool lines = StaticInstance<TopLevelGameManager>.Instance.IsDevModeEnabled() && _toggleGridLines.GetComponent<Toggle>().isOn;
        _lineHorz.SetActive(lines);
        _lineVert.SetActive(lines);
        if (lines) {
            int w = StaticInstance<BoardGame>.Instance.getWidth();
            int h = StaticInstance<BoardGame>.Instance.getHeight();
            float centerX = w / 2f - .5f;
            float centerY = h / 2f - .5f;
            _lineVert.transform.position = new Vector3(centerX, centerY, 2f);
            _lineHorz.transform.position = new Vector3(centerX, centerY, 2f);
        }
    }

    /// <summary>
    /// Raised with the new dev mode flag after the board's editorMode, the canvas and the grid
    /// lines have been updated.
    /// </summary>
    public static event Action<bool> OnDevModeToggled;

    public void OnClickToggleDevMode(bool isOn) {
        StaticInstance<BoardGame>.Instance.editorMode = isOn;
            
        if (isOn) { EnableDevMode(); }
        else { DisableDevMode(); }

        OnDevModeToggled?.Invoke(isOn);
        if (isOn)
        {
            // Entering dev mode hides the indicator arrows; leaving dev mode does not bring them
            // back here.
            StaticInstance<UIManager>.Instance.SetIndicatorArrows(false);
        }
        // Only play sounds / music if not in map view
        if (!StaticInstance<TopLevelGameManager>.Instance.IsMapView()) {
            // Current music is stopped first; then the editor track plays when turning on, or
            // battle1 when turning off.
            StaticInstance<SoundManager>.Instance.StopMusic();
            if (isOn) { 
                StaticInstance<SoundManager>.Instance.PlayMusic(StaticInstance<SoundManager>.Instance.levelEditorMusic); 
            }
            else { 
                StaticInstance<SoundManager>.Instance.PlayMusic(
                        StaticInstance<SoundManager>.Instance.battle1
                        ); 
            }
        }

    }

    public void SaveToAssetAndSetNodeLevel() {

    }

    public void OnClickSaveLevelToAsset() {

    }

    public void ClickTileAt(int x, int y) {
        
        Tile t = StaticInstance<BoardGame>.Instance.GetTileAt(x, y); 
        // Any left click closes the context menu first. In the None, ControllingUnit and
        // AwaitSelect modes the click does nothing else.
        ShowContextMenu(false); 

        switch(currentInteraction) {
            case EditInteraction.None:
                break;
            case EditInteraction.AwaitMovement:
                // A valid target raises movesRemaining by one just before TryDoMove, so the editor
                // can keep stepping the unit, and the highlights are redrawn for the next step. An
                // invalid target leaves the mode.
                Vector2Int dest = new Vector2Int(x, y);
                BaseUnit u = _selectedActiveUnit;
                if (u == null) return;
                if (u.IsValidMove(dest)) {
                    u.movesRemaining += 1;
                    u.TryDoMove(x, y);
                    u.ShowMovementHighlights(1);
                }
                else {
                    SetInteractionMode(EditInteraction.None); 
                    break;
                }
                break;
            case EditInteraction.PaintTerrain:
                // Painting a tile that holds a unit is refused with a rattle sound.
                if (StaticInstance<BoardGame>.Instance.GetTileAt(x, y).GetUnit() != null) {
                    StaticInstance<SoundManager>.Instance.PlaySound(StaticInstance<SoundManager>.Instance.rattleshort);
                    break;
                }
                // A click toggles the tile. Open becomes nothing and records -1; anything else
                // becomes open and records 0, and both clear the decoration. Shift skips clearing
                // and Alt skips opening, in line with the drag rules.
                if (t.IsOpenTerrain()) {
                    //if shift drag
                    if (Input.GetKey(KeyCode.LeftShift)) {
                        break;
                    }
                    else {
                        _lastClicked = -1;
                        t.SetTerrain(TerrainType.nothing);
                        t.SetDecorative(0);
                    }
                }
                else {
                    //if alt drag
                    if (Input.GetKey(KeyCode.LeftAlt)) {
                        break;
                    }
                    else {
                        _lastClicked = 0;
                        t.SetTerrain(TerrainType.open);
                        t.SetDecorative(0);
                    }
                }
                break;  
            case EditInteraction.PlacingDecorativeTile:
                
                // A click sets the decoration on any tile, open or not.
                t.SetDecorative(_selectedDecorativeTileIndex);
                _lastClicked = _selectedDecorativeTileIndex;
                break;

            case EditInteraction.PlacingUnit:
                // The toggle's faction, 0 or 1, is passed as both faction arguments. The sound
                // plays only if a unit is then found at the tile.
                int faction = GetFactionSelection();
                if (t.IsOpenTerrain() ) {
                    StaticInstance<BoardGame>.Instance.SpawnUnitAt(faction, faction, this.selectedBaseUnitSO, x, y);
                    if (StaticInstance<BoardGame>.Instance.GetUnitAt(x, y) != null) 
                        StaticInstance<SoundManager>.Instance.PlaySound(StaticInstance<SoundManager>.Instance.activateUnitAudio);
                }
                break;
            case EditInteraction.PlacingTail:
                // A segment is added only on an open tile with no item and no unit, at distance 1
                // from the selected unit's current tail as G3Utils.Manhattan reports it.
                if (_selectedBaseUnit != null 
                    && t.IsOpenTerrain() 
                    && null == StaticInstance<BoardGame>.Instance.GetBoardItemAt(x, y) 
                    && StaticInstance<BoardGame>.Instance.GetUnitAt(x, y) == null
                    && G3Utils.Manhattan(_selectedBaseUnit.GetTail(), new Vector2Int(x, y)) == 1 ) {
                        _selectedBaseUnit.AddTailAt(x, y);
                        StaticInstance<SoundManager>.Instance.PlaySound(StaticInstance<SoundManager>.Instance.moveEnemy);
                }
                break;
            case EditInteraction.PlacingBoardItem:
                // The Erase item removes whatever item is on the tile, and any other item is
                // spawned there. Starting objectives are recalculated after either change.
                if (_selectedBoardItemSO.itemType == BoardItem.Erase) {
                    StaticInstance<BoardGame>.Instance.RemoveBoardItemAt(x, y);
                    StaticInstance<SoundManager>.Instance.PlaySound(StaticInstance<SoundManager>.Instance.moveFriendly);
                    StaticInstance<BoardGame>.Instance.RecalcStartingObjectives();

                    // An erase item named Impassable also turns the tile into impassable terrain
                    // with the matching decoration.
                    if (_selectedBoardItemSO.name == "Impassable") {
                        t.SetDecorative((int)DecorativeIndex.impassable);
                        t.SetTerrain(TerrainType.impassable);
                    }
                }
                else {
                    StaticInstance<BoardGame>.Instance.SpawnBoardItemAt(_selectedBoardItemSO, x, y);
                    StaticInstance<SoundManager>.Instance.PlaySound(StaticInstance<SoundManager>.Instance.moveEnemy);
                    StaticInstance<BoardGame>.Instance.RecalcStartingObjectives();
                    
                }
                
                break;
            case EditInteraction.ControllingUnit:
                
                break;
            case EditInteraction.AwaitSelect:
                
                break;
            default:
                break;
        }
    }

    public void OnClickRightMouse() {
        // Right click ends any placing or painting mode with a rattle; None and AwaitMovement are
        // left as they are.
        if (currentInteraction == EditInteraction.PlacingUnit
            || currentInteraction == EditInteraction.PlacingBoardItem
            || currentInteraction == EditInteraction.PlacingDecorativeTile
            || currentInteraction == EditInteraction.PaintTerrain
            || currentInteraction == EditInteraction.PlacingTail) {
                SetInteractionMode(EditInteraction.None);
                ResetCursor();
                StaticInstance<SoundManager>.Instance.PlaySound(StaticInstance<SoundManager>.Instance.rattleshort);
            }
        
    }

    public void OnClickToggleUnitFaction() {
        
    }

    public void ResetCursor() {
        SetCursor(null);
    }

    public void SetCursor(Sprite cursorSprite) {
        StaticInstance<TopLevelGameManager>.Instance.SetCursorSprite(cursorSprite);
    }
    
    public void SetCursor(Sprite cursorSprite, Color c) {
        StaticInstance<TopLevelGameManager>.Instance.SetCursorSprite(cursorSprite, c);
    }

    public void OnClickRightMouseTileAt(int x, int y) {
        Debug.Log("onclick right mouse editor");
        // Ends unit movement, then opens the context menu only if the tile holds an item or a
        // unit; otherwise the menu is hidden.
        if (currentInteraction == EditInteraction.AwaitMovement) {
            SetInteractionMode(EditInteraction.None);
        }
        if (StaticInstance<BoardGame>.Instance.HasBoardItemAt(x, y) || StaticInstance<BoardGame>.Instance.HasUnitAt(x, y)) {
            ShowContextMenu(true);
            _selectedContextMenuTile = new Vector2Int(x, y);
            MoveContextMenu();
            // reset optional stuff
            _rightClickTakeControl.SetActive(false);
            _rightClickPlaceTail.SetActive(false);
            _rightClickInput.SetActive(false);
            _rightClickDeleteTail.SetActive(false);

            // An item takes priority over a unit on the same tile. A credit item shows the input
            // filled from the credit map, which gives 0 when the tile has no entry.
            if (StaticInstance<BoardGame>.Instance.HasBoardItemAt(x, y)) { 
                if (BoardItem.Credit == StaticInstance<BoardGame>.Instance.GetBoardItemAt(x, y).itemType) {
                    int ca = 0;
                    StaticInstance<BoardGame>.Instance.GetAllCredits().TryGetValue(new Vector2Int(x, y), out ca);
                    _rightClickInput.SetActive(true);
                    _rightClickInput.GetComponent<TMP_InputField>().text = ca.ToString();
                }
            }
            else if (StaticInstance<BoardGame>.Instance.HasUnitAt(x, y)) {
                // A unit offers take control and place tail and becomes the tail target; only
                // units with size above 1 also offer delete tail.
                _rightClickPlaceTail.SetActive(true);
                _rightClickTakeControl.SetActive(true);
                BaseUnit u = StaticInstance<BoardGame>.Instance.GetUnitAt(x,y);
                _selectedBaseUnit = u;         
                if (u.size > 1) {
                    _rightClickDeleteTail.SetActive(true);
                }
            }
        }
        else {
            ShowContextMenu(false);
        }
    }

    public void OnChangeRightClickInput(string value) {
        Vector2Int v = _selectedContextMenuTile;
        int credits;
        // Reads the field's text rather than the value argument and ignores text that is not a
        // number. Otherwise the menu tile's credit is added or overwritten: typing 250 stores 250.
        if (!Int32.TryParse(_rightClickInput.GetComponent<TMP_InputField>().text, out credits)) {
            return;
        }
        if (!StaticInstance<BoardGame>.Instance.GetAllCredits().TryAdd(v, credits)) {
            StaticInstance<BoardGame>.Instance.GetAllCredits()[v] = credits;
        }
    }

    public void OnClickTakeControl() {
        ShowContextMenu(false);
        BaseUnit u = StaticInstance<BoardGame>.Instance.GetUnitAt(_selectedContextMenuTile);
        if (u != null) {
            // The unit is stored before SetInteractionMode, which keeps it only for AwaitMovement
            // and first calls ClearFriendlySprites on it.
            _selectedActiveUnit = u;
            SetInteractionMode(EditInteraction.AwaitMovement);
            // Highlights are drawn after the mode change so that ClearFriendlySprites does not run
            // after them.
            u.ShowMovementHighlights(1);
        }
    }

    public void OnClickPlaceTailButton() {
        ShowContextMenu(false);
        BaseUnit u = StaticInstance<BoardGame>.Instance.GetUnitAt(_selectedContextMenuTile);
        if (u != null) {
            _selectedBaseUnit = u;

            SetInteractionMode(EditInteraction.PlacingTail);
            // Set after the mode change, which resets the cursor: the cursor shows the unit's body
            // sprite in its main colour.
            SetCursor(u.unitType.bodySprite, u.unitType.mainColor);
        }
    }

    public void OnClickDeleteTailButton() {
        BaseUnit u = _selectedBaseUnit;
        // Works on the unit from the last right click or tail pick, not on the menu tile, and only
        // when its size is above 1.
        if (u != null  && u.size > 1 ) {
            u.DeleteTail();
        }
    }    


    public void OnClickRemoveContextMenu() {
        ShowContextMenu(false);
        Vector2Int t = _selectedContextMenuTile;
        // If the menu tile has both an item and a unit, both are removed; objectives are
        // recalculated only when an item was removed.
        if (null != StaticInstance<BoardGame>.Instance.GetBoardItemAt(t.x, t.y)) {
            StaticInstance<BoardGame>.Instance.RemoveBoardItemAt(t.x, t.y);
            StaticInstance<BoardGame>.Instance.RecalcStartingObjectives();
        }
        if (StaticInstance<BoardGame>.Instance.GetUnitAt(t.x, t.y) != null) {
            StaticInstance<BoardGame>.Instance.RemoveUnitFromBoardGame(StaticInstance<BoardGame>.Instance.GetUnitAt(t.x, t.y));
            _selectedActiveUnit = null;
        }
    }

    public void MoveContextMenu() {
        // Anchors the menu a quarter unit up and right of the tile, converted to screen space with
        // the 2D camera; OnZoom calls this again so the menu stays on its tile.
        int x = _selectedContextMenuTile.x;
        int y = _selectedContextMenuTile.y;
        Camera co = StaticInstance<TopLevelGameManager>.Instance.camera2D;
        Vector3 v = StaticInstance<BoardGame>.Instance.GetTileAt(x, y).GetComponent<Transform>().position;
        v.x += .25f;
        v.y += .25f;
        Vector3 v1 = co.WorldToScreenPoint(v);
        _contextMenu.transform.position = v1;
    }

    public void OnZoom() {
        MoveContextMenu();
    }

    public void ShowContextMenu(bool show) {
        _contextMenu.SetActive(show);
    }

    void CancelAction() {
        SetInteractionMode(EditInteraction.PaintTerrain);
    }

    void SelectUnitClicked(BaseUnit u) {
        _selectedActiveUnit = u;
    }


    void SetInteractionMode(EditInteraction mode) {
        if (mode != EditInteraction.PaintTerrain) { // always turn off .. 
            _terrainMode = false;
        }

        // A previously selected unit always has its friendly sprites cleared, and it is kept only
        // when the new mode is AwaitMovement.
        if (_selectedActiveUnit != null) {
            _selectedActiveUnit.ClearFriendlySprites();
        }

        if (mode != EditInteraction.AwaitMovement) {
            _selectedActiveUnit = null;
        }
        // The old mode is read before currentInteraction is overwritten. Going from PaintTerrain
        // to PlacingDecorativeTile turns broadcasting off on every tile, then on again.
        if (currentInteraction == EditInteraction.PaintTerrain || currentInteraction == EditInteraction.PlacingDecorativeTile) {
            foreach (Tile t in StaticInstance<BoardGame>.Instance.getTilesAsList()) {
                t.SetShouldBroadcast(false);
            }
        }

        if (mode == EditInteraction.PaintTerrain || mode == EditInteraction.PlacingDecorativeTile) {
            foreach (Tile t in StaticInstance<BoardGame>.Instance.getTilesAsList()) {
                t.SetShouldBroadcast(true);
            }
        }
                
        currentInteraction = mode;    
        // The cursor is always reset, so callers that want a custom cursor set it after this call.
        ResetCursor(); 

    }

    public void OnClickUnitFromPool(BaseUnitSO baseUnitSO) {
        StaticInstance<SoundManager>.Instance.PlaySound(StaticInstance<SoundManager>.Instance.moveFriendly);        
        // Each pool pick stores its choice, switches mode and only then sets the cursor, because
        // the mode switch resets it.
        this.selectedBaseUnitSO = baseUnitSO;
        SetInteractionMode(EditInteraction.PlacingUnit);
        SetCursor(baseUnitSO.sprite);
    }

    public void OnClickDecorativeTileFromPool(int index) {
        StaticInstance<SoundManager>.Instance.PlaySound(StaticInstance<SoundManager>.Instance.moveFriendly);

        // The index must be valid for DecorativeTiles; the same number is what gets written onto
        // tiles as the decoration.
        _selectedDecorativeTileIndex = index; 
        SetInteractionMode(EditInteraction.PlacingDecorativeTile);
        Sprite s = DecorativeTiles[index];
        SetCursor(s);
    }

    public void OnClickBoardItemFromPool(BoardItemSO boardItemSO) {
        StaticInstance<SoundManager>.Instance.PlaySound(StaticInstance<SoundManager>.Instance.moveFriendly);
        _selectedBoardItemSO = boardItemSO;
        SetInteractionMode(EditInteraction.PlacingBoardItem);
        Sprite s = boardItemSO.sprite;
        SetCursor(s);
        
    }
 

    public void OnMouseUpUnitDropped() {
    }

    public void OnClickSaveLevelWithName() {

        // The board's own save runs first. An empty name, or the literal text null, then stops
        // before anything is written to a file.
        StaticInstance<BoardGame>.Instance.OnClickSaveLevel();
        StaticInstance<SoundManager>.Instance.PlaySound(StaticInstance<SoundManager>.Instance.activateUnitAudio);

        string name = GetLevelNameInput().text;

        if (name == "null" || name == "") {
            Debug.LogWarning("Empty level name");
            return;
        }

        StaticInstance<LevelReader>.Instance.SaveLevelToFileWithName(name);

        NetMapNodeScript node = StaticInstance<NetMapManager>.Instance.GetSelectedNode();
        
        // With a selected map node, the node takes the level name, and the same level JSON is also
        // written as name.json under persistent data in Campaigns, then the export name (or
        // DefaultCampaign), then Levels. Missing folders are created.
        if (node != null) {

            node.levelName = name;
            string levelJson = StaticInstance<LevelReader>.Instance.GetCurrentLevelAsJSON(StaticInstance<BoardGame>.Instance);

            //export current levels to campaign folder
            string exportName = StaticInstance<NetMapManager>.Instance.campaignExportName;
            if (string.IsNullOrEmpty(exportName)) {
                exportName = "DefaultCampaign";
            }
            string campaignFolder = System.IO.Path.Combine(Application.persistentDataPath, "Campaigns", exportName, "Levels");
            System.IO.Directory.CreateDirectory(campaignFolder);
            string levelFile = System.IO.Path.Combine(campaignFolder, name + ".json");
            System.IO.File.WriteAllText(levelFile, levelJson);
            Debug.Log("Saved level to campaign folder: " + levelFile);
        }
    }

    public void OnLevelLoaded(string levelName) {
        if (levelName != null) {
            GetLevelNameInput().text = levelName;
        }
    }

    /// <summary>
    /// Fills the name field only when the level has a name, and hides indicator arrows while dev
    /// mode is on.
    /// </summary>
    public void OnLevelLoaded(LevelData lvl, bool setCompany) {
        if (lvl.name != null) {
            GetLevelNameInput().text = lvl.name;
        }

        if (StaticInstance<TopLevelGameManager>.Instance.IsDevModeEnabled()) {
            StaticInstance<UIManager>.Instance.SetIndicatorArrows(false);
        }
    }

    public void OnLevelLoadedFromUpload(LevelData lvl, bool setCompany) {
        if (lvl.name != null) {
            GetLevelNameInput().text = lvl.name;
        }

        if (lvl.company != null ) {
            // The backdrop switches only when setCompany is true and the level's company resolves
            // to an entry in Companies; an unknown company keeps the current one.
            if (setCompany) {
                int index = Companies.IndexOf(StaticInstance<ResourceManager>.Instance.GetCompanySO(lvl.company));
                if (index > -1) {
                    _companyIndex = index;
                    _backdrop.sprite = GetCompany().backDrop;
                }
            }
        }
        if (lvl.playerInventory != null) {
            Debug.Log("we have specific inventory!");
        }
    }

    public TMP_InputField GetLevelNameInput() {
        return _levelNameInput;
    }
    public TMP_InputField GetLevelDescriptionInput() {
        return _levelDescInput;
    }

    public void OnClickSwitchMapViewButton() {
        StaticInstance<TopLevelGameManager>.Instance.ToggleMapBoardView();
    }


    public TMP_InputField GetFactionInput() {
        return _factionInput.GetComponent<TMP_InputField>();
    }
    
    public int GetFactionSelection() {
        int faction = 0;
        // Toggle on gives faction 1, off gives faction 0.
        if (_factionToggle.isOn) {
            faction = 1;
        }
        return faction;
    }
}
