/*
 * Copies five boolean settings from PlayerPrefs into toggles when OnStart runs, then hides the
 * panel; CloseMenu writes them back as 1 or 0. The getters read the toggles rather than
 * PlayerPrefs. A change made while the panel is open therefore applies at once, but it is stored
 * only when CloseMenu runs.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The settings panel; its toggles hold the player's settings, stored in PlayerPrefs.
/// </summary>
public class SettingsMenu : MonoBehaviour {
    [SerializeField] private Toggle _classicConnectors;
    [SerializeField] private Toggle _classicCreditUndoGlitch;
    [SerializeField] private Toggle _dynamicBackgrounds;
    [SerializeField] private Toggle _trappedSelfFix;
    [SerializeField] private Toggle _standstillFix;

    public void OnStart() {
        // Classic connectors and the credit undo glitch default to off; the other three settings
        // default to on when nothing is stored.
        _classicConnectors.isOn = PlayerPrefs.GetInt("classicConnectors", 0) == 1;
        _classicCreditUndoGlitch.isOn = PlayerPrefs.GetInt("classicCreditUndoGlitch", 0) == 1;
        _dynamicBackgrounds.isOn = PlayerPrefs.GetInt("dynamicBackgrounds", 1) == 1;
        _trappedSelfFix.isOn = PlayerPrefs.GetInt("trappedSelfFix", 1) == 1;
        _standstillFix.isOn = PlayerPrefs.GetInt("standstillFix", 1) == 1;
        // TopLevelGameManager calls OnStart from its Start, so the toggles hold stored values
        // before any getter is used.
        gameObject.SetActive(false);
    }

    public void OpenMenu() {
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Stores the toggles and closes the panel.
    /// </summary>
    public void CloseMenu() {
        PlayerPrefs.SetInt("classicConnectors", _classicConnectors.isOn ? 1 : 0);
        PlayerPrefs.SetInt("classicCreditUndoGlitch", _classicCreditUndoGlitch.isOn ? 1 : 0);
        PlayerPrefs.SetInt("dynamicBackgrounds", _dynamicBackgrounds.isOn ? 1 : 0);
        PlayerPrefs.SetInt("trappedSelfFix", _trappedSelfFix.isOn ? 1 : 0);
        PlayerPrefs.SetInt("standstillFix", _standstillFix.isOn ? 1 : 0);
        gameObject.SetActive(false);
    }

    public bool IsOpen() { return gameObject.activeSelf; }
    public bool GetSettingClassicConnectors() { return _classicConnectors.isOn; }
    public bool GetSettingClassicCreditUndoGlitch() { return _classicCreditUndoGlitch.isOn; }
    public bool GetSettingDynamicBackgrounds() { return _dynamicBackgrounds.isOn; }
    public bool GetSettingTrappedSelfFix() { return _trappedSelfFix.isOn; }
    public bool GetSettingStandstillFix() { return _standstillFix.isOn; }
}
