using System;
using System.Collections.Generic;

/// <summary>
/// One save game as written to its file.
/// </summary>
[Serializable]
public class SaveGameData {
    public string fileName;
    public int progress;
    public string campaignName;
    public bool midnight;
    public List<SerialNodeState> nodeStates = new List<SerialNodeState>();
    public int credits;
    public int securityLevel = 1;
    public List<string> inventory = new List<string>();
}
