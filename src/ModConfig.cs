/*
 * JSON-serialisable setting holding the active campaign's name, empty by default.
 */
using System;

[Serializable]
public class ModConfig {
    public string active_campaign = "";
}
