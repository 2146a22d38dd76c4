/*
 * On Start, it takes the last played save name from PlayerPrefs, loads that file through SaveUtil
 * or falls back to the starting inventory, and then hands the loaded data to the net map. Credits,
 * security level and inventory stay in memory until PerformSave, which gathers them with the net
 * map's node states into a SaveGameData and writes it out. Inventory units are stored by asset
 * name and resolved back through ResourceManager, whose catalogue is filled in its Awake.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the player's save: credits, security level, inventory, and the net map's state, which it
/// reads from the save's file at start and writes back on PerformSave.
/// </summary>
public class SaveManager : StaticInstance<SaveManager> {
    [SerializeField] private List<BaseUnitSO> _startingInventory = new List<BaseUnitSO>();

    private string _saveName;
    private int _credits;
    private int _securityLevel = 1;
    private List<BaseUnitSO> _inventory = new List<BaseUnitSO>();

    private void Start() {
        _saveName = PlayerPrefs.GetString("lastPlayedSave", "saveGame");
        SaveGameData data = SaveUtil.LoadSave(_saveName);
        if (data == null) {
            Debug.Log("new game " + _saveName);
            // Copying the list keeps later additions out of the serialized starting list.
            _inventory = new List<BaseUnitSO>(_startingInventory);
        } else {
            Debug.Log("loading save " + _saveName);
            _credits = data.credits;
            _securityLevel = data.securityLevel;
            _inventory = new List<BaseUnitSO>();
            foreach (string unitName in data.inventory) {
                BaseUnitSO u = StaticInstance<ResourceManager>.Instance.getUnit(unitName);
                // A stored name that no longer matches a unit is dropped, leaving only getUnit's
                // warning.
                if (u != null) _inventory.Add(u);
            }
        }
        // This runs on both branches; data is null for a new game.
        StaticInstance<NetMapManager>.Instance.InitNetMapSceneFromSaveData(data);
    }

    public int GetPlayerCredits() { return _credits; }

    public void AddPlayerCredits(int credits) { _credits += credits; }

    public int GetPlayerSecurityLevel() { return _securityLevel; }

    public void SetPlayerSecurityLevel(int level) { _securityLevel = level; }

    /// <summary>
    /// Callers get a copy, so changing it does not change the player's inventory.
    /// </summary>
    public List<BaseUnitSO> GetCopyOfPlayerInventory() { return new List<BaseUnitSO>(_inventory); }

    public void AddToPlayerInventory(BaseUnitSO unit) { _inventory.Add(unit); }

    public void AddToPlayerInventoryAndSave(BaseUnitSO unit) {
        AddToPlayerInventory(unit);
        PerformSave();
    }

    public SaveGameData FormSaveGameData() {
        NetMapManager netMap = StaticInstance<NetMapManager>.Instance;
        SaveGameData data = new SaveGameData();
        data.fileName = _saveName;
        data.credits = _credits;
        data.securityLevel = _securityLevel;
        foreach (BaseUnitSO u in _inventory) {
            data.inventory.Add(u.name);
        }
        data.midnight = netMap.IsMidnight();
        string campaign = netMap.GetActiveCampaignIdentifier();
        // The Default campaign is stored as an empty name.
        data.campaignName = campaign == "Default" ? "" : campaign;

        int battles = 0, beaten = 0;
        foreach (NetMapNodeScript node in netMap.GetAllNodes()) {
            // Every node is saved, shops included, with both its node state and its conversation
            // state.
            data.nodeStates.Add(new SerialNodeState { name = node.levelName, state = node.nodeState, convoState = node.convoState });
            if (node.nodeType == NodeType.Battle) {
                battles++;
                if (node.nodeState == NodeState.Beaten) beaten++;
            }
        }
        // This is an integer percentage rounded down: 2 of 3 battles beaten gives 200 / 3 = 66.
        // With no battle nodes it gives 0 instead of dividing by zero.
        data.progress = battles == 0 ? 0 : beaten * 100 / battles;
        return data;
    }

    public void PerformSave() {
        SaveUtil.WriteSave(FormSaveGameData());
        Debug.Log("saved " + _saveName);
    }
}
