/*
 * Runs a turn-based grid match: it reuses or builds a grid of Tile objects, fills it from
 * LevelData with terrain, upload spots, credits, data objectives and units, and then drives a
 * phase and interaction state machine. Clicks and direction keys enter through clickAt and
 * OnDirKeyPress, are dispatched on currentInteraction, and then usually pass through AdvanceState,
 * which routes to WithinPlayerTurn or the WithinAiTurn coroutine based on currentPhase. NextUnit,
 * GoNextPlayer and GoToNextRound walk the players list by index, with index 0 human and index 1
 * AI, and refresh every unit when the round wraps. Collected credits wait in a purgatory map so
 * Undo can put them back until another unit becomes active, and CheckForMatchEnd decides victory
 * or defeat and pays out credits no longer on the board.
 */
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using EasyButtons;


/// <summary>
/// BoardGame contains all the logic for the game board, units, and game state. Is a singleton since only
/// one instance of the board game exists at any given time.
/// </summary>
[ExecuteInEditMode]
public class BoardGame : Singleton<BoardGame> {
    /// <summary>
    /// When true and the in-game editor has an edit interaction selected, clickAt hands tile clicks
    /// to the editor instead of the match logic.
    /// </summary>
    public bool editorMode = false;

    /// <summary>
    /// Each effect has one shared particle system, so a new playEffect call moves and restarts it
    /// rather than spawning a second one.
    /// </summary>
    [SerializeField] private ParticleSystem _damageParticleSystem;
    [SerializeField] private ParticleSystem _yellowParticleSystem;
    [SerializeField] private ParticleSystem _zeroParticleSystem;
    [SerializeField] private ParticleSystem _oneParticleSystem;
    [SerializeField] private ParticleSystem _crossParticleSystem;
    [SerializeField] private ParticleSystem _surgeryParticleSystem;
    [SerializeField] private UIManager _uiManager;

    /// <summary>
    /// Gates the extra logging in AdvanceState, NextUnit and WithinPlayerTurn, the PrintGameState
    /// dump, and the 1000-round guard in AdvanceState.
    /// </summary>
    private bool debugging = false;

    public const int MAX_WIDTH = 300;
    /// <summary>
    /// Index of the human player in players, and the faction checked when deciding whose unit info
    /// or sprites to show.
    /// </summary>
    public const int PLAYER_ID = 0;

    [SerializeField] private int _width;
    [SerializeField] private int _height;

    [SerializeField] private Tile _tilePrefab;
    [SerializeField] private Transform _cam;

    [SerializeField] private GameObject _BoardSceneObject;

    /// <summary>
    /// Every Tile on the board keyed by its grid x and y; GetTileAt returns null for any key not in
    /// here.
    /// </summary>
    private Dictionary<Vector2Int, Tile> _tiles;

    /// <summary>
    /// Board item currently on each cell; an entry is removed when the item is collected or
    /// deleted, which is how MatchEnded tells collected credits apart.
    /// </summary>
    private Dictionary<Vector2Int, BoardItemSO> _boardItems;
    /// <summary>
    /// Credit value decided at load time for each credit cell; entries stay after the credit is
    /// picked up so MatchEnded can still sum them.
    /// </summary>
    private Dictionary<Vector2Int, int> _creditItems;
    /// <summary>
    /// Credits removed during the active unit's move, held so Undo can put them back; cleared
    /// whenever a new unit becomes active.
    /// </summary>
    private Dictionary<Vector2Int, BoardItemSO> _purgatory;

    /// <summary>
    /// Upload spot cells; the value turns true once a program has been placed there, and
    /// GetCountOpenUploadSpots counts the false ones.
    /// </summary>
    private Dictionary<Vector2Int, bool> _uploadSpots;

    private BaseUnit _activeUnit = null;
    private BaseUnit _lastClickedUnitForInfo = null;
    /// <summary>
    /// Index into players of the side whose turn it is; GoNextPlayer increments it and
    /// GoToNextRound resets it to PLAYER_ID.
    /// </summary>
    private int _currentPlayerId;
    /// <summary>
    /// Copy of the active unit's links taken in SetActiveUnit, used by Undo to put the unit back
    /// where its turn started.
    /// </summary>
    private List<Link> savedLinksForUndo;

    public interactionMode currentInteraction { get; private set; }
    public phase currentPhase { get; private set; }


    private List<PlayerObj> players;
    private PlayerObj player;

    private LevelData _level;

    public UnityEvent PhaseChanged;

    public GameEventSO MatchOverEvent;

    [Serializable]
    public class StringEvent : UnityEvent<string> { }
    public StringEvent UnitSelected;
    public static event System.Action<bool, int> OnMatchEnded;
    public static event System.Action<interactionMode> OnInteractionModeUpdated;
    public static event System.Action<phase> OnPhaseUpdated;
    public static event System.Action<int> OnUnitKilled;
    public static event System.Action<int> OnDamageDealt;


    private AnimStack animStack;

    private int roundsPlayed = 0;

    public LevelData GetLevelData() { return _level; }

    //BoardItems
    public BoardItemSO _creditSO = null;
    public BoardItemSO _uploadSpotSO = null;
    public BoardItemSO _dataObjectiveSO = null;
    /// <summary>
    /// Reset to zero by BeginMatch; the payout itself is computed afresh in MatchEnded from
    /// _creditItems.
    /// </summary>
    private int _accumulatedCredits;
    private int _startingCreditCount;
    /// <summary>
    /// Data objective count at setup; when above zero, CheckForMatchEnd only grants victory once
    /// every objective is collected.
    /// </summary>
    private int _startingObjectiveCount;

    /// <summary>
    /// Set when RestartLevel is called during the AI turn; WithinAiTurn checks it after the current
    /// AI unit finishes and restarts then.
    /// </summary>
    private bool _restartRequested = false;


    /// <summary>
    /// Because the class runs in edit mode, this also runs in the editor; tiles already in the
    /// scene are reused and a fresh grid is built only when none are found.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        GatherGrid();

        if (_tiles == null)
        {
            Debug.Log("Had to generate new grid");
            GenerateGrid();
        }
    }

    /// <summary>
    /// Forwards a unit's death to OnUnitKilled listeners as the dead unit's faction number.
    /// </summary>
    public void InformUnitKilled(BaseUnit u)
    {
        OnUnitKilled?.Invoke(u.faction);
    }

    public void InformDamageDealt(int damage)
    {
        OnDamageDealt?.Invoke(damage);
    }

    public Transform GetCameraTransform() { return _cam; }

    public GameObject GetBoardGameObject() { return _BoardSceneObject; }

    public void OnClickSaveLevel()
    {
        // Snapshots the current board, as built in the editor or loaded, into LevelData so
        // RestartLevel can rebuild from it later.
        _level = StaticInstance<LevelReader>.Instance.createLevelDataFromBoardGameState(this);
    }

    [Button]
    public void ResetCameraPos() {
        // Shifts the camera one unit left of the board centre; for a 16 by 13 board the position
        // becomes (6.5, 6.0, -10).
        float pixelOffsetter = 1f;

        _cam.transform.position = new Vector3((float)(_width)/2 - 0.5f - pixelOffsetter, (float)(_height)/2 - 0.5f, -10);

        int pixelScale = 1;
        // Outside play mode the pixel multiple stays at 1; in play mode the global UI scale is
        // truncated to an int, so 2.7 becomes 2.
        if(Application.isPlaying) {
            pixelScale = (int)(StaticInstance<TopLevelGameManager>.Instance.GetGlobalUIScale());
        }

        if (StaticInstance<TopLevelGameManager>.Instance != null) {
            Debug.Log("set camera pixel " + pixelScale);
            StaticInstance<TopLevelGameManager>.Instance.camera2D.GetComponent<DSPixelPerfectCamera>().SetPixelMultiple(pixelScale);
        }
    }

    /// <summary>
    /// Asks the level reader to load the level named default; the board is expected to be built
    /// later when the loaded LevelData reaches InitBoardGameStateFromLevelData.
    /// </summary>
    public void Start() {

        Debug.Log("Start in Grid Manager");

        InitMatchFromLevelJson("default");

        ResetCameraPos();
    }

    public int getHeight() {
        return _height;
    }

    public int getWidth() {
        return _width;
    }

    /// <summary>
    /// A restart during the AI turn is deferred: the phase drops to Init and the flag is set, and
    /// WithinAiTurn calls this again once its unit finishes, when the phase is no longer AiTurn.
    /// </summary>
    public void RestartLevel() {
        if (currentPhase == phase.AiTurn) {
            Debug.LogWarning("tried to restart during ai turn");
            SetCurrentPhase(phase.Init);
            _restartRequested = true;
            return;
        }

        if (_level != null) {
            InitBoardGameStateFromLevelData(_level);

            if (!StaticInstance<SoundManager>.Instance.IsMusicPlaying()) {
                StaticInstance<SoundManager>.Instance.PlayMusic(StaticInstance<SoundManager>.Instance.battle1);
            }
        } else {
            Debug.LogError("_level is null");
        }
    }

    /// <summary>
    /// Order matters here: the dictionaries and grid are rebuilt first, players are created before
    /// units are spawned because units are added by player index, and the state machine and spawn
    /// animation run last.
    /// </summary>
    public void InitBoardGameStateFromLevelData(LevelData level)
    {
        _level = level;
        _width = level.width;
        _height = level.height;
        _boardItems = new Dictionary<Vector2Int, BoardItemSO>();
        _purgatory = new Dictionary<Vector2Int, BoardItemSO>();
        _uploadSpots = new Dictionary<Vector2Int, bool>();
        _creditItems = new Dictionary<Vector2Int, int>();


        hardReloadGrid();



        for (int i = 0; i < _width; ++i) {
            for( int j = 0; j < _height; ++j) {

                // Level tiles are stored row by row, so cell (i, j) is at j * width + i; on a 16
                // wide board, (3, 2) is entry 35.
                TileData td = level.tiles[j * _width + i];

                GetTileAt(i, j).SetTerrain((TerrainType)td.t);
                GetTileAt(i, j).SetDecorative(td.d);

                if (td.i != BoardItem.None) {
                    BoardItemSO toSpawn = null;
                    if (td.i == BoardItem.UploadSpot) {
                        toSpawn = _uploadSpotSO;
                        _uploadSpots.Add(new Vector2Int(i, j), false);
                    }
                    if (td.i == BoardItem.Credit) {
                        toSpawn = _creditSO;
                        // Default value when no SerialCredit entry matches this cell.
                        int creditValue = 100;

                        foreach (SerialCredit credit in level.credits) {
                            if (credit.x == i && credit.y == j) {
                                int value = credit.value;

                                // The value read from the level entry is replaced by the security
                                // level of the selected net map node, which picks the range below.
                                value = StaticInstance<NetMapManager>.Instance.GetSelectedNodeSecurityLevel();

                                switch (value) {
                                    case 1: {
                                        // Random.Range with ints excludes the upper bound, so
                                        // level 1 gives 1 to 10 and a value of 250 to 340 in steps
                                        // of 10.
                                        int randomCreditValue = UnityEngine.Random.Range(1, 11);
                                        int creditMultiplier = 10;
                                        creditValue = 240 + (randomCreditValue * creditMultiplier);
                                    }
                                    break;
                                    case 2: {
                                        // Level 2 draws 1 to 15, giving 350 to 490.
                                        int randomCreditValue = UnityEngine.Random.Range(1,16);
                                        int creditMultiplier = 10;
                                        creditValue = 340 + (randomCreditValue * creditMultiplier);
                                    }
                                    break;
                                    case 3: {
                                        // Level 3 draws 1 to 20, giving 500 to 690.
                                        int randomCreditValue = UnityEngine.Random.Range(1,21);
                                        int creditMultiplier = 10;
                                        creditValue = 490 + (randomCreditValue * creditMultiplier);
                                    }
                                    break;
                                    case 4: {

                                        // Level 4 draws 1 to 20 on a higher base, giving 700 to
                                        // 890.
                                        int randomCreditValue = UnityEngine.Random.Range(1,21);
                                        int creditMultiplier = 10;
                                        creditValue = 690 + (randomCreditValue * creditMultiplier);
                                    }
                                    break;                                
                                    case 0: creditValue = 100; break;
                                    default: {
                                        // For any security level other than 0 to 4, the value
                                        // stored in the level entry is used as it is.
                                        creditValue = credit.value;
                                    }
                                    break;
                                }
                            }
                        }
                        _creditItems.Add(new Vector2Int(i, j), creditValue);
                    } if (td.i == BoardItem.DataObjective) {
                        toSpawn = _dataObjectiveSO;
                    }

                    // Records the item in _boardItems and draws it on the tile; for credits the
                    // value added above is kept, because the later TryAdd does not overwrite it.
                    SpawnBoardItemToScene(i, j, toSpawn);
                }
            }
        }

        CreatePlayers();

        foreach (var unit in level.units) {
            SpawnUnitAt(unit);
        }

        ResetCameraPos();

        InitalizeStateMachine();

        // Only the right-to-left sweep is started here; AnimateBoardSpawn and
        // AnimateBoardSpawnRandom are other sweep styles.
        StartCoroutine(AnimateBoardSpawn2());
    }

    /// <summary>
    /// Hides every tile and unit, then reveals columns left to right one per step, highlighting
    /// open tiles in the current column and clearing the previous one, and starts drawing units
    /// halfway across.
    /// </summary>
    private IEnumerator AnimateBoardSpawn()
    {
        for (int x = 0; x < _width; x++) {
            for (int y = 0; y < _height; y++) {
                GetTileAt(x, y).SetVisible(false);
            }
        }

        foreach (BaseUnit unit in getAllUnitsAsList()) {
            unit.UnDrawTiles();
        }

        for (int x = 0; x < _width; x++) {
            if (x == _width/2) {
                StartCoroutine(DrawUnitsAnimated());
            }
            for (int y = 0; y < _height; y++) {
                Tile tile = GetTileAt(x, y);

                tile.SetTerrain(tile.terrain);
                if (tile.IsOpenTerrain()) {
                    tile.SetHighlight(true);
                }
                
                // At x = 0 the column to the left is off the grid, so GetTileAt returns null and
                // nothing is cleared.
                tile = GetTileAt(x-1, y);
                if (tile != null) {
                    tile.SetHighlight(false);
                }
            }

            // The delay shrinks as the sweep moves on: on a 16 wide board it is 0.05 s after
            // column 0 and about 0.027 s after column 15.
            yield return new WaitForSeconds(0.025f * (2.0f * _width - x ) /_width);
        }

        // The loop never clears the last column's highlight, so it is cleared here once the sweep
        // ends.
        for (int y = 0; y < _height; y++) {
            Tile tile = GetTileAt(_width-1, y);
            if (tile != null) {
               tile.SetHighlight(false);
            }
        }
    }

    /// <summary>
    /// Same reveal as AnimateBoardSpawn but sweeping from the right edge to the left, so the column
    /// being cleared is the one to the right.
    /// </summary>
    private IEnumerator AnimateBoardSpawn2()
    {
        for (int x = 0; x < _width; x++) {
            for (int y = 0; y < _height; y++) {
                GetTileAt(x, y).SetVisible(false);
            }
        }

        foreach (BaseUnit unit in getAllUnitsAsList()) {
            unit.UnDrawTiles();
        }

        for (int x = 0; x < _width; x++) {
            if (x == _width/2) {
                StartCoroutine(DrawUnitsAnimated());
            }
            for (int y = 0; y < _height; y++) {
                // Step x reveals column width - x - 1, so on a 16 wide board step 0 shows column
                // 15 and step 15 shows column 0.
                Tile tile = GetTileAt(_width - x - 1, y);
                tile.SetTerrain(tile.terrain);
                if (tile.IsOpenTerrain()) {
                    tile.SetHighlight(true);
                }

                // On the first step this is column width, which is off the grid, so the null check
                // skips it.
                tile = GetTileAt(_width - x, y);
                if (tile != null) {
                    tile.SetHighlight(false);
                }
            }

            yield return new WaitForSeconds(0.025f * (2.0f * _width -x) / _width);
        }

        // Column 0 is the last revealed, so its highlight is cleared after the loop.
        for (int y = 0; y < _height; y++) {
            Tile tile = GetTileAt(0, y);
            if (tile != null) {
               tile.SetHighlight(false);
            }
        }
    }

    /// <summary>
    /// Reveals tiles one at a time in random order, one per frame, with units drawn from the start;
    /// each new tile is highlighted while the previous one is un-highlighted.
    /// </summary>
    private IEnumerator AnimateBoardSpawnRandom()
    {
        if (_width == 0 || _height == 0) {
            Debug.LogError("no w or height");
            yield return null;
        }

        List<Tile> allTiles = new List<Tile>();

        for (int x = 0; x < _width; x++) {
            for (int y = 0; y < _height; y++) {
                var tile = GetTileAt(x, y);
                tile.SetVisible(false);
                allTiles.Add(tile);
            }
        }

        foreach (BaseUnit unit in getAllUnitsAsList()) {
            unit.UnDrawTiles();
        }

        StartCoroutine(DrawUnitsAnimated());

        Tile prev = null;

        while (allTiles.Count > 0) {
            // Picking a random index and removing it keeps each tile revealed exactly once.
            int removeNum = UnityEngine.Random.Range(0, allTiles.Count);
            var tile = allTiles[removeNum];

            tile.SetTerrain(tile.terrain);
            if (tile.IsOpenTerrain()) {
                tile.SetHighlight(true);
            }
            if (prev != null) {
                prev.SetHighlight(false);
            }

            allTiles.RemoveAt(removeNum);
            prev = tile;
            yield return new WaitForEndOfFrame();
        }

        if (prev != null) {
            prev.SetHighlight(false);
        }
    }
    /// <summary>
    /// Starts each unit's own draw coroutine in turn with a shrinking delay; with 4 units the waits
    /// are 0.2, 0.15, 0.1 and 0.05 seconds.
    /// </summary>
    private IEnumerator DrawUnitsAnimated() {
        var units = getAllUnitsAsList();


        int ui = 0;
        foreach (var u in units) {
            yield return new WaitForSeconds(0.1f * ((units.Count-ui)/(float)units.Count * 2));
            StartCoroutine(u.DrawTilesAnimated());
            ui++;
        }
        yield return null;
    }

    /// <summary>
    /// Dictionary.Add throws if the cell already has an item, so callers must place at most one
    /// item per cell; SpawnBoardItemAt removes any previous one first.
    /// </summary>
    private void SpawnBoardItemToScene(int x, int y, BoardItemSO item)
    {
        _boardItems.Add(new Vector2Int(x, y), item);
        GetTileAt(x, y).SetBoardItem(item);

        if (item.itemType == BoardItem.Credit) {
            // TryAdd leaves an existing value alone, so a value chosen at load time survives and
            // items placed later, including credits restored by Undo, fall back to 100 only if no
            // value was stored.
            _creditItems.TryAdd(new Vector2Int(x, y), 100);
        }
    }

    public int GetCurrentRound() {
        return roundsPlayed;
    }

    /// <summary>
    /// Every new board starts in the upload phase at round 0; when there are no upload spots at all
    /// there is nothing to place, so it skips straight to waiting for the match to begin.
    /// </summary>
    private void InitalizeStateMachine()
    {
        roundsPlayed = 0;

        // sets the phase and the interaction to uploading
        // so they can upload units
        SetCurrentPhase(phase.Init);
        SetCurrentInteractionMode(interactionMode.UploadPhase);

        RecalcStartingObjectives();

        _restartRequested = false;
        // Counts credits by reference to _creditSO, so only items created from that asset are
        // counted.
        _startingCreditCount = GetBoardItemCount(_creditSO);
        _lastClickedUnitForInfo = null;


        if (GetCountOpenUploadSpots() == 0) {
            SetCurrentPhase(phase.AwaitingBeginMatch);
        }

        // Lets the in-game editor react to the board that has just been set up.
        StaticInstance<InGameEditor>.Instance.OnMapLoaded();

    }

    /// <summary>
    /// Returns false if the cell is not an upload spot; otherwise any program already there is
    /// removed and its type handed back through uOut so the caller can return it, and the new
    /// program is spawned for the human player.
    /// </summary>
    public bool TryPlaceProgramAtUploadSpot(int x, int y, BaseUnitSO u, out BaseUnitSO uOut)
    {
        bool spotOpen;
        if (!_uploadSpots.TryGetValue(new Vector2Int(x, y), out spotOpen)) {
            uOut = null;
            return false;
        }

        BaseUnit existingUnit = GetUnitAt(x, y);
        if (existingUnit != null) {
            uOut = existingUnit.unitType;
            RemoveUnitFromBoardGame(existingUnit);
        } else {
            uOut = null;
        }

        SpawnUnitAt(PLAYER_ID, u, x, y);
        _uploadSpots[new Vector2Int(x, y)] = true;

        // Only the tile's drawing of the upload spot is cleared; the item stays in _boardItems and
        // _uploadSpots.
        GetTileAt(x, y).SetBoardItem(null);
        // Filling any one spot is enough to allow starting: with 3 spots and one filled, 2 open is
        // below 3, so the phase moves to AwaitingBeginMatch.
        if (currentPhase != phase.AwaitingBeginMatch && GetCountOpenUploadSpots() < _uploadSpots.Count) {
            SetCurrentPhase(phase.AwaitingBeginMatch);
        }
        return true;
    }

    public void SetUploadSpotsFlashing(bool state)
    {
        foreach (Vector2Int pos in _uploadSpots.Keys) {
            Tile tile = GetTileAt(pos);

            tile.SetUnitFlashing(state);
        }
    }

    public Vector2Int[] GetLevelUploadSpots() { return _uploadSpots.Keys.ToArray(); }

    /// <summary>
    /// Each unfilled spot adds 1, so 4 spots with 1 filled gives 3.
    /// </summary>
    public int GetCountOpenUploadSpots() { return _uploadSpots.Sum(pair => pair.Value ? 0 : 1); }

    /// <summary>
    /// Returns the live dictionary, not a copy, so changes made by callers affect the board state.
    /// </summary>
    public Dictionary<Vector2Int, BoardItemSO> GetBoardItems() { return _boardItems; }

    public Dictionary<Vector2Int, int> GetAllCredits() { return _creditItems; }

    /// <summary>
    /// Yields null for an empty cell because TryGetValue leaves the out value at its default.
    /// </summary>
    public BoardItemSO GetBoardItemAt(int x, int y)
    {
        _boardItems.TryGetValue(new Vector2Int(x, y), out var result);
        return result;
    }

    public bool HasBoardItemAt(int x, int y) { return null != GetBoardItemAt(x, y); }

    public bool HasUnitAt(int x, int y) { return null != GetUnitAt(x, y); }

    /// <summary>
    /// Matches items by reference to the given asset; the ToArray snapshot means the loop reads a
    /// copy of the entries.
    /// </summary>
    public int GetBoardItemCount(BoardItemSO type)
    {
        var allItems = _boardItems.ToArray();
        int count = 0;

        foreach (var item in allItems) {
            if (item.Value == type) {
                count++;
            }
        }

        return count;
    }

    /// <summary>
    /// Rebuilds both players from scratch, dropping any units they held; the list index doubles as
    /// player id, so the human must be added first at PLAYER_ID.
    /// </summary>
    private void CreatePlayers()
    {
        players = new List<PlayerObj>();
        player = new PlayerObj(PLAYER_ID, true);
        players.Add(player);
        players.Add(new PlayerObj(1, false));
    }

    // initializes a match from a level file name
    public void InitMatchFromLevelJson(string levelName) {
        if (Application.isPlaying) {
            StaticInstance<LevelReader>.Instance.LoadLevelFromFileName(levelName);
        } else {
            Debug.Log(" must be playing to load level ");
        }
    }


    public void InitMatchFromLevelJson(TextAsset levelJSONTextAsset) {
        if (Application.isPlaying) {
            StaticInstance<LevelReader>.Instance.LoadLevelFromFileAsset(levelJSONTextAsset);
        } else {
            Debug.Log(" must be playing to load level ");
        }
    }

    /// <summary>
    /// Checks for an immediate end first, so a match with no player units or no enemies ends at
    /// once instead of starting turns.
    /// </summary>
    public void BeginMatch()
    {
        _accumulatedCredits = 0;
        SetCurrentPhase(phase.BeginMatch);
        SetActiveUnit(null);

        if (CheckForMatchEnd()) {
            Debug.LogWarning("Trying to start match with no units or something!");
            return;
        }

        _currentPlayerId = PLAYER_ID;
        
        // Clears the upload spot drawings from every spot, filled or not, before the first unit is
        // chosen.
        foreach (Vector2Int uplSpot in _uploadSpots.Keys) {
            GetTileAt(uplSpot.x, uplSpot.y).SetBoardItem(null);
        }
        NextUnit();
    }

    /// <summary>
    /// Collects every Tile in the scene keyed by its stored x and y; ToDictionary throws if two
    /// tiles share coordinates, and with no tiles found _tiles keeps its previous value.
    /// </summary>
    private void GatherGrid()
    {
        List<Tile> tiles = FindObjectsOfType<Tile>().ToList();

        if (tiles.Count > 0) {
            _tiles = tiles.ToDictionary(t => new Vector2Int(t.x, t.y), t => t);
        }

    }

    /// <summary>
    /// Builds a blank map with a one-tile ring of empty terrain around the requested size; asking
    /// for 10 by 8 makes a 12 by 10 grid where only x 1 to 10 and y 1 to 8 stay usable.
    /// </summary>
    public void GenerateNewMap(int x, int y)
    {
        _width  = x + 2;
        _height = y + 2; 

        hardReloadGrid();
        ResetCameraPos();

        CreatePlayers();

        _boardItems = new ();
        _purgatory = new ();
        _uploadSpots = new ();
        _creditItems = new ();

        foreach (var position in _tiles) {
            if (position.Value.x == 0 ||
                position.Value.y == 0 ||
                position.Value.x == _width - 1 ||
                position.Value.y == _height - 1) {

                position.Value.SetTerrain(TerrainType.nothing);
            }
        }

        InitalizeStateMachine();

        
    }

    ///
    /// New map 16_13
    /// Forces the cirrent map to be a classic 16 by 13 level
    public void GenerateNewMap1613(int x, int y) {
        if (x > 16 || y > 13) {
            Debug.LogWarning("cant do a classic map of this size!");
            return;
        }
        _width = 16;
        _height = 13;

        hardReloadGrid();
        ResetCameraPos();

        CreatePlayers();

        _boardItems = new();
        _purgatory = new();
        _uploadSpots = new();
        _creditItems = new();

        foreach (var position in _tiles) {
            // For x = 10 the left margin is (16 - 10) / 2 = 3, so columns 3 to 12 stay; for an odd
            // gap such as x = 11 integer division gives 2 on the left and 3 on the right.
            if (position.Value.x < (_width - x)/2 ||
                position.Value.y < (_height - y)/2 ||
                position.Value.x >= (_width - x)/2 + x ||
                position.Value.y >= (_height - y)/2 + y) {

                position.Value.SetTerrain(TerrainType.nothing);
            }
        }

        InitalizeStateMachine();
    }

    /// <summary>
    /// Instantiates one tile per cell at world position (x, y) under the board object and records
    /// it in a new _tiles dictionary.
    /// </summary>
    private void GenerateGrid()
    {
        bool toInit = false;
        _tiles = new Dictionary<Vector2Int, Tile>();
        for (int x = 0; x < _width; x++) {
            for (int y = 0; y < _height; y++) {
                Tile tile = Instantiate(_tilePrefab, new Vector3(x, y), Quaternion.identity, _BoardSceneObject.transform);

                bool offset = (x + y) % 2 == 1;

                tile.name = $"Tile {x} {y}";
                tile.x = x;
                tile.y = y;

                // With toInit set to false, each tile is initialised with false rather than with
                // its checkerboard parity.
                if (toInit) {
                    tile.Init(offset);
                } else {
                    tile.Init(false);
                }

                _tiles[new Vector2Int(x, y)] = tile;
            }
        }
        Debug.Log(_tiles.Count);
    } // end of grid generation

    // reloads tile grid on the specified width and height
    [Button]
    private void hardReloadGrid() {
        GatherGrid();
        DestroyAllTiles();
        GenerateGrid();
    }

    protected override void OnApplicationQuit()
    {
        base.OnApplicationQuit();
    }

    private void DestroyAllTiles()
    {
        if (_tiles == null) {
            return;
        }

        foreach (Tile tile in _tiles.Values) {
            // DestroyImmediate is used because this can run in edit mode, where deferred Destroy
            // is not available.
            DestroyImmediate(tile.gameObject);
        }
    }

    /// <summary>
    /// Places a fixed test setup: two units for player 0 and three for player 1 at set cells.
    /// </summary>
    private void SpawnUnits()
    {
        BaseUnitSO unit = StaticInstance<ResourceManager>.Instance.getUnit("Seeker");

        int playerId = 0;
        SpawnUnitAt(playerId, playerId, unit, 0, 0);
        unit = StaticInstance<ResourceManager>.Instance.getUnit("Turbo");
        SpawnUnitAt(playerId, playerId, unit, 0, 3);
        unit = StaticInstance<ResourceManager>.Instance.getUnit("Sentinel");
        playerId = 1;
        SpawnUnitAt(playerId, playerId, unit, 2, 3);
        SpawnUnitAt(playerId, playerId, "Guard Pup", 2, 4);
        SpawnUnitAt(playerId, playerId, "Sentinel2.0", 2, 5);

    }

    /// <summary>
    /// Adds a unit built from serialized data to the player indexed by its faction; unlike the
    /// other overloads it does not check for a missing or occupied tile.
    /// </summary>
    public void SpawnUnitAt(SerialUnit su) {
        AddUnitToPlayer(su.faction, UnitFactory.CreateUnit(su));
    }

    public void SpawnUnitAt(int faction, int playerId, BaseUnitSO baseUnitSO, Vector2Int pos)
    {
        SpawnUnitAt(faction, playerId, baseUnitSO, pos.x, pos.y);
    }


    public void SpawnUnitAt(int playerId, BaseUnitSO baseUnitSO, int x, int y)
    {
        SpawnUnitAt(playerId, playerId, baseUnitSO, x, y);
    }

    /// <summary>
    /// Refuses a cell outside the grid or one that already holds a unit; a null unit from the
    /// factory is dropped by AddUnitToPlayer.
    /// </summary>
    public void SpawnUnitAt(int faction, int playerId, BaseUnitSO baseUnitSO, int x, int y)
    {
        Tile tile = GetTileAt(x, y);

        if (tile == null) {
            Debug.LogWarning("Tile doesn't exist! " + x + " " + y);
            return;
        }
        if (tile.unitRef != null) {
            Debug.Log("can't place over an existing unit, delete it first");
            return;
        }
        var unit = UnitFactory.CreateUnit(faction, playerId, baseUnitSO, x, y);
        AddUnitToPlayer(playerId, unit);
    }

    public void RecalcStartingObjectives()
    {
        _startingObjectiveCount = GetBoardItemCount(_dataObjectiveSO);
    }

    /// <summary>
    /// Refuses cells with a unit on them and replaces any item already on the cell; the tile is
    /// only redrawn if the new item and, for upload spots, the spot entry were both added.
    /// </summary>
    public void SpawnBoardItemAt(BoardItemSO boardItemSO, int x, int y)
    {
        Tile tile = GetTileAt(x, y);

        if (tile == null) {
            Debug.LogWarning("Tile doesn't exist! " + x + " " + y);
            return;
        }
        if (tile.unitRef != null) {
            Debug.Log("can't place over an existing unit, delete it first");
            return;
        }

        BoardItemSO boardItemPrevious;
        if (_boardItems.TryGetValue(new Vector2Int(x, y), out boardItemPrevious)) {
            RemoveBoardItemAt(x, y);
        }

        bool anyChange = _boardItems.TryAdd(new Vector2Int(x, y), boardItemSO);

        if (boardItemSO == _uploadSpotSO) {
            anyChange &= _uploadSpots.TryAdd(new Vector2Int(x, y), false);
        }

        if (boardItemSO == _dataObjectiveSO) {
            // Placing an objective in the editor raises the starting count, so objective-based
            // victory applies to the edited map.
            RecalcStartingObjectives();
        }

        if (anyChange) {
            tile.SetBoardItem(boardItemSO);
        }
    }

    public void PurgatoryBoardItemAt(int x, int y, BoardItemSO item) {
        _purgatory.Add(new Vector2Int(x, y), item);
    }
    /// <summary>
    /// Puts back credits picked up during the active unit's move, unless the classic credit undo
    /// setting is on, in which case collected credits stay gone.
    /// </summary>
    public void EmptyPurgatoryItemsOntoBoard() {
        foreach (var pair in _purgatory)
        { // stupid to do this but necessary for 'classic game' purposes			
            if (pair.Value == _creditSO && StaticInstance<TopLevelGameManager>.Instance.ShouldUseClassicCreditUndoGlitch())
            {
                continue;
            }
            SpawnBoardItemToScene(pair.Key.x, pair.Key.y, pair.Value);
        }
		_purgatory.Clear();
    }
    public void ClearPurgatoryItems() {
        _purgatory.Clear();
    }

    /// <summary>
    /// Removes the item from the tile and from _boardItems, and from _uploadSpots for an upload
    /// spot; the credit value in _creditItems is kept.
    /// </summary>
    public void RemoveBoardItemAt(int x, int y)
    {
        Tile tile = GetTileAt(x, y);

        if (tile == null) {
            Debug.LogWarning("Tile doesn't exist! " + x + " " + y);
            return;
        }

        BoardItemSO item;
        if (_boardItems.TryGetValue(new Vector2Int(x, y), out item)) {
            tile.SetBoardItem(null);
            _boardItems.Remove(new Vector2Int(x, y));

            if (item == _uploadSpotSO) {
                _uploadSpots.Remove(new Vector2Int(x, y));
            }
        }

    }

    public void SpawnUnitAt(int faction, int playerId, string unitDefName, int x, int y)
    {
        BaseUnitSO unit = StaticInstance<ResourceManager>.Instance.getUnit(unitDefName);

        if (unit == null) {
            Debug.LogWarning("Couldn't find unit def with name " + unitDefName);
            return;
        }
        SpawnUnitAt(faction, playerId, unit, x, y);
    }

    /// <summary>
    /// If the unit being removed is the active unit during the player's turn, it is finished and
    /// selection goes back to the player before the unit is taken out of its faction's list.
    /// </summary>
    public void RemoveUnitFromBoardGame(BaseUnit u)
    {
        // If it is the active unit being destroyed, it needs to be finished
        // so next unit can happen
        {
            // finish that old units turn
            if (currentPhase == phase.PlayerTurn) {
                if (_activeUnit == u) {
                    u.SetFinished();
                    SetActiveUnit(null);

                    var units = getCurrentPlayer().units;
                    foreach (BaseUnit unit in units) {
                        if (unit.faction == _currentPlayerId && !unit.finished && !unit.isDead) {
                            // If we found a non-finished unit, try to select the next unit
                            SetActiveUnit(null);
                            WithinPlayerTurn();
                        }
                    }
                }
            }
        }


        int playerId = u.faction;

        // The unit is looked up in the player list indexed by its faction, so faction and player
        // index must agree.
        List<BaseUnit> playerUnits = players[playerId].units;
        int index = FindUnitInList(playerUnits, u);

        if (index == -1) {
            Debug.LogWarning("Unit not found in player " + playerId + "'s unit list");
            return;
        }
        playerUnits.RemoveAt(index);
        u.ClearAllVisuals();
        // Only the head tile's unit reference is cleared here; other tiles covered by the unit are
        // handled by ClearAllVisuals, if at all.
        GetTileAt(u.GetHead()).unitRef = null;

        // If we removed the active unit, set it to null
        if (_activeUnit == u) {
            SetActiveUnit(null);
        }
    }

    /// <summary>
    /// Indexes players by playerId, so CreatePlayers must have run and the id must be 0 or 1.
    /// </summary>
    private void AddUnitToPlayer(int playerId, BaseUnit unit)
    {
        // A unit whose definition was not found is not created, and is left out.
        if (unit != null) {
            players[playerId].AddUnit(unit);
        }
    }

    private void AddUnitToPlayer(PlayerObj playerObj, BaseUnit unit)
    {
        playerObj.AddUnit(unit);
    }

    private PlayerObj getCurrentPlayer()
    {
        return players[_currentPlayerId];
    }

    /// <summary>
    /// Returns null for any position that is not on the grid, which the animation loops rely on at
    /// the edges.
    /// </summary>
    public Tile GetTileAt(Vector2Int pos)
    {
        Tile result;
        if (_tiles.TryGetValue(pos, out result)) {
            return result;
        }

        return null;
    }

    public Tile GetTileAt(Link l)
    {
        return GetTileAt(new Vector2Int(l.x, l.y));
    }

    public Tile GetTileAt(int x, int y)
    {
        return GetTileAt(new Vector2Int(x, y));
    }

    public BaseUnit GetUnitAt(Vector2Int pos)
    {
        return GetUnitAt(pos.x, pos.y);
    }

    /// <summary>
    /// Reads the tile directly, so the position must be on the grid or the null tile is
    /// dereferenced.
    /// </summary>
    public BaseUnit GetUnitAt(int x, int y)
    {
        return GetTileAt(x, y).unitRef;
    }

    /// <summary>
    /// Clicking the active unit's own head goes to selection handling instead of an action;
    /// otherwise the default action runs and reports a hit id through the callback.
    /// </summary>
    private IEnumerator DoActionAnimated(int x, int y)
    {
        if (x == _activeUnit.GetHead().x && y == _activeUnit.GetHead().y) {
            TrySelectDeselectUnit(x, y);
        } else {
            int hitId = 0;
            yield return StartCoroutine(_activeUnit.TryDoDefaultActionAnimated(x, y,
                                                                               delegate(int result) { hitId = result; }));
            // Both a positive and a zero hit id use up one action; a negative id leaves actions
            // untouched and the click is treated as a selection click instead.
            if (hitId > 0) {
                _activeUnit.actionsRemaining -= 1;
            } else if (hitId == 0) {
                _activeUnit.actionsRemaining -= 1;
            } else {
                TrySelectDeselectUnit(x, y);
            }
            Debug.Log("HIT ID WAS " + hitId);
        }

        // Called even after the coroutine ends, so the state machine picks the next step once the
        // action animation has finished.
        AdvanceState();

        yield return null;
    } // end of unit Action coroutine


    /// <summary>
    /// Only acts while waiting for movement, moving the active unit's head one step in the pressed
    /// direction if that cell is a valid move.
    /// </summary>
    public void OnDirKeyPress(Vector2Int dirKeys)
    {
        if (currentInteraction == interactionMode.AwaitMovement) {
            if (dirKeys == Vector2Int.zero) {
                //illegal move of 0
                return;
            }
            if (_activeUnit == null) {
                //no active unit
                return;
            }
            Vector2Int moveToHere = _activeUnit.GetHead();
            if (_activeUnit.IsValidMove(moveToHere + dirKeys)) {
                _activeUnit.TryDoMove(moveToHere + dirKeys);
                AdvanceState();
            }
        }
    }


    // takes a LHS click at a tile.
    public void clickAt(int x, int y)
    {
        if (StaticInstance<TopLevelGameManager>.Instance.IsPauseMenuOpen()) {
            return;
        }

        if (editorMode && StaticInstance<InGameEditor>.Instance.currentInteraction != EditInteraction.None) {
            StaticInstance<InGameEditor>.Instance.ClickTileAt(x, y);
            return;
        }

        BaseUnit unitClicked = GetUnitAt(x, y);

        // Clears enemy helper sprites left by the previous info click before handling this one.
        ClearUnitInfoFriendlyHalfSprites();

        switch (currentInteraction)
        {
            default:
                // do nothing
                break;
            case interactionMode.UploadPhase:
                StaticInstance<UIManager>.Instance.ClickTileAt(x, y);
                TryClickUnitInfo(unitClicked);
                break;
            case interactionMode.AwaitMovement:
                if (_activeUnit == null) {
                    break;
                }
                // A click that is not a legal move is treated as a selection click, which may
                // switch units if the active one has not started.
                if (_activeUnit.TryDoMove(x, y) == false) {
                    TrySelectDeselectUnit(x, y);
                }
                AdvanceState();
                break;
            case interactionMode.AwaitAction:
                if (_activeUnit == null) {
                    break;
                }

                // Switching to None first makes further clicks do nothing while the action
                // coroutine runs; AdvanceState restores a mode afterwards.
                SetCurrentInteractionMode(interactionMode.None);

                if (!_activeUnit.CanDoAction(_activeUnit.selectedAction)) {
                    AdvanceState();
                    break;
                }
                StartCoroutine(DoActionAnimated(x, y));
                break;
            case interactionMode.AwaitSelectUnit:
                TrySelectDeselectUnit(x, y);
                AdvanceState();
                break;
            case interactionMode.None:
            case interactionMode.AiTurn:
                break;
        }
    } // end of click at

    /// <summary>
    /// Only units outside the player's faction had helper sprites drawn by TryClickUnitInfo, so
    /// only those are cleared; the reference is dropped either way.
    /// </summary>
    public void ClearUnitInfoFriendlyHalfSprites() {
        if (_lastClickedUnitForInfo != null && _lastClickedUnitForInfo.faction != PLAYER_ID) {
            _lastClickedUnitForInfo.ClearFriendlySprites();
        }
        _lastClickedUnitForInfo = null;
    }

    /// <summary>
    /// Shows the info panel for any clicked unit; enemies also get their half action helper sprites
    /// unless dev mode is on, and are remembered so the next click can clear them.
    /// </summary>
    public void TryClickUnitInfo(BaseUnit unitUnderMouse) {
        if (unitUnderMouse != null) {
            _uiManager.SetUnitInfoText(unitUnderMouse);
            if (unitUnderMouse.faction != PLAYER_ID && !StaticInstance<TopLevelGameManager>.Instance.IsDevModeEnabled()) {
                unitUnderMouse.ShowDefaultActionHelperSpritesHalf();
                _lastClickedUnitForInfo = unitUnderMouse;
            }
        }
    }

    /// <summary>
    /// Zeroing the moves makes WithinPlayerTurn skip the move step and go straight to awaiting the
    /// chosen action.
    /// </summary>
    public void setActiveUnitToActionMode(int actionNum) {
        if (_activeUnit.actionsRemaining < 1) {
            Debug.LogWarning("NO actions remaining");
            return;
        }
        StaticInstance<SoundManager>.Instance.PlaySound(StaticInstance<SoundManager>.Instance.rattlesnake);
        _activeUnit.movesRemaining = 0;		// If the player hits an action button, we want them to do the action, so no move
        _activeUnit.ClearFriendlySprites();
        _activeUnit.SetActiveAction(actionNum);

        WithinPlayerTurn();
    }

    ///
    /// Button Methods
    ///
    public void skipUnit()
    {
        // set the active unit to finished and go to the next unit
        _activeUnit.SetFinished();
        _activeUnit.ClearFriendlySprites();
        NextUnit();
    }

    /// <summary>
    /// Places the damage particles on the tile, pushed 5 units toward the camera on the z axis, and
    /// replays them; the unit argument is not read.
    /// </summary>
    public void playEffectDamage(int x, int y, BaseUnit u)
    {
        Vector3 position = GetTileAt(x, y).Get3DCoordinate() + new Vector3(0,0,-5.0f);
        _damageParticleSystem.transform.position = position;
        _damageParticleSystem.Play();
    }
    public void playEffectDamage(int x, int y)
    {
        Vector3 position = GetTileAt(x, y).Get3DCoordinate() + new Vector3(0,0,-5.0f);
        _damageParticleSystem.transform.position = position;
        _damageParticleSystem.Play();
    }

    /// <summary>
    /// Uses the same yellow particle system as playEffectYellow, so the two effects share one
    /// emitter.
    /// </summary>
    public void playEffectClog(int x, int y)
    {
        Vector3 position = GetTileAt(x, y).Get3DCoordinate() + new Vector3(0,0,-5.0f);
        _yellowParticleSystem.transform.position = position;
        _yellowParticleSystem.Play();
    }

    public void playEffectSurgery(int x, int y)
    {
        Vector3 position = GetTileAt(x, y).Get3DCoordinate() + new Vector3(0,0,-5.0f);
        _surgeryParticleSystem.transform.position = position;
        _surgeryParticleSystem.Play();
    }

    public void playEffectYellow(int x, int y)
    {
        Vector3 position = GetTileAt(x, y).Get3DCoordinate() + new Vector3(0,0,-5.0f);
        _yellowParticleSystem.transform.position = position;
        _yellowParticleSystem.Play();
    }

    public void playEffectZero(int x, int y)
    {
        Vector3 position = GetTileAt(x, y).Get3DCoordinate() + new Vector3(0,0,-5.0f);
        _zeroParticleSystem.transform.position = position;
        _zeroParticleSystem.Play();
    }

    public void playEffectOne(int x, int y)
    {
        Vector3 position = GetTileAt(x, y).Get3DCoordinate() + new Vector3(0,0,-5.0f);
        _oneParticleSystem.transform.position = position;
        _oneParticleSystem.Play();
    }


    public void playEffectCross(int x, int y)
    {
        Vector3 position = GetTileAt(x, y).Get3DCoordinate() + new Vector3(0,0,-5.0f);
        _crossParticleSystem.transform.position = position;
        _crossParticleSystem.Play();
    }

    // Handles everything necessary when a state change occurs.
    private void SetCurrentInteractionMode(interactionMode im)
    {
        currentInteraction = im;
        OnInteractionModeUpdated?.Invoke(currentInteraction);
    }

    /// <summary>
    /// If the current player still has an unfinished living unit, the selection is cleared and the
    /// turn returns to unit selection; otherwise play passes to the next player.
    /// </summary>
    private void TryToAwaitSelectUnit()
    {
        var units = getCurrentPlayer().units;

        foreach (BaseUnit unit in units) {
            if (unit.faction == _currentPlayerId && !unit.finished && !unit.isDead) {
                // If we found a non-finished unit, try to select the next unit
                SetActiveUnit(null);
                WithinPlayerTurn();
                return;
            }
        }

        SetActiveUnit(null);
        GoNextPlayer();
    }

    // helper method for unit information display
    private void SetSelectUnitHelper(bool state)
    {
        getCurrentPlayer().SetUnitHighlights(state);
    }

    // Selects unit if a friendly unit is clicked
    // Deselects unit if an enemy unit is clicked, wasn't a friendly unit,
    // or 
    // The active unit is not null, has less moves remaining than its speed 
    // OR has less actions remaining than its actions.
    //
    // Called from within 'clickAt' in BoardGame.cs
    // which is called on a left mouse click on a tile not the UI
    private bool TrySelectDeselectUnit(int x, int y)
    {
        // A unit counts as started once it has fewer moves than its speed or fewer actions than
        // its actions stat; a started unit keeps the selection until it is finished.
        BaseUnit unitClicked = GetUnitAt(x, y);

        //deselects if reselecting already selected
        if (unitClicked != null && _activeUnit != null && _activeUnit == unitClicked) {
            return false;
        }

        if (unitClicked == null) {
            // An empty cell only drops the selection if the active unit has not started, for
            // example speed 3 with 3 moves and all actions left.
            if (_activeUnit == null || (_activeUnit.movesRemaining >= _activeUnit.stats.speed && _activeUnit.actionsRemaining >= _activeUnit.stats.actions)) {
                TryToAwaitSelectUnit();
            }
            // Do nothing
            return false;
            
        } else if (unitClicked != null) {
            // With speed 3 and 2 moves left, the active unit has started, so clicking another unit
            // only plays a sound.
            if (_activeUnit != null && (_activeUnit.movesRemaining < _activeUnit.stats.speed || _activeUnit.actionsRemaining < _activeUnit.stats.actions)) {
                // unit is selected and not yet finished
                StaticInstance<SoundManager>.Instance.PlaySound(StaticInstance<SoundManager>.Instance.rattleshort);
                return false;
            }

            if (unitClicked.faction == _currentPlayerId) {
                // click on unit in that faction
                if (unitClicked.finished) {
                    TryClickUnitInfo(unitClicked);
                    TryToAwaitSelectUnit();
                    return false;
                    //try to select another unit
                } else {
                    SetSelectUnitHelper(false);
                    //nullify the obnoxious highlights
                    SetActiveUnit(unitClicked);
                    WithinPlayerTurn();
                    return true;
                }
            }
            // Otherwise, not the player's unit. 
            TryClickUnitInfo(unitClicked);
            TryToAwaitSelectUnit();
        } else {
            Debug.LogWarning("Reached unknown case in TrySelectDeselectUnit()");
            return false;
        }

        return false;
    } // end of trySelectDeselectUnit()

    //////////// Start of actual logic

    private void AdvanceState()
    {
        if (debugging) {
            Debug.Log(" Advance State ");
        }

        if (CheckForMatchEnd()) {
            SetCurrentInteractionMode(interactionMode.None);
        }

        if (debugging && roundsPlayed > 1000) {
            Debug.LogError(" somehow we played 1000 turns or went infinite ");
            return;
        }

        // Phases not listed here, including the match-ended phases set by CheckForMatchEnd, only
        // log a warning.
        switch (currentPhase)
        {
            case phase.PlayerTurn:
            case phase.AwaitingInput: {
                WithinPlayerTurn();
                break;
            }
            case phase.AiTurn: {
                StartCoroutine(WithinAiTurn());
                break;
            }
            case phase.Init: {
                break;
            }
            default: {
                Debug.LogWarning("Reached unknown phase in advanceState()");
                break;
            }
        }

        if (debugging) {
            PrintGameState();
        }
    }

    /// <summary>
    /// Maps a cell to x * width + y; on a 16 wide board, (2, 3) gives 35.
    /// </summary>
    public int Vec2Index(Vector2Int vec)
    {
        return ((vec.x * _width) + vec.y);
    }

    /// <summary>
    /// Picks the first unfinished living unit of the current player, sorting AI units into board
    /// order first, and sets the phase to PlayerTurn or AiTurn; when none is left, play passes to
    /// the next player.
    /// </summary>
    private bool NextUnit()
    {
        if (debugging) {
            Debug.Log(" Next Unit ");
        }
        List<BaseUnit> units = getCurrentPlayer().units;
        if (getCurrentPlayer().isHuman == false) {
            units.Sort((BaseUnit x, BaseUnit y) => BaseUnit.SortBaseUnitsBoardOrder(x, y));
        }

        foreach (BaseUnit unit in units) {
            if (unit.faction == _currentPlayerId && !unit.finished && !unit.isDead) {
                // If we found a non-finished unit, try to select the next unit
                SetActiveUnit(unit);
                Debug.Log(" Next Unit is " + unit.getName());
                if (getCurrentPlayer().isHuman) {
                    SetCurrentPhase(phase.PlayerTurn);
                } else {
                    SetCurrentPhase(phase.AiTurn);
                }
                AdvanceState();
                return true;
            }
        }

        // If all units are finished go to next player
        GoNextPlayer();
        return false;
    }


    /// <summary>
    /// Selecting a unit drops any held purgatory credits, so Undo can only restore credits taken
    /// during the current unit's turn, and snapshots its links for Undo.
    /// </summary>
    private void SetActiveUnit(BaseUnit u)
    {
        _activeUnit = u;

        if (u != null) {
            ClearPurgatoryItems();
            savedLinksForUndo = Link.Clone(_activeUnit.links);
            // The activation sound only plays for the human player's units that still have both a
            // move and an action left.
            if (_currentPlayerId == PLAYER_ID && _activeUnit.actionsRemaining > 0 && _activeUnit.movesRemaining > 0) {
                StaticInstance<SoundManager>.Instance.PlaySound(StaticInstance<SoundManager>.Instance.activateUnitAudio);
            }
        }
        if (u != null) {
            _uiManager.OnSetActiveUnit(u);
        }
    }

    public BaseUnit GetActiveUnit() { return _activeUnit; }

    /// <summary>
    /// Moves come before actions: a unit with moves left waits for movement, then one with actions
    /// left waits for an action, and a unit with neither is finished.
    /// </summary>
    private void WithinPlayerTurn()
    {
        if (debugging) {
            Debug.Log(" Within Player Turn ");
        }

        // no active unit
        if (_activeUnit == null) {
            SetSelectUnitHelper(true);
            SetCurrentInteractionMode(interactionMode.AwaitSelectUnit);
            SetCurrentPhase(phase.AwaitingInput);
            return;
        }

        //init for move
        if (_activeUnit.movesRemaining > 0) {
            SetCurrentInteractionMode(interactionMode.AwaitMovement);
            SetCurrentPhase(phase.AwaitingInput);
            _activeUnit.ShowMovementHighlights();
            return;
        }

        // init for action
        if (_activeUnit.actionsRemaining > 0) {
            _activeUnit.SetPreferedAction();
            SetCurrentInteractionMode(interactionMode.AwaitAction);
            SetCurrentPhase(phase.AwaitingInput);
            // Full helper sprites when the selected action can be used, half ones when it cannot.
            if (_activeUnit.CanDoAction(_activeUnit.selectedAction)) {
                _activeUnit.ShowDefaultActionHelperSprites();
            } else {
                _activeUnit.ShowDefaultActionHelperSpritesHalf();
            }
            return;
        }

        // unit with no actions or moves gets finished
        FinishActiveUnit();
    }

    /// <summary>
    /// The unit is moved into the finished block of the list while still unfinished, then marked
    /// finished and the next unit is chosen.
    /// </summary>
    private void FinishActiveUnit()
    {
        if (_activeUnit == null) {
            Debug.LogError("trying to finish null unit!");
        }
        BaseUnit finishedUnit = _activeUnit;

        SortFinishedUnits(finishedUnit);

        finishedUnit.SetFinished();
        NextUnit();
    }


    /// <summary>
    /// Runs the AI logic for the active unit, finishes it, then either carries out a deferred
    /// restart or waits 0.3 seconds before the next unit.
    /// </summary>
    private IEnumerator WithinAiTurn()
    {
        float aiSpeed = 0.3f;

        if (_activeUnit == null) {
            Debug.LogWarning(" active unit null durign ai turn");
        } else {
            yield return StartCoroutine(DoGLAITurn());
        }

        _activeUnit.SetFinished();

        Debug.LogWarning("within AI Turn");
        if (_restartRequested) {
            Debug.LogWarning("restarted during AI Turn");
            Debug.LogWarning("phase is " + currentPhase);
            _activeUnit = null;
            SetCurrentPhase(phase.Init);
            RestartLevel();
            yield return null;
        } else {
            yield return new WaitForSeconds(aiSpeed);
            NextUnit();
        }
    }

    /// <summary>
    /// Moves one step at a time until the AI has no move or moves run out, then spends each action,
    /// attacking when the selected action can be used.
    /// </summary>
    private IEnumerator DoMyAiTurn()
    {
        if (_activeUnit.movesRemaining > 0) {
            while (_activeUnit.movesRemaining > 0) {
                Link to = _activeUnit.TryDoAiMove();

                if (to == null) {
                    _activeUnit.movesRemaining = 0;
                } else {
                    _activeUnit.ShowMovementHighlights();
                    yield return new WaitForSeconds(.25f);
                    _activeUnit.ClearFriendlySprites();
                    _activeUnit.TryDoMove(to);
                    yield return new WaitForEndOfFrame();
                }
            }
        }

        if (_activeUnit.actionsRemaining > 0) {
            while (_activeUnit.actionsRemaining > 0) {
                if (_activeUnit.CanDoAction(_activeUnit.selectedAction)) {
                    _activeUnit.ShowDefaultActionHelperSprites();
                    yield return new WaitForSeconds(.3f);
                    _activeUnit.ClearFriendlySprites();
                    yield return StartCoroutine(_activeUnit.TryDoAiAttack());
                    _activeUnit.actionsRemaining--;
                    yield return new WaitForEndOfFrame();
                } else {
                    _activeUnit.ShowDefaultActionHelperSpritesHalf();
                    yield return new WaitForSeconds(.3f);
                    _activeUnit.actionsRemaining--;
                    _activeUnit.ClearFriendlySprites();
                }
            }
        }
    }

    /// <summary>
    /// Movement is handed to the unit's PickGLPath coroutine, which reports a Link through the
    /// callback; then each action is spent attacking the smallest enemy in range, or just used up
    /// when the selected action cannot be done.
    /// </summary>
    private IEnumerator DoGLAITurn() {
        if (_activeUnit.movesRemaining > 0) {
            Link target;
            yield return StartCoroutine(_activeUnit.PickGLPath(delegate (Link result) { target = result; }));
        }

        if (_activeUnit.actionsRemaining > 0) {
            while (_activeUnit.actionsRemaining > 0) {
                if (!_activeUnit.CanDoAction(_activeUnit.selectedAction)) {
                    _activeUnit.ShowDefaultActionHelperSpritesHalf();
                    yield return new WaitForSeconds(.3f);
                    _activeUnit.actionsRemaining--;
                    _activeUnit.ClearFriendlySprites();
                } else {
                    _activeUnit.ShowDefaultActionHelperSprites();
                    yield return new WaitForSeconds(.3f);
                    _activeUnit.ClearFriendlySprites();
                    yield return StartCoroutine(_activeUnit.AttackSmallestEnemyInRange());
                    _activeUnit.actionsRemaining--;
                    yield return new WaitForEndOfFrame();
                }
            }
        }
    }

    /// <summary>
    /// Logs the names of the given units on one line.
    /// </summary>
    private void printUnits(List<BaseUnit> units)
    {
        string unitsStr = "units: ";
        foreach (BaseUnit unit in units) {
            unitsStr += unit.getName();
            unitsStr += " ";
        }
        Debug.Log(unitsStr);
    }

    /// <summary>
    /// This function sorts the finished units to the front of the list, the player doesn't need to
    /// see them every turn. Also it makes it easier to find the next unit to select since we can
    /// assume that if a unit is unfinished all units after it are also unfinished (so we don't have
    /// to iterate over the entire list to find the next unit to select).
    /// </summary>
    /// <param name="u"></param>
    private void SortFinishedUnits(BaseUnit u)
    {
        // With [A finished, B, C, D] and C being finished, the first unfinished index is 1, so C
        // moves there and the list becomes [A, C, B, D].
        List<BaseUnit> units = players[_currentPlayerId].units;
        int i = 0;
        for (; i < units.Count; i++) {
            if (!units[i].finished) {
                break; // As soon as an unfinished unit is found, we can stop
            }
        }
        // The unit being finished is still unfinished here, so a first unfinished index is always
        // found when the unit is in this list.
        if (i < units.Count) {
            int uIndex = FindUnitInList(units, u);
            if (uIndex != i) {
                units.RemoveAt(uIndex);
                units.Insert(i, u);
            }
        }
    }

    //Finds the index of a given BaseUnit object in a list. 
    private int FindUnitInList(List<BaseUnit> units, BaseUnit u)
    {
        // Finds the unit by reference equality and returns -1 when it is not in the list.
        return units.FindIndex(0, units.Count, (BaseUnit u1) => u == u1);
    }

    // old version
    private void DoEnemyTurn()
    {
        // Moves each of player 1's units randomly and then fires PhaseChanged.
        foreach (BaseUnit unit in players[1].units) {
            unit.PerformMoveRandom();
        }
        PhaseChanged.Invoke();
    }


    // undos the first move of the active unit
    public void Undo()
    {
        if (_activeUnit != null) {
            // Undo is refused once the unit has used any action, comparing remaining actions with
            // its definition's action count.
            if (_activeUnit.actionsRemaining != _activeUnit.unitType.definition.actions) {
                Debug.LogWarning("tried to undo after an action was performed");
                return;
            }

            // Credits are restored and the unit redrawn from its saved links before control
            // returns to WithinPlayerTurn to wait for input again.
            EmptyPurgatoryItemsOntoBoard();
            _activeUnit.ClearFriendlySprites();
            _activeUnit.UnDrawTiles();
            _activeUnit.ResetUnitFromSavedLinksForUndo(savedLinksForUndo);
            _activeUnit.refreshUnit();
            _activeUnit.DrawTiles();
            _activeUnit.ClearFriendlySprites();

            Debug.Log("my size now " + _activeUnit.size);
            WithinPlayerTurn();
        }
    }

    
    // phase machine changes
    private void SetCurrentPhase(phase p)
    {
        currentPhase = p;
        OnPhaseUpdated?.Invoke(p);
    }

    /// <summary>
    /// Refreshes every unit of both players, hands the turn back to the human player and counts the
    /// round.
    /// </summary>
    public void GoToNextRound()
    {
        Debug.Log(" New round ");
        RefreshAllUnits();
        _currentPlayerId = PLAYER_ID;
        roundsPlayed++;
    }

    public void GoNextPlayer()
    {
        Debug.Log(" Going to next player ");
        ClearAllCheckmarks(_currentPlayerId);
        // With two players, 0 goes to 1, and 1 goes to 2, which equals the player count and wraps
        // to a new round starting at 0.
        _currentPlayerId++;
        if (_currentPlayerId == players.Count) {
            GoToNextRound();
        }

        if (getCurrentPlayer().isHuman) {
            SetCurrentPhase(phase.PlayerTurn);
        } else {
            SetCurrentInteractionMode(interactionMode.AiTurn);
            SetCurrentPhase(phase.AiTurn);
        }

        NextUnit();
    }

    private static int numberOfAliveUnits(List<BaseUnit> units)
    {
        int alive = 0;
        foreach (BaseUnit unit in units) {
            if (!unit.isDead) {
                alive++;
            }
        }
        return alive;
    }

    /// <summary>
    /// Ends the match as a defeat on demand, with no credit payout.
    /// </summary>
    public void OnClickForceEndMatch()
    {
        // needed for a 'force game over' emergency quit
        StaticInstance<SoundManager>.Instance.PlaySound(StaticInstance<SoundManager>.Instance.defeat);
        SetCurrentPhase(phase.MatchEndedDefeat);
        MatchEnded(false);
    }

    // match ends and the player goes to victory screen
    public void ForceEndMatchVictory()
    {
        StaticInstance<SoundManager>.Instance.PlaySound(StaticInstance<SoundManager>.Instance.victory);
        SetCurrentPhase(phase.MatchEndedVictory);
        MatchEnded(true);
    }

    //CheckForMatchEnd broadcasts the MatchOver event. 
    private bool CheckForMatchEnd()
    {
        // Defeat is checked first; when the level has data objectives, victory comes only from
        // collecting all of them and enemy elimination is not checked.
        if (numberOfAliveUnits(getInFactionUnits(player.faction)) == 0) {
            StaticInstance<SoundManager>.Instance.PlaySound(StaticInstance<SoundManager>.Instance.defeat);
            SetCurrentPhase(phase.MatchEndedDefeat);
            MatchEnded(false);
            return true;
        } else if (_startingObjectiveCount > 0) {
            if (GetBoardItemCount(_dataObjectiveSO) == 0) {
                StaticInstance<SoundManager>.Instance.PlaySound(StaticInstance<SoundManager>.Instance.victory);
                SetCurrentPhase(phase.MatchEndedVictory);
                MatchEnded(true);
                return true;
            }
            return false;
        }
        else if (numberOfAliveUnits(getOutOfFactionUnits(player.faction)) == 0) {
            StaticInstance<SoundManager>.Instance.PlaySound(StaticInstance<SoundManager>.Instance.victory);
            SetCurrentPhase(phase.MatchEndedVictory);
            MatchEnded(true);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Gathers the units of every player whose faction matches, dead ones included.
    /// </summary>
    public List<BaseUnit> getInFactionUnits(int faction)
    {
        List<BaseUnit> ret = new List<BaseUnit>();
        foreach (PlayerObj p in players) {
            if (p.faction == faction) {
                ret.AddRange(p.units);
            }
        }
        return ret;
    }
    public List<BaseUnit> getOutOfFactionUnits(int faction){
        List<BaseUnit> ret = new List<BaseUnit>();
        foreach (PlayerObj p in players) {
            if (p.faction != faction) {
                ret.AddRange(p.units);
            }
        }
        return ret;
    }
    public List<BaseUnit> GetAliveOutOfFactionUnits(int faction) {
        return getOutOfFactionUnits(faction).Where(u => !u.isDead).ToList();
    }
    public List<BaseUnit> GetAliveInFactionUnits(int faction) {
        return getInFactionUnits(faction).Where(u => !u.isDead).ToList();
    }

    /// <summary>
    /// Moves the credit from the board into purgatory so Undo can restore it, then shows a popup of
    /// its value 110 pixels up and right of the tile's screen position.
    /// </summary>
    public void PlayerCollectedCreditAt(int x, int y)
    {
        //remove from game, accumulate
        BoardItemSO itemType;
        if (GetBoardItems().TryGetValue(new Vector2Int(x, y), out itemType) && itemType == _creditSO) {
            RemoveBoardItemAt(x, y);
            PurgatoryBoardItemAt(x, y, itemType);
            int creditInPacketValue = 100;
            _creditItems.TryGetValue(new Vector2Int(x, y), out creditInPacketValue);

            StaticInstance<SoundManager>.Instance.PlaySound(StaticInstance<SoundManager>.Instance.credit);

            // show the credit acquired popup above the space
            Tile sqr = GetTileAt(x, y);
            Vector3 showMePos = StaticInstance<TopLevelGameManager>.Instance.camera2D.WorldToScreenPoint(sqr.gameObject.transform.position);
            Debug.Log("popup at " + showMePos.x + " " + showMePos.y);
            showMePos = showMePos + new Vector3(110, 110, 0);
            StaticInstance<TopLevelGameManager>.Instance.StartAppearPopup((int)(showMePos.x), (int)(showMePos.y), "credit.amt", creditInPacketValue + " Credits", 1f);

        } else {
            Debug.LogError("tried to collect credit but theres no credit here");
        }
    }

    public void PlayerCollectedDataObjectiveAt(int x, int y)
    {
        BoardItemSO itemType;
        if (GetBoardItems().TryGetValue(new Vector2Int(x, y), out itemType) && itemType == _dataObjectiveSO) {
            RemoveBoardItemAt(x, y);

            // A ping plays only while objectives remain; collecting the last one is handled by
            // CheckForMatchEnd on the next AdvanceState.
            int countRemain = GetBoardItemCount(_dataObjectiveSO);
            if (countRemain > 0) {
                StaticInstance<SoundManager>.Instance.PlaySound(StaticInstance<SoundManager>.Instance.ping);
            }

        } else {
            Debug.LogError("tried to dataobjective but theres no credit here");
        }
    }

    /// <summary>
    /// On victory, every credit whose cell no longer holds the credit item counts as collected:
    /// with credits of 350 and 500 and only the first picked up, 350 is added to the save; on
    /// defeat 0 is reported.
    /// </summary>
    private void MatchEnded(bool isVictory)
    {
        int accumlatedCredits = 0;

        if (isVictory) {
            // gets cash value of all collected credits
            foreach (KeyValuePair<Vector2Int, int> creditPair in GetAllCredits()) {
                if (_creditSO != GetBoardItemAt(creditPair.Key.x, creditPair.Key.y)) {
                    accumlatedCredits += creditPair.Value;
                }
            }
            StaticInstance<SaveManager>.Instance.AddPlayerCredits(accumlatedCredits);
        }

        StaticInstance<SoundManager>.Instance.StopMusic();
        Debug.Log("Match Ended");

        OnMatchEnded?.Invoke(isVictory, accumlatedCredits);

        roundsPlayed = 0;
        MatchOverEvent.Raise();
    }

    /// <summary>
    /// Hides the finished checkmark on each unit of the given player as its turn ends.
    /// </summary>
    private void ClearAllCheckmarks(int playerId)
    {
        List<BaseUnit> playerUnits = players[playerId].units;

        foreach (BaseUnit u in playerUnits) {
            u.HideCheckmark();
        }
    }

    private void RefreshAllUnits()
    {
        foreach (PlayerObj player in players) {
            foreach (BaseUnit u in player.units) {
                u.refreshUnit();
            }
        }
    }

    /// <summary>
    /// Builds a one-line summary of round, player, active unit and modes, logged only when
    /// debugging is on.
    /// </summary>
    private void PrintGameState()
    {
        string rString = "round: " + roundsPlayed + " ";
        rString += "active Player: " + _currentPlayerId + "\n";

        if (_activeUnit != null) {
            rString += "active unit: " + _activeUnit.getName() + " ";
            rString += "moves: " + _activeUnit.movesRemaining;
            rString += " actions: " + _activeUnit.actionsRemaining + " ";
        }
        rString += "phase: " + currentPhase + " ";
        rString += "interaction Mode: " + currentInteraction + "\n";

        if (debugging) {
            Debug.Log(rString);
        }
    }

    /// <summary>
    /// Returns tiles row by row, y outer and x inner, holding null for any cell missing from
    /// _tiles.
    /// </summary>
    public List<Tile> getTilesAsList()
    {
        List<Tile> result = new List<Tile>();
        for (int y = 0; y < _height; y++) {
            for (int x = 0; x < _width; x++) {
                result.Add(GetTileAt(x, y));
            }
        }
        return result;
    }

    /// <summary>
    /// Lists units of player 0 first, then player 1, dead units included.
    /// </summary>
    public List<BaseUnit> getAllUnitsAsList()
    {
        List<BaseUnit> result = new List<BaseUnit>();
        foreach (PlayerObj player in players) {
            result.AddRange(player.units);
        }
        return result;
    }

    public string AskForCurrentPhaseDisplayName()
    {
        return currentPhase.ToString();
    }

    public void ActiveUnitDebug()
    {
        if (_activeUnit != null) {
            _activeUnit.UnitDebug();
        }
    }
}
