/*
 * Represents one board cell. It draws a terrain background or decorative sprite, a unit head or a
 * body segment with connector arms, a board item, overlays, a checkmark and debug text. It also
 * forwards mouse input to BoardGame and the in-game editor, using its x, y grid coordinates. The
 * x, y coordinates also decide connector directions. Hover and the flashing selection border share
 * one highlight object, so leaving the tile keeps the border visible while
 * isActiveFlashingSelected is set.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

public class Tile : MonoBehaviour, IPointerClickHandler
{
    [SerializeField]
    private Color _baseColor, _offsetColor;

    [SerializeField]
    private SpriteRenderer _renderer;

    [SerializeField]
    private GameObject _activeUnitHighlight;

    [SerializeField]
    private GameObject _highlightCursor;

    [SerializeField]
    private GameObject _unit;

    [SerializeField]
    private SpriteRenderer _unitRenderer;

    [SerializeField]
    private GameObject _bodySide;

    [SerializeField]
    private GameObject _overlay;

    [SerializeField]
    private SpriteRenderer _overlayRenderer;

    [SerializeField]
    private GameObject _checkmark;

    [SerializeField]
    private GameObject _boardItem;

    [SerializeField]
    private SpriteRenderer _boardItemRenderer;

    [SerializeField]
    private GameObject _north;

    [SerializeField]
    private GameObject _south;

    [SerializeField] 
    private GameObject _east;

    [SerializeField]
    private GameObject _west;

    [SerializeField]
    private GameObject debuggingObj;

    /// <summary>
    /// Index into the editor's DecorativeTiles list; it changes only when SetDecorative accepts the
    /// index.
    /// </summary>
    public int decorativeIndex;    
    public BaseUnit unitRef;
    public BoardItemSO boardItem;

    /// <summary>
    /// While true, OnMouseExit leaves _activeUnitHighlight visible.
    /// </summary>
    public bool isActiveFlashingSelected;

    public int x, y;
    public TerrainType terrain;

    /// <summary>
    /// When true, hovering reports this tile's position to the in-game editor.
    /// </summary>
    private bool _shouldBroadcast;

    public void Init(bool isOffset)
    {
        // Chooses between the two serialized colors; SetTerrain later overwrites this color for
        // the open, nothing and impassable terrain types.
        _renderer.color = isOffset ? _offsetColor : _baseColor;
    }

    public Vector2Int GetPos()
    {
        return new Vector2Int(x, y);
    }

    public void SetShouldBroadcast(bool state)
    {
        _shouldBroadcast = state;
    }

    void OnMouseEnter()
    {
        // Hover always shows the highlight; OnMouseExit hides it again unless the tile is
        // flashing-selected.
        _activeUnitHighlight.SetActive(true);
        if (_shouldBroadcast)
        {
            StaticInstance<InGameEditor>.Instance.OnMouseEnterTile(new Vector2Int(x, y));
        }
    }

    private void OnMouseExit()
    {
        if (!isActiveFlashingSelected)
        {
            _activeUnitHighlight.SetActive(false);
        }
    }

    public void SetBorderFlashing(bool state)
    {
        _activeUnitHighlight.SetActive(state);
        isActiveFlashingSelected = state;
    }


    public void SetHighlight(bool state)
    {
        _highlightCursor.SetActive(state);
    }

    void OnMouseDown()
    {
        StaticInstance<BoardGame>.Instance.clickAt(x, y);
    }

    private void OnMouseOver()
    {
        // A right click through this path reaches the editor only when dev mode is on;
        // OnPointerClick below sends right clicks to the editor without that check whenever the
        // event system delivers pointer events to this tile.
        if (Input.GetMouseButtonDown(/*right mouse*/1))
        {
            Debug.Log("Tile onmouseover right click");
            if (StaticInstance<TopLevelGameManager>.Instance.IsDevModeEnabled())
            {
                StaticInstance<InGameEditor>.Instance.OnClickRightMouseTileAt(x, y);
            }    
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        Debug.Log("attempting click");
        if (eventData.button == PointerEventData.InputButton.Right)
        {
            Debug.Log("attempting right click");
            StaticInstance<InGameEditor>.Instance.OnClickRightMouseTileAt(x, y);
        }
    }

    public void SetBoardItem(BoardItemSO boardItemSO)
    {
        // Null clears the stored item and hides its object; any other value is stored and its
        // sprite is drawn.
        if(boardItemSO == null)
        {
            boardItem = null;
            _boardItem.SetActive(false);
            return;
        }

        boardItem = boardItemSO;
        drawBoardItem(boardItem.sprite);
    }

    public void drawSprite(Sprite s)
    {
        _unitRenderer.color = Color.white;
        _unitRenderer.sprite = s;
        _unit.SetActive(true);
    }




    public void drawBoardItem(Sprite s)
    {
        _boardItemRenderer.color = Color.white;
        _boardItemRenderer.sprite = s;
        _boardItem.SetActive(true);
    }

    public void drawHead(BaseUnit unit)
    {
        // The head sprite comes from the unit type; the side piece is hidden and the connector
        // arms are left as they are.
        unitRef = unit;
        _unitRenderer.sprite = unitRef.unitType.sprite;
        _unitRenderer.color = Color.white;
        _unit.SetActive(true);
        _bodySide.SetActive(false);
    }

    public void drawBody(BaseUnit unit, Link prev)
    {
        // Body segments take the type's main color for the body and its second color for the side
        // piece, then show the arm pointing at prev. Arms shown earlier stay on until
        // HideConnectors runs, through UnDrawUnit or SetConnectorsClassic.
        unitRef = unit;
        _unitRenderer.sprite = unitRef.unitType.bodySprite;
        _unitRenderer.color = unitRef.unitType.mainColor;
        _unit.SetActive(true);

        _bodySide.GetComponent<SpriteRenderer>().color = unitRef.unitType.secondColor;
        _bodySide.SetActive(true);
        SetConnector(prev);
    }

    public void SetConnectorsClassic(bool up, bool right) {
        // After hiding all four arms, shows the arms toward the right neighbour (x+1) and the
        // upper neighbour (y+1) as requested.
        HideConnectors();
        if (right) {
            SetConnector(new Link(x + 1, y));
        }
        if (up) {
            SetConnector(new Link(x, y + 1));
        }
    }

    //each tile shows the connector segment that points towards its previous link
    private void SetConnector(Link prev)
    {
        GameObject c = null;
        // Example: tile (3,4) with prev at (3,5) gives dir (0,1) and the north arm. A link that is
        // not exactly one step away along an axis, such as a diagonal or the tile itself, matches
        // no case and shows nothing.
        Vector2Int dir = new Vector2Int(prev.x - x, prev.y - y);
        if (dir.x == 0 && dir.y == 1)
        {
            c = _north;
        } else if (dir.x == 1 && dir.y == 0)
        {
            c = _east;
        } else if (dir.x == -1 && dir.y == 0)
        {
            c = _west;
        } else if (dir.x == 0 && dir.y == -1)
        {
            c = _south;
        }

        if(c != null)
        {
            // Needs unitRef to be set, because both colors come from its unit type.
            c.GetComponent<SpriteRenderer>().color = unitRef.unitType.mainColor;
            // GetComponentsInChildren includes the arm's own renderer, so index 1 relies on the
            // arm having a child renderer, found even if inactive, which gets the second color.
            c.GetComponentsInChildren<SpriteRenderer>(true)[1].color = unitRef.unitType.secondColor;
            c.SetActive(true);
        }
    }

    private void HideConnectors()
    {
        _north.SetActive(false);
        _south.SetActive(false);
        _east.SetActive(false);
        _west.SetActive(false);
    }

    public void UnDrawUnit()
    {
        // Resets every visual and color that the unit drawing touched, so the next draw starts
        // from white.
        HideConnectors();
        unitRef = null;
        _unitRenderer.color = Color.white;
        _unit.SetActive(false);
        _bodySide.SetActive(false);
        _bodySide.GetComponent<SpriteRenderer>().color = Color.white;
    }

    public void ShowOverlay(Sprite s, Color color)
    {
        _overlayRenderer.sprite = s;
        // Color.clear means the renderer keeps its current color rather than being tinted;
        // HideOverlay resets it to white.
        if(color != Color.clear)
        {
            _overlayRenderer.color = color;
        }
        _overlay.SetActive(true);
    }

    internal void ShowOverlay(Sprite sprite, Vector2Int dir, Color color)
    {
        // Rotates the overlay to face dir and then shows it as the two-argument overload does;
        // HideOverlay does not reset this rotation.
        _overlay.transform.rotation = G3Utils.GetSpriteQuaternionRotationFromDir(dir);
        ShowOverlay(sprite,color);
    }

    public void HideOverlay()
    {
        _overlayRenderer.color = Color.white;
        _overlay.SetActive(false);
        _overlayRenderer.sprite = null;
    }

    public void ShowCheckmark()
    {
        _checkmark.SetActive(true);
    }

    public void HideCheckmark()
    {
        _checkmark.SetActive(false);
    }

    public Vector3 Get3DCoordinate()
    {
        return this.transform.position;
    }


    public void OnValidate()
    {
        // Runs in the editor when inspector values change, so editing terrain there updates the
        // background renderer at once.
        SetTerrain(terrain);
    }

    public bool IsOpenTerrain()
    {
        return terrain == TerrainType.open;
    }

    public void SetTerrain(TerrainType t)
    {
        terrain = t;
        // Open and nothing both reset to the base color, but nothing hides the background.
        // Impassable shows a translucent red with blue 170/255 and alpha 80/255. A terrain value
        // with no case here only stores the terrain.
        switch (t)
        {
            case TerrainType.open:
                _renderer.enabled = true;
                _renderer.color = _baseColor;
                break;
            case TerrainType.nothing:
                _renderer.enabled = false;
                _renderer.color = _baseColor;
                break;
            case TerrainType.impassable:
                _renderer.enabled = true;
                var inprogressColor = Color.red;
                inprogressColor.b = (170f/255);
                inprogressColor.a = (80f/255);
                _renderer.color = inprogressColor;
                break;

        }
    }

    public void SetDecorative(int index)
    {
        // An index at or beyond the list count is ignored, leaving both the sprite and
        // decorativeIndex unchanged.
        if (index >= StaticInstance<InGameEditor>.Instance.DecorativeTiles.Count)
        {
            return;
        }
        var s = StaticInstance<InGameEditor>.Instance.DecorativeTiles[index];

        _renderer.sprite = s;
        decorativeIndex = index;
    }

    public void SetColorDebug(Color c)
    {
        // Reuses the board item renderer as a colored marker: any color that is not fully
        // transparent is set to half alpha, and a fully transparent one stays invisible.
        if(c.a != 0)
        {
            c.a = 0.5f;
        }
        _boardItemRenderer.color = c;
        _boardItemRenderer.enabled = true;
        _boardItem.SetActive(true);
    }

    public void SetUnitFlashing(bool toggle)
    {
        // Each of the three parts gets full alpha before its ShimmerScript is enabled or disabled,
        // so the part is opaque whatever alpha the effect last left.
        Color black = _unit.GetComponent<ShimmerScript>().spriteRenderer.color;
        black.a = 1;
        _unit.GetComponent<ShimmerScript>().spriteRenderer.color = black;
        _unit.GetComponent<ShimmerScript>().enabled = toggle;

        Color red = _bodySide.GetComponent<ShimmerScript>().spriteRenderer.color;
        red.a = 1;
        _bodySide.GetComponent<ShimmerScript>().spriteRenderer.color = red;
        _bodySide.GetComponent<ShimmerScript>().enabled = toggle;

        Color bomb = _boardItem.GetComponent<ShimmerScript>().spriteRenderer.color;
        bomb.a = 1;
        _boardItem.GetComponent<ShimmerScript>().spriteRenderer.color = bomb;
        _boardItem.GetComponent<ShimmerScript>().enabled = toggle;
    }

    public void SetTailFlashing(bool toggle)
    {
        // Like SetUnitFlashing, but toggles FlashingEffectScript on each part.
        Color black = _unit.GetComponent<FlashingEffectScript>().spriteRenderer.color;
        black.a = 1;
        _unit.GetComponent<FlashingEffectScript>().spriteRenderer.color = black;
        _unit.GetComponent<FlashingEffectScript>().enabled = toggle;

        Color red = _bodySide.GetComponent<FlashingEffectScript>().spriteRenderer.color;
        red.a = 1;
        _bodySide.GetComponent<FlashingEffectScript>().spriteRenderer.color = red;
        _bodySide.GetComponent<FlashingEffectScript>().enabled = toggle;

        Color bomb = _boardItem.GetComponent<ShimmerScript>().spriteRenderer.color;
        bomb.a = 1;
        _boardItem.GetComponent<FlashingEffectScript>().spriteRenderer.color = bomb;
        _boardItem.GetComponent<FlashingEffectScript>().enabled = toggle;
    }

    public BaseUnit GetUnit()
    {
        return unitRef;
    }

    public void SetDebugging(bool t)
    {

        if (t)
        {
            debuggingObj.SetActive(true);

        }
        else
        {
            debuggingObj.SetActive(false);
        }
    }

    public void SetDebugText(string s)
    {
        debuggingObj.GetComponentInChildren<TMP_Text>().text = s;
    }

    public void SetVisible(bool state)
    {
        // Affects only the background renderer; the unit, item and overlay objects keep their
        // state.
        _renderer.enabled = state;
    }
}
