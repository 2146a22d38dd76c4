/*
 * Builds a lookup from level name to node override by reading one campaign's JSON file with
 * JsonUtility. A missing file, or a file without a node list, gives an empty dictionary rather
 * than an error.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Reads a campaign's node overrides: Campaigns/&lt;campaign&gt;/&lt;config&gt;.json under
/// persistentDataPath, a JSON object holding a list of nodes.
/// </summary>
public static class NetMapConfigLoader {
    [Serializable]
    private class NetMapConfig {
        public List<NodeConfigData> nodes = new List<NodeConfigData>();
    }

    public static Dictionary<string, NodeConfigData> LoadNodeOverrides(string configName, string campaignName) {
        var overrides = new Dictionary<string, NodeConfigData>();
        string path = Path.Combine(Application.persistentDataPath, "Campaigns", campaignName, configName + ".json");
        if (!File.Exists(path)) {
            return overrides;
        }
        NetMapConfig config = JsonUtility.FromJson<NetMapConfig>(File.ReadAllText(path));
        if (config?.nodes == null) {
            return overrides;
        }
        foreach (NodeConfigData node in config.nodes) {
            if (!string.IsNullOrEmpty(node.levelName)) {
                // Entries without a level name are skipped, and a repeated name keeps the last
                // entry in the list.
                overrides[node.levelName] = node;
            }
        }
        return overrides;
    }
}
