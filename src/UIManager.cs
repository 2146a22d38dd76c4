using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The battle UI: the roster of programs to upload, the unit info panel, the ability info and the
/// arrows that point at open upload spots.
/// </summary>
public class UIManager : StaticInstance<UIManager> {
    [SerializeField] private TierInventoryScript _roster;
    [SerializeField] private UnitInfoScript _unitInfo;
    [SerializeField] private GameObject _indicatorArrowPrefab;
    [SerializeField] private EnemyInfoScrollViewScript _enemyInfo;
    [SerializeField] private AbilityDefInfoScript _abilityDefInfo;

    private List<BaseUnitSO> _rosterUnits = new List<BaseUnitSO>();
    private BaseUnitSO _selectedProgram;
    private readonly List<GameObject> _arrows = new List<GameObject>();

    protected override void Awake() {
        base.Awake();
        BoardGame.OnPhaseUpdated += OnPhaseUpdated;
        _roster.onClickDelegate = OnClickRosterUnit;
    }

    private void OnDestroy() {
        BoardGame.OnPhaseUpdated -= OnPhaseUpdated;
    }

    /// <summary>
    /// Each new level starts the upload phase with a full roster: the level's own inventory when
    /// it names one, else the player's programs.
    /// </summary>
    private void OnPhaseUpdated(phase p) {
        if (p != phase.Init) return;
        _selectedProgram = null;
        List<string> levelInventory = StaticInstance<BoardGame>.Instance.GetLevelData()?.playerInventory;
        if (levelInventory != null && levelInventory.Count > 0) {
            _rosterUnits = new List<BaseUnitSO>();
            foreach (string unitName in levelInventory) {
                BaseUnitSO u = StaticInstance<ResourceManager>.Instance.getUnit(unitName);
                if (u != null) _rosterUnits.Add(u);
            }
        } else {
            _rosterUnits = StaticInstance<SaveManager>.Instance.GetCopyOfPlayerInventory();
        }
        _roster.SetContent(_rosterUnits);
        _enemyInfo.SetContent(StaticInstance<BoardGame>.Instance.getOutOfFactionUnits(BoardGame.PLAYER_ID).Select(u => u.unitType).Distinct().ToList());
        SetIndicatorArrows(!StaticInstance<TopLevelGameManager>.Instance.IsDevModeEnabled());
    }

    private void OnClickRosterUnit(BaseUnitSO unit) {
        _selectedProgram = unit;
        _unitInfo.gameObject.SetActive(true);
        _unitInfo.SetUnitInfo(unit, true);
    }

    /// <summary>
    /// In the upload phase, places the picked program at that upload spot; a program already there
    /// goes back to the roster.
    /// </summary>
    public void ClickTileAt(int x, int y) {
        if (_selectedProgram == null) return;
        BaseUnitSO displaced;
        if (!StaticInstance<BoardGame>.Instance.TryPlaceProgramAtUploadSpot(x, y, _selectedProgram, out displaced)) {
            return;
        }
        _rosterUnits.Remove(_selectedProgram);
        if (displaced != null) {
            _rosterUnits.Add(displaced);
        }
        _selectedProgram = null;
        _roster.SetContent(_rosterUnits);
        SetIndicatorArrows(_arrows.Count > 0);
    }

    public void SetUnitInfoText(BaseUnit unit) {
        _unitInfo.gameObject.SetActive(true);
        _unitInfo.SetUnitInfo(unit, true);
    }

    public void OnSetActiveUnit(BaseUnit unit) {
        SetUnitInfoText(unit);
        _unitInfo.SetUnitActionButtonDisplay(unit);
    }

    /// <summary>
    /// An action button: shows the active unit's action in the ability info panel.
    /// </summary>
    public void OnClickActionButton(int actionNum) {
        BaseUnit unit = StaticInstance<BoardGame>.Instance.GetActiveUnit();
        if (unit == null) return;
        _abilityDefInfo.SetText(unit.GetActionDefInstance(actionNum), unit.GetActionText(actionNum));
    }

    public void SetIndicatorArrows(bool state) {
        foreach (GameObject arrow in _arrows) {
            Destroy(arrow);
        }
        _arrows.Clear();
        if (!state) return;
        BoardGame board = StaticInstance<BoardGame>.Instance;
        foreach (Vector2Int spot in board.GetLevelUploadSpots()) {
            if (board.GetUnitAt(spot) == null) {
                Vector3 pos = board.GetTileAt(spot).Get3DCoordinate() + new Vector3(0, 1, -1);
                _arrows.Add(Instantiate(_indicatorArrowPrefab, pos, Quaternion.identity, transform));
            }
        }
    }
}
