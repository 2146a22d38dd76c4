using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The board scene's top level: cameras, settings, dev mode, switching between the net map and the
/// board, popups, the cursor and the dialogue actor. Also turns the arrow keys and the right mouse
/// button into board and editor input.
/// </summary>
public class TopLevelGameManager : StaticInstance<TopLevelGameManager> {
    public Camera camera2D;
    public Camera camera3D;
    public SettingsMenu pauseMenu;

    [SerializeField] private Transform _playerActor;
    [SerializeField] private GameObject _alertPopupPrefab;
    [SerializeField] private Transform _popupParent;
    [SerializeField] private Image _cursor;
    [SerializeField] private GameObject _dialogSkipButton;
    [SerializeField] private ThemeSO _theme;

    private bool _mapView = true;

    private void Start() {
        pauseMenu.OnStart();
        camera3D.enabled = _mapView;
        camera2D.enabled = !_mapView;
        ShowDialogSkipButton(false);
        SetCursorSprite(null);
    }

    private void Update() {
        if (!_mapView) {
            Vector2Int dir = Vector2Int.zero;
            if (Input.GetKeyDown(KeyCode.UpArrow)) dir = Vector2Int.up;
            if (Input.GetKeyDown(KeyCode.DownArrow)) dir = Vector2Int.down;
            if (Input.GetKeyDown(KeyCode.LeftArrow)) dir = Vector2Int.left;
            if (Input.GetKeyDown(KeyCode.RightArrow)) dir = Vector2Int.right;
            if (dir != Vector2Int.zero) {
                StaticInstance<BoardGame>.Instance.OnDirKeyPress(dir);
            }
        }
        if (IsDevModeEnabled() && Input.GetMouseButtonDown(1)) {
            StaticInstance<InGameEditor>.Instance.OnClickRightMouse();
        }
    }

    /// <summary>Dev mode is the board's editor flag, which the editor sets before it acts on it.</summary>
    public bool IsDevModeEnabled() { return StaticInstance<BoardGame>.Instance.editorMode; }

    public bool IsMapView() { return _mapView; }

    public void ToggleMapBoardView() {
        _mapView = !_mapView;
        camera3D.enabled = _mapView;
        camera2D.enabled = !_mapView;
        StaticInstance<InGameEditor>.Instance.OnViewSwitched();
        if (_mapView) {
            StaticInstance<NetMapManager>.Instance.OnEnterNetmap();
        }
    }

    /// <summary>
    /// Switches to the board and starts the level.
    /// </summary>
    public void OnBeginLevel(TextAsset level) {
        if (_mapView) {
            ToggleMapBoardView();
        }
        StaticInstance<BoardGame>.Instance.InitMatchFromLevelJson(level);
    }

    /// <summary>
    /// The match-over event's response: back to the net map, with the node's popup.
    /// </summary>
    public void OnMatchOver() {
        if (!_mapView) {
            ToggleMapBoardView();
        }
        StaticInstance<NetMapManager>.Instance.OnEnterNetmapFromMatchEnd();
    }

    public void StartAppearPopup(int x, int y, string title, string message, float seconds) {
        GameObject popup = Instantiate(_alertPopupPrefab, _popupParent);
        popup.GetComponent<AlertPopupScript>().Setup(x, y, title, message, seconds);
    }

    /// <summary>
    /// 2 at a screen height of 1080 pixels.
    /// </summary>
    public float GetGlobalUIScale() {
        return Screen.height / 540f;
    }

    public bool ShouldUseClassicConnectors() { return pauseMenu.GetSettingClassicConnectors(); }
    public bool ShouldUseClassicCreditUndoGlitch() { return pauseMenu.GetSettingClassicCreditUndoGlitch(); }
    public bool IsDynamicBackgroundsEnabled() { return pauseMenu.GetSettingDynamicBackgrounds(); }
    public bool IsPauseMenuOpen() { return pauseMenu.IsOpen(); }

    /// <summary>
    /// A null sprite restores the plain cursor.
    /// </summary>
    public void SetCursorSprite(Sprite sprite) {
        SetCursorSprite(sprite, Color.white);
    }

    public void SetCursorSprite(Sprite sprite, Color color) {
        _cursor.sprite = sprite;
        _cursor.color = color;
        _cursor.gameObject.SetActive(sprite != null);
    }

    public void ShowDialogSkipButton(bool state) {
        _dialogSkipButton.SetActive(state);
    }

    public void SetDialogSkipButtonText(string text) {
        _dialogSkipButton.GetComponentInChildren<TMP_Text>(true).text = text;
    }

    public Transform GetPlayerActor() { return _playerActor; }

    public ThemeSO getTheme() { return _theme; }
}
