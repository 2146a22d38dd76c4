/*
 * Converts between the live board and LevelData, a JsonUtility snapshot, and reads and writes it
 * as JSON in the persistent data path or from Resources text assets. Saving lists tiles in board
 * order, then marks board items, upload spots and credits onto them and adds living units with
 * their links. Loading parses the JSON, lets the board rebuild itself, then tells the editor so it
 * can show the level name. A null or empty file name falls back to levelDefault.
 */
using System.Collections.Generic;
using System.IO;
using System;
using EasyButtons;
using UnityEngine;


/// <summary>
/// dx and dy come from the link's down neighbour and stay 0 when it has none.
/// </summary>
[Serializable]
public class SerialLink {
    public int x;
    public int y;
    public int dx;
    public int dy;
    
    
}
[Serializable]
public class SerialUnit {
    public string name;
    public int faction;
    
    public List<SerialLink> links = new List<SerialLink>();
    
}
[Serializable]
public class SerialCredit {
    public int x;
    public int y;
    public int value;
}

/// <summary>
/// As written on save, t holds the TerrainType as an int, i the board item, and d the decorative
/// index.
/// </summary>
[Serializable]
public class TileData {
    public int t;
    public BoardItem i;
    public int d;
}

[Serializable]
public class LevelData {
    public string name;
    public string company;
    public int height;
    public int width;
    public int securityLevel;
    
    public List<TileData> tiles = new List<TileData>();
    public List<SerialUnit> units = new List<SerialUnit>();
    public List<SerialCredit> credits = new List<SerialCredit>();
    public List<string> playerInventory = new List<string>();

    public TileData GetTileAt(int x, int y) {
        // Row-major: on a board of width 5, (2, 3) is index 2 + 3 * 5 = 17, so tiles must be
        // stored row by row.
        return this.tiles[x + y * this.width];
    }
        
    
}

public class LevelReader : Singleton<LevelReader> {

    [SerializeField] BoardGame _boardGame;
    [SerializeField] string levelName;
    [SerializeField] string fileName;
    string folder = "Assets/Resources/Levels";

    string GetFilePath() {
        string s = fileName;
        if (fileName == null || fileName == "") { s = "levelDefault"; }
        return Application.persistentDataPath + "/" + s + ".json";
    }
    string GetFilePath(string levelName) {
        string s = levelName;
        if (levelName == null || levelName == "") { s = "levelDefault"; }
        return Application.persistentDataPath + "/" + s + ".json";
    }

    void Write() {
        string json = JsonUtility.ToJson(createLevelDataFromBoardGameState(_boardGame));

        File.WriteAllText(GetFilePath(), json);
    }

    void Write(string levelName) {
        // Stored first because createLevelDataFromBoardGameState copies levelName into the saved
        // data.
        this.levelName = levelName;
        string json = JsonUtility.ToJson(createLevelDataFromBoardGameState(_boardGame));

        File.WriteAllText(GetFilePath(levelName), json);
    }

    public string GetCurrentLevelAsJSON(BoardGame boardGame) {
        return JsonUtility.ToJson(createLevelDataFromBoardGameState(boardGame));
    }

    /// <summary>
    /// Returns null when there is no board. The level name comes from this component's serialized
    /// field (the name last written), and the company comes from the editor's current backdrop.
    /// </summary>
    public LevelData createLevelDataFromBoardGameState(BoardGame board) { 
        if (board == null) {
            Debug.LogWarning("could not find board reference");
            return null;
        }
        LevelData levelData = new LevelData();
        levelData.height = board.getHeight();
        levelData.width = board.getWidth();
        levelData.name = levelName;
        // The company comes from the editor's current backdrop, not from the board.
        levelData.company = StaticInstance<InGameEditor>.Instance.GetCompany().GetName();
        levelData.playerInventory = new List<string>();
        if (board.GetLevelData()?.playerInventory != null) {
            Debug.Log("write player inv");
            levelData.playerInventory = board.GetLevelData().playerInventory;
        }

        // Tile order from getTilesAsList must match the x + y * width layout that GetTileAt uses
        // below.
        foreach (Tile t in board.getTilesAsList()) {
            
            TileData td = new TileData();
            td.t = (int) t.terrain;
            td.d = t.decorativeIndex;
            levelData.tiles.Add(td);
        }
        Dictionary<Vector2Int, int> credits = board.GetAllCredits();

        foreach (KeyValuePair<Vector2Int, BoardItemSO> bi in board.GetBoardItems()) {
            levelData.GetTileAt(bi.Key.x, bi.Key.y).i = bi.Value.itemType;
            
            if (bi.Value.itemType == BoardItem.Credit) {
                // A credit item saves 100 unless the board's credit map has an entry for that
                // tile.
                int c = 100;
                if (credits.ContainsKey(bi.Key)) {
                    credits.TryGetValue(bi.Key, out c);
                }
                SerialCredit sc = new SerialCredit();
                sc.x = bi.Key.x;
                sc.y = bi.Key.y;
                sc.value = c;
                levelData.credits.Add(sc);
            }
        }

        // Upload spots are written after board items, so on a shared tile the upload spot is what
        // gets saved.
        foreach(Vector2Int spot in board.GetLevelUploadSpots()) {
            levelData.GetTileAt(spot.x, spot.y).i = BoardItem.UploadSpot;
        }

        foreach (BaseUnit u in board.getAllUnitsAsList()) {
            // Dead units are left out of the save.
            if (!u.isDead) {
                levelData.units.Add(getSerialUnitFromBaseUnit(u));
            }
        }       
        return levelData;
    }

    
    public static SerialUnit getSerialUnitFromBaseUnit(BaseUnit u) {
        SerialUnit su = new SerialUnit();
        su.faction = u.faction;
        su.name = u.getName();
        su.links = getSerialLinksFromLinks(u.links);
        return su;
    }

    public static List<SerialLink> getSerialLinksFromLinks(List<Link> links) {
        List<SerialLink> sl = new List<SerialLink>();
        for (int i = 0; i < links.Count; i++) {
            Link l = links[i];
            SerialLink s = new SerialLink();
            s.x = l.x;
            s.y = l.y;
            if (l.down != null) {
                s.dx = l.down.x;
                s.dy = l.down.y;
            }
            sl.Add(s);
        }
        return sl;
    }

    void Start() {
    }

    void Update() {
    }

    [Button]
    void SaveLevelToFile() {
        if (!Application.isPlaying) {
            Debug.Log(" must be playing to save level state ");
            return;
        }
        Debug.Log(GetFilePath());
        Write();
    }

    public void SaveLevelToFileWithName(string levelName) {
        Write(levelName);
    }

    /// <summary>
    /// Needs play mode, a board reference and an existing file; if any is missing it logs and
    /// returns without loading.
    /// </summary>
    public void LoadLevelFromFileName(string levelName) {
        Debug.Log("loading " + levelName);
        if (!Application.isPlaying) {
            Debug.Log(" must be playing to load level state ");
            return;
        }
        if (_boardGame == null) {
            Debug.LogError("could not find board reference");
            return;
        }
        string filePath = GetFilePath(levelName);
        if (!File.Exists(filePath)) {
            Debug.LogWarning("Did not find levels.json at " + filePath);
            return;
        }

        string json = File.ReadAllText(filePath);
        LoadLevelFromJsonString(json);

    }

    public LevelData LoadLevelFromJsonString(string jsonString) {
        LevelData levelData = JsonUtility.FromJson<LevelData>(jsonString);
        // The board is rebuilt before the editor is told; setCompany is false here, so the
        // backdrop stays as it is.
        _boardGame.InitBoardGameStateFromLevelData(levelData);

        StaticInstance<InGameEditor>.Instance.OnLevelLoaded(levelData, false);

        return levelData;
    }


    public void LoadLevelFromFileAsset(TextAsset levelJSONTextAsset) {
        Debug.Log("loading " + levelJSONTextAsset.name);
        if (!Application.isPlaying) {
            Debug.Log(" must be playing to load level state ");
            return;
        }
        if (_boardGame == null) {
            Debug.LogError("could not find board reference");
            return;
        }
     
        string json = levelJSONTextAsset.text;
        LoadLevelFromJsonString(json);

    }

    public static LevelData GetLevelDataFromLevelAsset(TextAsset levelJSONTextAsset) {
        return JsonUtility.FromJson<LevelData>(levelJSONTextAsset.text);
    }

    public List<string> GetAllFilenames() {
        DirectoryInfo dir = new DirectoryInfo(Application.persistentDataPath + "/");
        // Only the file names are returned, without the folder. The extension matches in any case.
        FileInfo[] info = dir.GetFiles("*.JSON", new EnumerationOptions { MatchCasing = MatchCasing.CaseInsensitive });
        List<string> s = new List<string>();

        foreach (FileInfo f in info) {

            s.Add(f.Name);
                
        }
        return s;
    }
    public List<string> GetAllLevelAssets() {
        List<string> s = new List<string>();
        // Names of every TextAsset in a Resources Levels folder, in the form
        // LoadLevelFromTextAssetPath takes.
        foreach (TextAsset level in Resources.LoadAll<TextAsset>("Levels")) {
            s.Add(level.name);
        }
        return s;
    }

    public void LoadLevelFromTextAssetPath(string path) {
        LoadLevelFromFileAsset(Resources.Load<TextAsset>("Levels/" + path));
    }
}
