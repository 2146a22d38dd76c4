using System;
using System.Collections.Generic;

/// <summary>
/// Individual item in a shop inventory
/// </summary>
[Serializable]
public class NodeShopItemData
{
    /// <summary>
    /// This is a name and not an asset reference, so it stays plain text in JSON.
    /// </summary>
    public string unitIdentifier;  // Name of the unit (will be resolved via ResourceManager)
    public int price;               // Price to purchase this unit
}

/// <summary>
/// Serializable configuration data for a node
/// Used for both in-game editor deserialization and external JSON editing
/// </summary>
[Serializable]
public class NodeConfigData
{
    // Core level information
    public string levelDisplayName;      // Friendly name shown in-game
    public string subtitle;               // Optional subtitle/tagline
    public string description;            // Level description/briefing
    
    // Company and level reference
    public string companyIdentifier;     // Which company/faction controls this level
    public string nodeType;               // NodeType enum name (Battle, Shop, Boss, etc.)
    
    // Level file reference (in Resources/Levels folder)
    public string levelAssetIdentifier;  // Filename without extension (e.g., "level05JON version3")
    public string levelName = "";
    
    // Battle gameplay properties
    public int securityLevel = -1;        // Threat level (1-4 for battles, -1 for non-battle nodes)
    public int reward = -1;               // Credit reward for completing (0+ for battles, -1 for non-battle)
    
    // Conversation scripts (Yarn files)
    public string duringBattleConvo;     // Yarn file for mid-battle dialogue
    
    // Master Shop Specific (for shop nodes grouped by company)
    public bool? isMasterShop;            // Whether this is a company's master shop
    public List<NodeShopItemData> shopItems; // Units available for purchase (master shops only)
}
