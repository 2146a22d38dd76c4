using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>
/// Save games live in one folder under persistentDataPath, one &lt;name&gt;.json each.
/// </summary>
public static class SaveUtil {
    public static string GetSaveFolder() {
        string folder = Path.Combine(Application.persistentDataPath, "Saves");
        Directory.CreateDirectory(folder);
        return folder;
    }

    public static string GetSavePath(string name) {
        return Path.Combine(GetSaveFolder(), name + ".json");
    }

    public static bool DoesSaveExist(string name) {
        return File.Exists(GetSavePath(name));
    }

    public static SaveGameData LoadSave(string name) {
        if (!DoesSaveExist(name)) return null;
        return JsonUtility.FromJson<SaveGameData>(File.ReadAllText(GetSavePath(name)));
    }

    public static void WriteSave(SaveGameData data) {
        File.WriteAllText(GetSavePath(data.fileName), JsonUtility.ToJson(data, true));
    }

    /// <summary>
    /// Every save; newest first when asked, else by name.
    /// </summary>
    public static List<SaveGameData> GetAllSaveGames(bool newestFirst) {
        IEnumerable<FileInfo> files = new DirectoryInfo(GetSaveFolder()).GetFiles("*.json");
        files = newestFirst ? files.OrderByDescending(f => f.LastWriteTimeUtc) : files.OrderBy(f => f.Name);
        return files.Select(f => LoadSave(Path.GetFileNameWithoutExtension(f.Name))).Where(s => s != null).ToList();
    }

    /// <summary>
    /// The first free name of saveGame, saveGame1, saveGame2...
    /// </summary>
    public static string GetNextSaveGameName() {
        string name = "saveGame";
        for (int i = 1; DoesSaveExist(name); i++) {
            name = "saveGame" + i;
        }
        return name;
    }
}
