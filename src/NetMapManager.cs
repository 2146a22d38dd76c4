/*
 * Runs the campaign map screen: it holds the scene's map nodes, the map camera, node selection
 * with its info popup, the shop panel and the nightfall overlay, and hands battles to
 * TopLevelGameManager. In Awake it subscribes to match-end and dev-mode events and reads
 * mod_config.txt, which may select a campaign and load that campaign's per-node JSON overrides
 * into _nodeOverrides. InitNetMapSceneFromSaveData then gathers the nodes and restores their scene
 * values. It applies the overrides, lays saved node states over them, and sets states for nodes
 * the save lacks by following unlock links from _level1. _isInteractable gates camera drag and
 * zoom and is turned off while popups, shops, conversations or midnight are active.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using EasyButtons;
using Shapes;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static InGameEditor;

/// <summary>
/// Derives from Singleton, whose Awake runs through base.Awake below. The static helpers further
/// down still locate the instance with FindObjectOfType.
/// </summary>
public class NetMapManager : Singleton<NetMapManager>
{
    // Variables

    [Header("Campaign Export")]
    public string campaignExportName = "MyNewCampaign";

    /// <summary>
    /// Tooltip panel. Its child TMP_Text shows the selected node's title, its child Button is
    /// enabled when the node is selectable, and its child Image shows the locked or data sprite.
    /// </summary>
    [SerializeField]
    private GameObject _nodeTooltip;

    /// <summary>
    /// Shows "reward: N" for battle nodes and the node's subtitle for every other node type; see
    /// SelectNode.
    /// </summary>
    [SerializeField]
    private GameObject _nodeTooltipSubtitle;

    /// <summary>
    /// Loading panel that LaunchBattleLoading shows and GoToSelectedLevel hides once the level
    /// begins. Start hides it.
    /// </summary>
    [SerializeField]
    private GameObject _battleLoadingObj;

    [SerializeField]
    private GameObject _creditsObj;

    /// <summary>
    /// Shop panel. While it is active, OnConversationEnded leaves map input off, so a conversation
    /// that ends inside the shop does not reopen the map.
    /// </summary>
    [SerializeField]
    private GameObject _shopObj;

    /// <summary>
    /// Its PlayerUnitInventory is pointed at OnClickPlayerInventoryUnitImplementation in Start and
    /// refreshed by UpdateNetMapSceneFromSaveManagerState.
    /// </summary>
    [SerializeField]
    private GameObject _playerInventoryScroll;

    /// <summary>
    /// Update moves this object and reads its Camera for drag speed and zoom, while the bounds and
    /// screen math read TopLevelGameManager.camera3D. The two sets of figures only line up when
    /// both refer to the same camera.
    /// </summary>
    [SerializeField]
    private GameObject _netMapCamera;

    [SerializeField]
    private GameObject _contextMenu;

    [SerializeField]
    private GameObject _boardGameBackdropImage;

    /// <summary>
    /// Its world bounds are the area the camera view is clamped to in ApplyNetMapBounds.
    /// </summary>
    [SerializeField]
    private SpriteRenderer _netMapSpriteRenderer; // BACKGROUND

    /// <summary>
    /// One of three battle backdrops, with _prerenderImage and _boardGameBackdropImage;
    /// LaunchBattleLoading picks which one is active.
    /// </summary>
    [SerializeField]
    private GameObject _renderTextureBoardGame;

    [SerializeField]
    private GameObject _prerenderImage;

    /// <summary>
    /// Its active flag is the midnight state itself. IsMidnight reads it, so there is no separate
    /// bool to keep in step.
    /// </summary>
    [SerializeField]
    private GameObject _nightfallOverlay;

    /// <summary>
    /// The node that stays clickable at midnight, and the only node whose defeat can prime its
    /// conversation; see OnMatchEnded and SetInteractable.
    /// </summary>
    [SerializeField]
    private NetMapNodeScript _DisarrayHQNode;

    /// <summary>
    /// Shown only while dev mode is on; OnDevModeToggled sets its active state.
    /// </summary>
    [SerializeField]
    private NetMapNodeScript _MasterShop;

    /// <summary>
    /// When a save is loaded, each of these that is beaten raises the player's security level to at
    /// least 2, 3, 4 or 5 respectively. Null entries are skipped.
    /// </summary>
    [SerializeField]
    private NetMapNodeScript _secNode2, _secNode3, _secNode4, _secNode5;

    [SerializeField]
    GameObject _unitInfo;

    /// <summary>
    /// Root of the unlock graph: reachability starts here, and UnlockLevel1 acts on it.
    /// </summary>
    [SerializeField]
    NetMapNodeScript _level1;

    [SerializeField]
    private LevelInfoPopupScript _levelInfoPopupScript;

    [SerializeField]
    private GameObject _devModeUIObject;

    /// <summary>
    /// Materials handed out by GetMaterial according to node state.
    /// </summary>
    [SerializeField]
    private Material _bubbleGum, _covenant, _pearl;

    /// <summary>
    /// Returned by GetColor for the Beaten, Available and Locked states.
    /// </summary>
    public Color _pink;

    public Color _purple;

    public Color _cyan;

    ///// MAP
    private List<NetMapNodeScript> _allNodes = new List<NetMapNodeScript>();

    /// <summary>
    /// Tooltip icons chosen by GetNodeInfoSprite.
    /// </summary>
    [SerializeField]
    private Sprite _lockedSprite,
        _dataSprite,
        _shopSprite;

    [SerializeField]
    private NetMapNodeScript _smartHQ;

    /// <summary>
    /// Node the current action applies to. OnMatchEnded, OnClickPlayLevel, OpenShop,
    /// OnClickNodeCancel and GoToSelectedLevel read its members directly, so they need a node to be
    /// selected first.
    /// </summary>
    private NetMapNodeScript _selectedNode;

    /// <summary>
    /// Set together with _selectedNode. It is the node the level info popup describes, and the node
    /// OnConversationEnded updates.
    /// </summary>
    private NetMapNodeScript _lastSelectedNode;

    /// <summary>
    /// Lets OnNodeEntered unhover the previous node when another is entered.
    /// </summary>
    private NetMapNodeScript _lastHoveredNode;

    /// <summary>
    /// Built by LoadAllNodesFromScene, keyed by levelName, keeping the first node for duplicate
    /// names. The name lookups in this class scan _allNodes instead.
    /// </summary>
    private Dictionary<string, NetMapNodeScript> _nodesDict;

    /// <summary>
    /// Pose that ResetCamera copies back onto the map camera.
    /// </summary>
    [SerializeField]
    private TransformData _originalCameraTransform;

    /// <summary>
    /// Captured from the camera in Start, before any panning or zoom.
    /// </summary>
    private TransformData _savedInitialCameraTransform;

    ///// MAP
    Plane m_Plane;

    /// <summary>
    /// Clips that PlayNodeSelectAudio plays in turn, one per hovered node.
    /// </summary>
    [SerializeField]
    private List<AudioClip> _nodeSelectAudios;

    private int _nodeSelectAudioIndex = 0;
    /// <summary>
    /// Starts false and becomes true in OnEnterNetmap. It gates mouse drag, drag release and zoom
    /// in Update, but keyboard panning does not check it.
    /// </summary>
    private bool _isInteractable = false;

    /// <summary>
    /// "Default" means no campaign. SaveModConfig writes it as an empty string, and ChangeCampaign
    /// does the same when tagging save data.
    /// </summary>
    private string _activeCampaignIdentifier = "Default";
    /// <summary>
    /// Overrides for the active campaign, keyed by levelName. Null or empty means the nodes keep
    /// their scene values.
    /// </summary>
    private Dictionary<string, NodeConfigData> _nodeOverrides = null;
    // Puts a node's scene values back, so that a campaign's overrides start from them
    private Dictionary<NetMapNodeScript, System.Action> _restoreSceneValues = new Dictionary<NetMapNodeScript, System.Action>();

    //map camera
    Vector3 mouseCurrentPos;

    Vector3 mouseClickPos;

    /// <summary>
    /// Vector3.zero means no drag is in progress. The first frame of a drag seeds it from the
    /// mouse, so that frame moves nothing, and releasing a button resets it to zero.
    /// </summary>
    Vector3 mousePrevPos;

    /// <summary>
    /// Runs after Awake, so LoadModConfig has already picked a campaign. It puts the screen into
    /// its idle state and builds the y=0 plane through the origin that DragNode and OnClickNode
    /// cast rays against.
    /// </summary>
    private void Start()
    {
        _savedInitialCameraTransform = new TransformData(_netMapCamera.transform);

        // tooltip
        _nodeTooltip.GetComponentInChildren<TMP_Text>().text = "select a node";

        _nodeTooltip.GetComponentInChildren<Button>().interactable = false;

        // more start-time initialization
        _battleLoadingObj.SetActive(false);
        _shopObj.SetActive(false);
        // Forces the dev-mode UI and the master shop off at startup, whatever the dev-mode setting
        // is; a later toggle event turns them back on.
        OnDevModeToggled(false);

        //for raycast
        m_Plane = new Plane(Vector3.up, Vector3.zero);

        // Gives the live render texture and the prerendered image different local z offsets (-2
        // and -2.1), so they never share a depth.
        _renderTextureBoardGame.gameObject.transform.localPosition = new Vector3(0, 0, -2f);
        _prerenderImage.gameObject.transform.localPosition = new Vector3(0, 0, -2.1f);
        _unitInfo.SetActive(false);

        // Clicks on inventory units come back here to play a sound and open the unit info panel.
        _playerInventoryScroll.GetComponent<PlayerUnitInventory>().onClickDelegate =
            OnClickPlayerInventoryUnitImplementation;

        _levelInfoPopupScript.Hide();
    }

    public bool IsInteractable()
    {
        return _isInteractable;
    }

    // Click on a unit in the player inventory
    public void OnClickPlayerInventoryUnitImplementation(BaseUnitSO u)
    {
        StaticInstance<SoundManager>.Instance.PlaySound(
            StaticInstance<SoundManager>.Instance.battleSelect
        );
        SetUnitInfoText(u);
    }

    public void SetUnitInfoText(BaseUnitSO u)
    {
        _unitInfo.SetActive(true);
        _unitInfo.GetComponent<UnitInfoScript>().SetUnitInfo(u, true);
    }

    /// <summary>
    /// LoadModConfig runs here, before Start and before any save data is applied, so a campaign
    /// named in mod_config.txt is already active when InitNetMapSceneFromSaveData runs. Both static
    /// event subscriptions are undone in OnDestroy.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        BoardGame.OnMatchEnded += OnMatchEnded;
        InGameEditor.OnDevModeToggled += OnDevModeToggled;

        LoadModConfig();
    }

    /// <summary>
    /// Removes the same two handlers, so the static events stop calling this manager once it is
    /// destroyed.
    /// </summary>
    void OnDestroy()
    {
        BoardGame.OnMatchEnded -= OnMatchEnded;
        InGameEditor.OnDevModeToggled -= OnDevModeToggled;
    }

    #region => Map View
    private Bounds GetCameraBounds()
    {
        return _netMapSpriteRenderer.bounds;
    }

    /// <summary>
    /// Clamps a camera position so that the orthographic view stays inside the background sprite.
    /// Example: sprite x from -20 to 20, orthoSize 5 and aspect 16/9 give a half-width of about
    /// 8.89, so x is limited to about -11.11..11.11.
    /// </summary>
    private Vector3 ApplyNetMapBounds(Vector3 targetPos, float orthoSize = 0)
    {
        var _camera = StaticInstance<TopLevelGameManager>.Instance.camera3D;
        // Zero is the marker for "use the current size". Zoom code passes the size it is tweening
        // toward, so it clamps against the final view.
        if (orthoSize == 0)
            orthoSize = _camera.orthographicSize;

        var bounds = GetCameraBounds();
        float verticalSize = orthoSize;
        float horizontalSize = orthoSize * _camera.aspect;

        // Shrinks the sprite bounds inward by the camera's half-extents so the view edge never
        // leaves the map.
        bounds.SetMinMax(
            new Vector3(
                bounds.min.x + horizontalSize,
                bounds.min.y + verticalSize
            ),
            new Vector3(bounds.max.x - horizontalSize, bounds.max.y - verticalSize, 0)
        );

        // z passes through unchanged, so the camera's depth is never clamped.
        return new Vector3(
            Mathf.Clamp(targetPos.x, bounds.min.x, bounds.max.x),
            Mathf.Clamp(targetPos.y, bounds.min.y, bounds.max.y),
            targetPos.z
        );
    }

    /// <summary>
    /// Advances the index before playing, so the first call plays index 1 when there are two or
    /// more clips and wraps to 0 past the end. With one clip it stays on 0; with none the index
    /// resets and nothing plays.
    /// </summary>
    public void PlayNodeSelectAudio()
    {
        _nodeSelectAudioIndex++;
        if (_nodeSelectAudioIndex >= _nodeSelectAudios.Count)
        {
            _nodeSelectAudioIndex = 0;
        }

        if (_nodeSelectAudios.Count > 0)
        {
            StaticInstance<SoundManager>.Instance.PlaySound(
                _nodeSelectAudios[_nodeSelectAudioIndex]
            );
        }
    }

    /// <summary>
    /// Does nothing outside map view. Each frame it pans from the keys, then drags while any mouse
    /// button is held over non-UI space, then zooms from the wheel or from Q/E.
    /// </summary>
    private void Update()
    {
        if (!StaticInstance<TopLevelGameManager>.Instance.IsMapView())
        {
            return;
        }

        // Keyboard movement
        Vector2 move = Vector2.zero;

        // Opposite keys held together cancel out; the input is not normalised, so a diagonal moves
        // about 1.41 times faster than a single axis.
        if (Input.GetKey(KeyCode.W) || Input.GetKey(KeyCode.UpArrow))
            move.y += 1;
        if (Input.GetKey(KeyCode.A) || Input.GetKey(KeyCode.LeftArrow))
            move.x -= 1;
        if (Input.GetKey(KeyCode.S) || Input.GetKey(KeyCode.DownArrow))
            move.y -= 1;
        if (Input.GetKey(KeyCode.D) || Input.GetKey(KeyCode.RightArrow))
            move.x += 1;

        var t = _netMapCamera.transform;
        var pos = t.position;
        // Works out to 550/32, about 17.19 world units per second on each held axis, scaled by
        // frame time.
        float mapViewMoveSpeed = Time.deltaTime * 550;
        move *= mapViewMoveSpeed * 1f / 32;
        // TransformVector maps the input onto the camera's own axes, so panning follows the
        // camera's orientation.
        pos += t.TransformVector(move.x, move.y, 0);
        pos = ApplyNetMapBounds(pos);
        t.position = pos;

        // Dev Mode mouse drag movement
        var _camera = _netMapCamera.GetComponent<UnityEngine.Camera>();

        // Nested ifs: the drag runs only when input is enabled and at least one of the three mouse
        // buttons is held.
        if (IsInteractable())
            if (
                (
                    Input.GetKey(KeyCode.Mouse0)
                    || Input.GetKey(KeyCode.Mouse1)
                    || Input.GetKey(KeyCode.Mouse2)
                )
            )
            {
                // Skips pointers over UI, so pressing a button does not also pan the map.
                if (!EventSystem.current.IsPointerOverGameObject())
                {
                    if (mousePrevPos == Vector3.zero)
                        mousePrevPos = Input.mousePosition;

                    mouseCurrentPos = Input.mousePosition;

                    Vector3 dif = mouseCurrentPos - mousePrevPos;
                    mousePrevPos = mouseCurrentPos;

                    float orthoSize = _camera.orthographicSize;
                    // Drag speed grows with zoom. At orthoSize 8.4375 the factor is 8.4375 × 0.004
                    // + 0.001 ≈ 0.0348. scale normalises to a 540-pixel-tall view, so on a
                    // 1080-pixel screen each pixel counts half as much.
                    float velocity = orthoSize * 0.004f + 0.001f;
                    float scale = 540f / _camera.pixelHeight; ;

                    // The mouse delta is negated so the map moves with the cursor, as if grabbed.
                    // The drag starts from pos, which already includes this frame's keyboard
                    // movement.
                    Vector3 targetPos = pos + (velocity * scale) * t.TransformVector(
                        -dif.x,
                        -dif.y,
                        0
                    );

                    Vector3 targetPosOffset = ApplyNetMapBounds(targetPos);
                    t.position = targetPosOffset;
                }
            }
        // Releasing any mouse button ends the drag, so the next press seeds a fresh starting
        // point.
        if (IsInteractable())
            if (
                Input.GetKeyUp(KeyCode.Mouse0)
                || Input.GetKeyUp(KeyCode.Mouse1)
                || Input.GetKeyUp(KeyCode.Mouse2)
            )
            {
                mouseClickPos = new Vector3();
                mousePrevPos = new Vector3();
            }

        // Zoom
        float scrollDelta = 0;
        float mousePosX = Input.mousePosition.x;
        float mousePosY = Input.mousePosition.y;

        // Wheel zoom is ignored while the cursor is in the left 21.5% of the screen, for example
        // at x ≤ 412.8 on a 1920-pixel-wide screen.
        if (
            Input.mouseScrollDelta != Vector2.zero
            && mousePosX > .215f * Screen.width // Make sure the mouse is in the area of the pointclicker
        )
        {
            // Negated so that scrolling up (positive y) shrinks the orthographic size, which zooms
            // in.
            scrollDelta = -Input.mouseScrollDelta.y;
        }

        // E gives +2 (zoom out) and Q gives -2 (zoom in); a key press replaces any wheel value
        // from the same frame.
        if (Input.GetKeyDown(KeyCode.E))
        {
            scrollDelta = 2;
        }
        else if (Input.GetKeyDown(KeyCode.Q))
        {
            scrollDelta = -2;
        }

        // Requiring the sum to stay positive keeps a step from pushing the size to zero or below.
        if (IsInteractable() && scrollDelta != 0 && _camera.orthographicSize + scrollDelta > 0)
        {
            float alteredOrthoSize = 0;

            // The two zoom levels are 135/16 = 8.4375 and twice that, 16.875. A change starts only
            // when the size is exactly one of them, so input is ignored while a tween is between
            // them. Any negative delta heads to the smaller size and any positive delta to the
            // larger.
            float one = 135 / 16f;
            var two = one * 2;

            if (_camera.orthographicSize == one || _camera.orthographicSize == two)
                if (scrollDelta < 0)
                {
                    alteredOrthoSize = one;
                    LeanTween
                        .value(
                            _camera.gameObject,
                            (flt) =>
                            {
                                _camera.orthographicSize = flt;
                            },
                            _camera.orthographicSize,
                            alteredOrthoSize,
                            0.25f
                        )
                        .setEase(LeanTweenType.easeOutCubic);
                }
                else if (scrollDelta > 0)
                {
                    alteredOrthoSize = two;
                    LeanTween
                        .value(
                            _camera.gameObject,
                            (flt) =>
                            {
                                _camera.orthographicSize = flt;
                            },
                            _camera.orthographicSize,
                            alteredOrthoSize,
                            0.25f
                        )
                        .setEase(LeanTweenType.easeOutCubic);
                }

            // The camera position is clamped against the target size rather than the current one,
            // so zooming out near an edge slides the view back inside the map while the size
            // grows.
            if (alteredOrthoSize != 0)
            {
                var orthoPos = ApplyNetMapBounds(_camera.transform.position, alteredOrthoSize);
                LeanTween
                    .move(_camera.gameObject, orthoPos, 0.25f)
                    .setEase(LeanTweenType.easeOutCubic);
            }

            // Runs when the zoom begins, so the menu is placed using this frame's camera state.
            MoveContextMenu();
        }
    }

    #endregion

    #region => Node Tooltips
    /// <summary>
    /// Calls Unhover on the previous node before recording the new one, so only the latest entered
    /// node keeps its hover state from here. Re-entering the same node unhovers it and keeps it
    /// recorded.
    /// </summary>
    public void OnNodeEntered(NetMapNodeScript node)
    {
        if (_lastHoveredNode != null)
        {
            _lastHoveredNode.Unhover();
        }

        _lastHoveredNode = node;

        PlayNodeSelectAudio();
    }

    #endregion

    // Methods
    public bool IsNodeSelected()
    {
        return _selectedNode != null;
    }

    /// <summary>
    /// Selects the node without the sound, tooltip and popup that SelectNode provides, then acts as
    /// if Play were pressed. A null node is ignored.
    /// </summary>
    public void LaunchLevel(NetMapNodeScript node)
    {
        if (node != null)
        {
            _selectedNode = node;
            _lastSelectedNode = node;
            OnClickPlayLevel();
        }
    }

    /// <summary>
    /// While the left button is held, moves the selected node to where the mouse ray meets the y=0
    /// plane. Without a selection, or when the ray is parallel to the plane, nothing moves.
    /// </summary>
    void DragNode()
    {
        if (_selectedNode == null)
            return;

        if (Input.GetMouseButton(0))
        {
            Ray ray = StaticInstance<TopLevelGameManager>.Instance.camera3D.ScreenPointToRay(
                Input.mousePosition
            );

            float enter = 0.0f;

            if (m_Plane.Raycast(ray, out enter))
            {
                Vector3 hitPoint = ray.GetPoint(enter);
                _selectedNode.transform.position = hitPoint;
            }
        }
    }

    public NetMapNodeScript GetSelectedNode()
    {
        return _selectedNode;
    }

    // EVENTS: OnDevModeToggled
    public void OnDevModeToggled(bool state)
    {
        // The master shop node follows the dev-mode flag, and is set interactable in both cases so
        // that it responds whenever it is visible.
        _devModeUIObject.SetActive(state);
        _MasterShop.gameObject.SetActive(state);
        _MasterShop.SetInteractable(true);
    }

    /// <summary>
    /// Returns the stored list itself, so a caller that removes entries must copy it first, as
    /// InitNetMapSceneFromSaveData does. An empty list only logs an error.
    /// </summary>
    public List<NetMapNodeScript> GetAllNodes()
    {
        if (_allNodes.Count == 0)
        {
            Debug.LogError("tried to GetAllNodes but no nodes!");
        }
        return _allNodes;
    }

    /// <summary>
    /// Linear scan of _allNodes that returns the first node with that levelName, or null.
    /// </summary>
    public NetMapNodeScript GetNodeByName(string levelName)
    {
        return _allNodes.Find((NetMapNodeScript a) => a.levelName == levelName);
    }

    /// <summary>
    /// Acts on the root node _level1, calling Unlock and then Beaten.
    /// </summary>
    public void UnlockLevel1()
    {
        NetMapNodeScript l1 = _level1;
        l1.Unlock();
        l1.Beaten();
    }

    public void OnConversationStarted()
    {
        SetInteractable(false);
    }

    /// <summary>
    /// Restores map input unless the shop is open. The last selected node's conversation is marked
    /// Viewed, except for the HQ node before it is beaten, so that node's conversation can play
    /// again. Shop nodes are also unselected, and the game is saved in every case.
    /// </summary>
    public void OnConversationEnded()
    {
        if (_shopObj.activeSelf == false)
            SetInteractable(true);

        if (_lastSelectedNode != null)
        {
            if (
                _lastSelectedNode != _DisarrayHQNode
                || _lastSelectedNode.nodeState == NodeState.Beaten
            )
            {
                _lastSelectedNode.convoState = ConvoState.Viewed; // Do not repeat a shown conversation
            }

            if (_lastSelectedNode.nodeType == NodeType.Shop)
            {
                _lastSelectedNode.Unselect();
            }
        }

        StaticInstance<SaveManager>.Instance.PerformSave();
    }

    // "Run Convo" button on Level Node
    public void CheckAndRunPrimedConversations()
    {
        // Runs at most one primed conversation per call: the first in scene order. If more than
        // one is primed, it only logs an error. The node is selected first, so OnConversationEnded
        // updates that node afterwards.
        List<NetMapNodeScript> primed = GetAllNodes()
            .FindAll((NetMapNodeScript a) => a.convoState == ConvoState.Primed);
        if (primed.Count > 1)
        {
            Debug.LogError("We have more than one primed conversation!");
        }

        if (primed.Count > 0)
        {
            var n = primed[0];
            _selectedNode = n;
            _lastSelectedNode = n;
            n.RunConversation();
        }
    }

    public void OnClickPlayDialogDevMode()
    {
        _selectedNode?.PlayDialog();
    }

    /// <summary>
    /// Resets the node to Available first, so OnMatchEnded treats it as not yet beaten and takes
    /// the full victory path, including priming a Dormant conversation.
    /// </summary>
    public void OnClickWinLevelDevMode()
    {
        if (_selectedNode != null)
        {
            _selectedNode.nodeState = NodeState.Available;
            OnMatchEnded(true, 0);

            UpdateNetMapSceneFromSaveManagerState();

            OnEnterNetmapFromMatchEnd();
        }
    }

    // EVENT -> OnMatchEnded
    public void OnMatchEnded(bool isVictory, int additionalCreditsEarned)
    {
        // On victory the reward is paid every time, replays included, but only the first win marks
        // the node Beaten and primes a Dormant conversation. A defeat changes state only on the HQ
        // node at midnight, where it primes the conversation without beating the node. Each of
        // those cases saves.
        Debug.Log($"OnMatchEnded: victory = {isVictory}");

        if (isVictory)
        {
            //Victory
            StaticInstance<SaveManager>.Instance.AddPlayerCredits(_selectedNode.reward);
            var n = _selectedNode;

            // Standard nodes
            if (n.nodeState != NodeState.Beaten)
            {
                n.SetNodeState(NodeState.Beaten);
                if (n.convoState == ConvoState.Dormant)
                {
                    n.convoState = ConvoState.Primed;
                }
            }

            StaticInstance<SaveManager>.Instance.PerformSave();
        }
        else
        {
            //Defeat
            var n = _selectedNode;
            if (n == _DisarrayHQNode)
            {
                //Midnight EH
                if (IsMidnight())
                {
                    if (n.nodeState != NodeState.Beaten)
                    {
                        if (n.convoState == ConvoState.Dormant)
                        {
                            n.convoState = ConvoState.Primed;
                        }
                    }

                    StaticInstance<SaveManager>.Instance.PerformSave();
                }
            }
        }
    }

    /// <summary>
    /// Shows the popup in its post-match form with the buttons off. If the popup is then active,
    /// OnFinishMoveToNode repositions it and turns the buttons back on.
    /// </summary>
    public void OnEnterNetmapFromMatchEnd()
    {
        SetupAndShowLevelPopup(true);

        OnFinishMoveToNode();
    }

    public void ResetCamera()
    {
        _originalCameraTransform.ApplyTo(_netMapCamera.transform);
    }

    public void OnEnterNetmap()
    {
        // InitNetMapSceneFromSaveData calls this before applying midnight, so a midnight save
        // still ends with map input off.
        Debug.Log("OnEnterNetmap");
        _unitInfo.SetActive(false);
        _battleLoadingObj.GetComponent<BattleLoadingScript>()?.Hide();

        SetInteractable(true);
        UpdateNetMapSceneFromSaveManagerState();
        ShowContextMenu(false);
    }

    /// <summary>
    /// Refreshes the credits text and reloads the inventory contents from SaveManager.
    /// </summary>
    public void UpdateNetMapSceneFromSaveManagerState()
    {
        UpdateCreditsText();
        _playerInventoryScroll.GetComponentInChildren<PlayerUnitInventory>().GetContent();
    }

    /// <summary>
    /// Reads the overlay's active flag, so it reports the flickered value while FlashNightfall is
    /// running.
    /// </summary>
    public bool IsMidnight()
    {
        return _nightfallOverlay.activeSelf;
    }

    // List<NetMapNodeScript> _allNodes with NodeStates based on dictionary.
    public void InitNetMapSceneFromSaveData(SaveGameData saveData)
    {
        // 1. Load node components from the current scene into _allNodes
        LoadAllNodesFromScene();

        // 2. Determine and set the active campaign based on save data
        if (saveData != null && !string.IsNullOrEmpty(saveData.campaignName) && saveData.campaignName != "Default")
        {
            Debug.Log($"Setting campaign from save file: {saveData.campaignName}");
            // A save marked Default or with no name keeps whatever campaign mod_config.txt
            // selected in Awake. A save cannot switch back to scene defaults on its own.
            SetActiveCampaign(saveData.campaignName); // This loads/updates _nodeOverrides
        }

        // 3. Apply JSON overrides *after* loading scene nodes but *before* applying save state
        if (_nodeOverrides != null && _nodeOverrides.Count > 0)
        {
            Debug.Log($"Applying {_nodeOverrides.Count} node overrides from campaign '{_activeCampaignIdentifier}'.");
            ApplyJsonOverridesToNodes();
        }
        else
        {
             Debug.Log($"No campaign overrides to apply. Using scene defaults.");
        }

        // 4. Determine currently reachable nodes based on potentially overridden initial states
        List<NetMapNodeScript> reachableScene = GetAllReachableNodes();

        // 5. Apply saved node states from save file, overriding the scene/JSON defaults
        List<NetMapNodeScript> allNodes = new List<NetMapNodeScript>(GetAllNodes()); // Get nodes loaded from the scene
        // Nodes named in the save are removed from allNodes, which is a copy. The nodes left
        // afterwards are exactly those the save does not mention. Saved names that match no node
        // in the scene are logged and skipped.
        if (saveData?.nodeStates != null)
        {
            foreach (SerialNodeState nodeState in saveData.nodeStates)
            {
                var node = GetNodeByName(nodeState.name); 
                if (node)
                {
                    // Apply saved state directly, overriding defaults
                    node.SetNodeStateSolo(nodeState.state);
                    node.convoState = nodeState.convoState;
                    allNodes.Remove(node); // Mark as processed by save data
                }
                else
                {
                    Debug.LogWarning($"Couldn't find node in scene {nodeState.name} during save data application.");
                }
            }
        }

        // 6. Handle nodes that were NOT in the save file
        foreach (var node in allNodes)
        {
            // Uses the reachability from step 4, worked out from the states before the save was
            // applied. Only Hidden and Locked nodes are changed; Available, Beaten and any other
            // state stays as it is.
            bool isReachable = reachableScene.Contains(node);
            if (node.nodeState == NodeState.Hidden || node.nodeState == NodeState.Locked)
            {
                if (isReachable)
                {
                    Debug.Log($"Setting new/unsaved node '{node.levelDisplayName}' to Available.");
                    node.SetNodeStateSolo(NodeState.Available);
                    node.convoState = ConvoState.Dormant; // Ensure convo state is reset if needed
                }
                else
                {
                    Debug.Log($"Setting new/unsaved node '{node.levelDisplayName}' to Hidden/Locked.");
                    // Both Hidden nodes and unreachable Locked nodes end up Hidden here, with a
                    // Dormant conversation.
                    node.SetNodeStateSolo(NodeState.Hidden);
                    node.convoState = ConvoState.Dormant;
                }
            }
            Debug.Log($"Node state is: {node.levelDisplayName} {node.nodeState}");
        }

        // 7. Apply any necessary fixes based on final states
        CheckAndApplySecurityLevelFixes();

        // 8. Final UI updates
        OnEnterNetmap(); // Refreshes node visuals based on their FINAL states
        CheckAndRunPrimedConversations(); // Check for conversations based on final states

        // 9. Handle midnight state
        if (saveData != null && saveData.midnight)
        {
            // Runs last, so the input OnEnterNetmap turned on is switched off again by
            // SetMidnight.
            SetMidnight(true);
        }
    }

    /// <summary>
    /// Fills _allNodes with every NetMapNodeScript in the scene, inactive ones included, and
    /// returns that same list. The list stays empty until this runs from
    /// InitNetMapSceneFromSaveData, so lookups, interactivity toggles and overrides have no effect
    /// before then.
    /// </summary>
    private List<NetMapNodeScript> LoadAllNodesFromScene()
    {
        // Find all NetMapNodeScript components in the current scene
        NetMapNodeScript[] nodesInScene = FindObjectsOfType<NetMapNodeScript>(true);
        _allNodes.Clear(); // Clear previous list first
        _allNodes.AddRange(nodesInScene);

        // A node's scene values are kept the first time it is found, before any campaign
        // overrides them, and are put back each later time.
        foreach (var node in _allNodes)
        {
            // On later loads, such as after ChangeCampaign, the node is reset to the values
            // recorded the first time it was seen, and its billboard is refreshed. This happens
            // before the new overrides are applied, so a field the new campaign leaves unset does
            // not keep the previous campaign's value.
            if (_restoreSceneValues.TryGetValue(node, out System.Action restore))
            {
                restore();
                node.SetBillboardText();
                continue;
            }
            // The tuple records the values at first sight. shopItems is an array, so what is
            // restored is that same array reference.
            var v = (node.levelDisplayName, node.securityLevel, node.subtitle, node.description, node.reward, node.nodeType,
                node.duringBattleConvo, node.isMasterShop, node.company, node.levelJSONTextAsset, node.creditCount, node.shopItems);
            // The lambda captures node and v, so each entry restores only its own node's fields.
            _restoreSceneValues[node] = () => (node.levelDisplayName, node.securityLevel, node.subtitle, node.description, node.reward, node.nodeType,
                node.duringBattleConvo, node.isMasterShop, node.company, node.levelJSONTextAsset, node.creditCount, node.shopItems) = v;
        }

        // Populate the dictionary for lookups by levelName
         _nodesDict = _allNodes
            .Where(n => n != null && !string.IsNullOrEmpty(n.levelName)) 
            .GroupBy(n => n.levelName)
            .Select(g => {
                // Handle potential duplicates if naming is not unique
                if (g.Count() > 1) {
                    // The first node in search order wins for each name. Nodes with a null or
                    // empty levelName stay in _allNodes but are left out of the dictionary.
                    Debug.LogWarning($"Duplicate levelName found in scene: '{g.Key}'. Using the first instance encountered.");
                }
                return g.First(); // Select the first node for this levelName
            })
             .ToDictionary(
                 r => r.levelName, // Key is levelName
                 r => r // Value is the NetMapNodeScript component
             );

        if (_allNodes.Count > 0) {
             // The group count here includes null and empty names, so the two counts differ only
             // when some nodes lack a levelName. Only then is the summary logged.
             if (_nodesDict.Count != _allNodes.GroupBy(n => n.levelName).Count()) { // Check if dictionary size matches unique names
                Debug.Log($"LoadAllNodesFromScene: Found {_allNodes.Count} total node components, created dictionary with {_nodesDict.Count} unique levelNames.");
             }
        } else {
             Debug.LogWarning("LoadAllNodesFromScene: No NetMapNodeScript components found in the scene.");
        }


        return _allNodes;
    }

    #region => Nightfall
    /// <summary>
    /// EasyButtons attribute: exposes the method as a button in the inspector.
    /// </summary>
    [Button]
    public void ToggleNightfall()
    {
        SetMidnight(!IsMidnight());
    }

    /// <summary>
    /// Acts only when midnight is on, so a call while it is already off neither flashes the overlay
    /// nor re-enables input.
    /// </summary>
    public void SuperphreakLiftsMidnightIfStillUp()
    {
        if (IsMidnight())
        {
            SetMidnight(false);
        }
    }

    /// <summary>
    /// Plays the noise only when midnight is turned on.
    /// </summary>
    public void SetMidnight(bool state)
    {
        Debug.Log("Set midnight " + state);

        if (state)
        {
            //MIDNIGHT   
            StaticInstance<SoundManager>.Instance.PlaySound(
                StaticInstance<SoundManager>.Instance.disarrayNoise
            );
        }

        _nightfallOverlay.SetActive(state);
        // At midnight this disables every node, and the next line switches the HQ node back on;
        // that order leaves the HQ node as the only clickable one. When midnight ends, all nodes
        // are re-enabled.
        SetInteractable(!state);
        _DisarrayHQNode.SetInteractable(true);

        // The flash coroutine is started on the BoardGame instance, not on this component.
        StaticInstance<BoardGame>.Instance.StartCoroutine(FlashNightfall(state));
    }

    /// <summary>
    /// Flickers the overlay with shrinking gaps of 0.14, 0.12, 0.09 and 0.07 seconds, 0.42 seconds
    /// in all. SetMidnight has already set the state, so the first step flips it and the last step
    /// restores it.
    /// </summary>
    public IEnumerator FlashNightfall(bool state)
    {
        //FLASH!!!

        yield return new WaitForSeconds(0.14f);
        _nightfallOverlay.SetActive(!state);

        yield return new WaitForSeconds(0.12f);
        _nightfallOverlay.SetActive(state);

        yield return new WaitForSeconds(0.09f);
        _nightfallOverlay.SetActive(!state);

        yield return new WaitForSeconds(0.07f);
        _nightfallOverlay.SetActive(state);
    }
    #endregion

    /// <summary>
    /// Saves the unit, then shows a popup anchored at 15% of the width and 40% of the height in
    /// pixels, for example (288, 432) on 1920x1080. The refresh makes the new unit appear in the
    /// inventory list.
    /// </summary>
    public void GivePlayerUnitToInventory(BaseUnitSO baseUnitSO)
    {
        StaticInstance<SoundManager>.Instance.PlaySound(
            StaticInstance<SoundManager>.Instance.credit
        );
        StaticInstance<SaveManager>.Instance.AddToPlayerInventoryAndSave(baseUnitSO);
        StaticInstance<TopLevelGameManager>.Instance.StartAppearPopup(
            (int)(0.15f * Screen.width),
            (int)(0.40f * Screen.height),
            "received",
            "acquired " + baseUnitSO.getName(),
            1.5f
        );
        UpdateNetMapSceneFromSaveManagerState();
    }

    /// <summary>
    /// The popup sits at 85% of the width and 23% of the height, for example (1632, 248) on
    /// 1920x1080 after truncation.
    /// </summary>
    public void SetSecurityLevelAndPopup(int securityLevel)
    {
        StaticInstance<SaveManager>.Instance.SetPlayerSecurityLevel(securityLevel);
        StaticInstance<TopLevelGameManager>.Instance.StartAppearPopup(
            (int)(0.85f * Screen.width),
            (int)(0.23f * Screen.height),
            "received",
            "acquired Security Level " + securityLevel,
            2f
        );
    }

    /// <summary>
    /// Keeps x and z and replaces y with the given value.
    /// </summary>
    public void SetUnitInfoHeight(int height)
    {
        Vector3 loc = _unitInfo.transform.position;
        loc.y = height;
        _unitInfo.transform.position = loc;
    }

    public void OnClickNode(NetMapNodeScript node, Transform transform)
    {
        // The camera tween starts before selection. SelectNode then shows the popup and turns map
        // input off, and the tween's completion moves the popup onto the node's final screen
        // position.
        MoveToNode(node, true);
        SelectNode(node, transform);

        Vector3 screenCenter = new Vector3(0.6f, 0.5f, 0);
        Ray camRay = StaticInstance<TopLevelGameManager>.Instance.camera3D.ScreenPointToRay(
            screenCenter
        );

        float enter = 0.0f;

        if (m_Plane.Raycast(camRay, out enter))
        {
            Vector3 hitPoint = camRay.GetPoint(enter);

            Vector3 diff = node.transform.position - hitPoint;

            Vector3 moveToLocation =
                StaticInstance<TopLevelGameManager>.Instance.camera3D.transform.position + diff;
        }
    }

    /// <summary>
    /// Always contains _level1 whatever its state, followed by everything reachable through beaten
    /// nodes. A node reachable by two paths appears twice; callers here only use Contains.
    /// </summary>
    [Button]
    List<NetMapNodeScript> GetAllReachableNodes()
    {
        NetMapNodeScript l1 = _level1;
        List<NetMapNodeScript> reachable = new List<NetMapNodeScript>();
        reachable.Add(_level1);
        reachable.AddRange(GetMyReachableNodes(l1));
        Debug.Log(reachable.Count + " reachable nodes");
        return reachable;
    }

    /// <summary>
    /// A node's unlocks are added whether or not they are beaten, but the search only goes deeper
    /// through beaten ones. Example: _level1 beaten with unlocks A and B, A beaten with unlock C, B
    /// locked. The result is A, C, B, and GetAllReachableNodes puts _level1 in front.
    /// </summary>
    private List<NetMapNodeScript> GetMyReachableNodes(NetMapNodeScript node)
    {
        List<NetMapNodeScript> reachable = new List<NetMapNodeScript>();
        if ((node.nodeState == NodeState.Beaten))
        {
            foreach (NetMapNodeScript nextNode in node.unlocks)
            {
                reachable.Add(nextNode);
                reachable.AddRange(GetMyReachableNodes(nextNode));
            }
        }

        return reachable;
    }

    /// <summary>
    /// An unknown name does nothing; a match is moved to with a tween.
    /// </summary>
    public void MoveToNode(string nodeName)
    {
        var a = _allNodes.Find((NetMapNodeScript n) => n.levelName == nodeName);
        if (a != null)
        {
            MoveToNode(a, true);
        }
    }

    /// <summary>
    /// Rebuilds the whole reachable list on every call.
    /// </summary>
    public bool IsReachable(NetMapNodeScript node)
    {
        return GetAllReachableNodes().Contains(node);
    }

    public void UnHideAndMoveToNode(string nodeName)
    {
        var a = _allNodes.Find((NetMapNodeScript n) => n.levelName == nodeName);
        if (a != null)
        {
            // Beaten nodes keep their state. Others become Available if reachable now, or Locked
            // (not Hidden) if not, and the camera moves there in either case.
            if (a.nodeState != NodeState.Beaten)
            {
                if (IsReachable(a))
                {
                    a.SetNodeState(NodeState.Available);
                }
                else
                {
                    a.SetNodeState(NodeState.Locked);
                }
            }

            MoveToNode(a, true);
        }
    }

    /// <summary>
    /// An unknown name does nothing.
    /// </summary>
    public void SetNodeBeaten(string nodeName)
    {
        NetMapNodeScript node = GetNodeByName(nodeName);
        node?.SetNodeState(NodeState.Beaten);
    }

    /// <summary>
    /// Centres the camera on the node's x and y, clamped to the map. diff is how far the clamp
    /// pulled the camera off the node, and GetScreenPosMiddleOffset turns it into the node's
    /// expected screen position for the popup.
    /// </summary>
    public void MoveToNode(NetMapNodeScript node, bool useTween)
    {
        Transform nodeTransform = node.gameObject.transform;
        var camera = _netMapCamera.GetComponent<UnityEngine.Camera>();

        Vector3 cameraPosition = camera.transform.position;

        cameraPosition.x = nodeTransform.position.x;
        cameraPosition.y = nodeTransform.position.y;

        var beforePosition = cameraPosition;
        cameraPosition = ApplyNetMapBounds(cameraPosition);

        var diff = cameraPosition - beforePosition;
        Vector2Int levelInfoPos =
            GetScreenPosMiddleOffset(node, diff);

        if (useTween)
        {
            LeanTween
                .move(camera.gameObject, cameraPosition, 0.25f)
                .setEase(LeanTweenType.easeOutCubic);
            // Completion of the popup tween re-shows the popup at the node's final screen position
            // and enables its buttons.
            LeanTween
                .move(_levelInfoPopupScript.gameObject, levelInfoPos, 0.25f)
                .setEase(LeanTweenType.easeOutCubic)
                .setOnComplete(OnFinishMoveToNode);
        }
        else
        {
            // Without a tween only the camera moves; the popup is not repositioned and
            // OnFinishMoveToNode is not called.
            camera.transform.position = cameraPosition;
        }
    }

    /// <summary>
    /// Locked nodes can still be selected. Outside dev mode they only get a rattle sound and a
    /// disabled tooltip button, while the popup still opens.
    /// </summary>
    public void SelectNode(NetMapNodeScript node, Transform transform)
    {
        if (
            node.nodeState == NodeState.Locked
            && !StaticInstance<TopLevelGameManager>.Instance.IsDevModeEnabled()
        )
        {
            _nodeTooltip.GetComponentInChildren<Button>().interactable = false;
            StaticInstance<SoundManager>.Instance.PlaySound(
                StaticInstance<SoundManager>.Instance.rattleshort
            );
        }
        else
        {
            _nodeTooltip.GetComponentInChildren<Button>().interactable = true;
            StaticInstance<SoundManager>.Instance.PlaySound(
                StaticInstance<SoundManager>.Instance.activateUnitAudio
            );
        }

        // The previous node is unselected before the new one is stored. Selecting the same node
        // again calls Unselect on it and then keeps it as the selection.
        _selectedNode?.Unselect();

        _selectedNode = node;
        _lastSelectedNode = node;

        // Only show displayName if it has one
        string levelDisplayName = _selectedNode.levelDisplayName;
        // Falls back to levelName when the display name is null or empty.
        string titleStr =
            (levelDisplayName != null && levelDisplayName != "")
                ? levelDisplayName
                : _selectedNode.levelName;

        _nodeTooltip.GetComponentInChildren<TMP_Text>().text = titleStr;

        // subtitle
        if (_selectedNode.nodeType == NodeType.Battle)
        {
            _nodeTooltipSubtitle.GetComponent<TMP_Text>().text =
                "reward: " + _selectedNode.reward.ToString();
        }
        else
            _nodeTooltipSubtitle.GetComponent<TMP_Text>().text = _selectedNode.subtitle;

        _nodeTooltip.GetComponentInChildren<Image>().sprite = GetNodeInfoSprite(_selectedNode);

        // Opens the popup in its pre-play form, with the buttons on, and stops map input until it
        // is closed.
        SetupAndShowLevelPopup(false);
    }

    /// <summary>
    /// after=true is the post-match form and starts with the buttons disabled. The position comes
    /// from _lastSelectedNode, which matches _selectedNode after SelectNode or LaunchLevel.
    /// </summary>
    public void SetupAndShowLevelPopup(bool after)
    {
        _levelInfoPopupScript.Setup(_lastSelectedNode, after);
        Vector2Int pos = GetLevelInfoScreenPos(_lastSelectedNode);
        _levelInfoPopupScript.Show(pos.x, pos.y);
        _levelInfoPopupScript.EnableDisableButtons(!after);
        // Turns map input off while the popup is open. OnClickNodeCancel, or the flows that follow
        // OnClickPlayLevel, turn it back on.
        SetInteractable(false);
    }

    /// <summary>
    /// Runs after a tween ends, once the camera has settled. It places the popup at the node's
    /// actual screen point and turns its buttons on, but only if the popup is still open.
    /// </summary>
    void OnFinishMoveToNode()
    {
        if (_levelInfoPopupScript.gameObject.activeSelf == true)
        {
            Vector2Int pos = GetLevelInfoScreenPos(_lastSelectedNode);
            _levelInfoPopupScript.Show(pos.x, pos.y);
            _levelInfoPopupScript.EnableDisableButtons(true);
        }
    }

    /// <summary>
    /// Flips the popup to the left of the node when it would run past the right edge of the screen.
    /// Example: 1920 px wide, UI scale 2, node at screen x 1800. offsetX is 1800 + 96 = 1896, the
    /// popup is 508 wide, and 1896 + 508 &gt; 1920, so pos.x moves left by 192 + 508 = 700.
    /// </summary>
    Vector2Int AddOffscreenToOffset(NetMapNodeScript node, Vector2Int pos, Vector3 diff)
    {
        var camera3D = StaticInstance<TopLevelGameManager>.Instance.camera3D;
        float orthoSize = camera3D.orthographicSize;
        var cameraHalfWidth = orthoSize * camera3D.aspect;
        var cameraHalfHeight = orthoSize;

        // Converts the world clamp offset to pixels: one camera half-width in world units equals
        // half the pixel width, and likewise for height.
        float diffX = diff.x / cameraHalfWidth * camera3D.pixelWidth / 2;
        float diffY = diff.y / cameraHalfHeight * camera3D.pixelHeight / 2;

        Vector2 nodeScreenPos = new Vector2(
            camera3D.pixelWidth / 2f - diffX,
            camera3D.pixelHeight / 2f - diffY
        );

        float offsetX = (int)(nodeScreenPos.x + .05f * camera3D.pixelWidth);

        // The global UI scale is truncated to an int, so a scale of 1.5 counts as 1 in both width
        // figures.
        int levelInfoScreenWidth = (int)StaticInstance<TopLevelGameManager>
            .Instance.GetGlobalUIScale();
        int levelInfoWidth = 254 * levelInfoScreenWidth;
        // The overflow test uses the node position estimated from diff, not the pos passed in, and
        // compares it with Screen.width.
        if (offsetX + levelInfoWidth > Screen.width)
        {
            int levelInfoRight = (int)(0.1f * levelInfoScreenWidth * 960);
            pos.x -= levelInfoRight + levelInfoWidth;
        }

        return pos;
    }

    /// <summary>
    /// Starts from the node's current screen point, 5% of the width to its right. It then checks
    /// overflow against where the node would sit with the camera centred on it, using the same
    /// clamp offset as MoveToNode.
    /// </summary>
    public Vector2Int GetLevelInfoScreenPos(NetMapNodeScript node)
    {
        Vector3 nodePos = node.transform.position;
        var camera = StaticInstance<TopLevelGameManager>.Instance.camera3D;

        Vector3 nodeScreenPos = camera.WorldToScreenPoint(nodePos);

        float offsetRight = .05f * camera.pixelWidth;

        Vector2Int pos = new Vector2Int((int)(nodeScreenPos.x + offsetRight), (int)nodeScreenPos.y);

        Transform nodeTransform = node.gameObject.transform;

        Vector3 cameraPosition = camera.transform.position;

        cameraPosition.x = nodeTransform.position.x;
        cameraPosition.y = nodeTransform.position.y;

        var beforePosition = cameraPosition;

        cameraPosition = ApplyNetMapBounds(cameraPosition);

        var diff = cameraPosition - beforePosition;

        pos = AddOffscreenToOffset(node, pos, diff);

        return pos;
    }

    /// <summary>
    /// Predicts the node's screen position once the camera has centred on it: the screen centre
    /// minus the clamp offset in pixels. Example: 1920x1080, orthoSize 8.4375, aspect 16/9 gives a
    /// half-width of 15. A clamp diff of x = 3 is 3/15 × 960 = 192 px, so the node sits at x 768
    /// and the popup at 768 + 96 = 864.
    /// </summary>
    public Vector2Int GetScreenPosMiddleOffset(NetMapNodeScript node, Vector3 diff)
    {
        var camera3D = StaticInstance<TopLevelGameManager>.Instance.camera3D;

        float orthoSize = camera3D.orthographicSize;
        var cameraHalfWidth = orthoSize * camera3D.aspect;
        var cameraHalfHeight = orthoSize;

        float diffX = diff.x / cameraHalfWidth * camera3D.pixelWidth / 2;
        float diffY = diff.y / cameraHalfHeight * camera3D.pixelHeight / 2;

        Vector2 nodeScreenPos = new Vector2(
            camera3D.pixelWidth / 2f - diffX,
            camera3D.pixelHeight / 2f - diffY
        );

        float offsetRight = .05f * camera3D.pixelWidth;

        Vector2Int pos = new Vector2Int((int)(nodeScreenPos.x + offsetRight), (int)nodeScreenPos.y);

        pos = AddOffscreenToOffset(node, pos, diff);

        return pos;
    }

    public void SetupLevelInfoPostMatch()
    {
        Debug.Log("post match level node info");
    }

    /// <summary>
    /// Selects the node without moving the camera, unlike OnClickNode.
    /// </summary>
    public void OnRightClickNode(NetMapNodeScript node, Transform transform)
    {
        SelectNode(node, transform);
    }

    public void ShowContextMenu(bool show)
    {
        _contextMenu.SetActive(show);
    }

    /// <summary>
    /// Anchors the menu 0.25 world units up and right of the selected node, converted to screen
    /// pixels. Does nothing when no node is selected.
    /// </summary>
    public void MoveContextMenu()
    {
        if (_selectedNode == null)
            return;

        var c = StaticInstance<TopLevelGameManager>.Instance.camera3D;
        var destination = _selectedNode.GetComponent<Transform>().position;
        destination.x += 0.25f;
        destination.y += 0.25f;

        var pos = c.WorldToScreenPoint(destination);
        _contextMenu.transform.position = pos;
    }

    public void OnClickMoveNode()
    {
    }

    /// <summary>
    /// Every state other than Locked, including shop nodes, gets the data sprite.
    /// </summary>
    private Sprite GetNodeInfoSprite(NetMapNodeScript node)
    {
        if (node.nodeState == NodeState.Locked)
        {
            return _lockedSprite;
        }
        else
        {
            return _dataSprite;
        }
    }

    private void ShowLevelToolTip()
    {
        _nodeTooltip.SetActive(true);
    }

    private void HideLevelToolTip() { }

    public void UpdateCreditsText()
    {
        _creditsObj.GetComponent<TMP_Text>().text =
            "Credits: " + StaticInstance<SaveManager>.Instance.GetPlayerCredits();
    }

    /// <summary>
    /// Needs a selected node. After the popup closes and input returns, any primed conversation
    /// starts, and its node becomes the selection.
    /// </summary>
    public void OnClickNodeCancel()
    {
        StaticInstance<SoundManager>.Instance.PlaySound(
            StaticInstance<SoundManager>.Instance.ping
        );
        _levelInfoPopupScript.Hide();

        _selectedNode.Unselect();

        SetInteractable(true);

        CheckAndRunPrimedConversations();
    }

    /// <summary>
    /// Hides the popup, then branches on the selected node's type; any type other than Battle or
    /// Shop only logs a warning.
    /// </summary>
    public void OnClickPlayLevel()
    {
        _levelInfoPopupScript.Hide();

        if (_selectedNode.nodeType == NodeType.Battle)
        {
            LaunchBattleLoading();
        }
        else if (_selectedNode.nodeType == NodeType.Shop)
        {
            // A shop with at least one conversation runs its visit conversation and returns here
            // without opening the shop panel.
            if (_selectedNode.GetConversationCount() > 0)
            {
                _selectedNode.RunShopVisitConversation();
                return;
            }

            OpenShop();
        }
        else
        {
            Debug.LogWarning("unknown or unset node type");
        }
    }

    /// <summary>
    /// Picks one of three backdrops for the coming battle. In every branch exactly one of the
    /// render texture, the prerendered image and the sprite backdrop ends up active.
    /// </summary>
    void LaunchBattleLoading()
    {
        var loc = _selectedNode.company;
        _battleLoadingObj.SetActive(true);
        _battleLoadingObj.GetComponent<BattleLoadingScript>().Begin(loc);

        var company = _selectedNode.company;

        var dynamicBGEnabled = StaticInstance<TopLevelGameManager>.Instance.IsDynamicBackgroundsEnabled();

        _prerenderImage.SetActive(false);

        // LOAD BACKGROUND
        if (dynamicBGEnabled)
        {
            // With dynamic backgrounds on, these exact, case-sensitive company display names use
            // the live render texture. Every other company shows its backDrop sprite.
            if (company.displayName == "CELLULAR AUTOMATA RESEARCH"
            || company.displayName == "LUCKY MONKEY MEDIA"
            || company.displayName == "PHARMHAUS"
            || company.displayName == "PARKER ELLINGTON DAVIS CONSULTING"
            || company.displayName == "Dr. Donut")
            {
                _renderTextureBoardGame.SetActive(true);
                _boardGameBackdropImage.SetActive(false);
            }
            else
            {
                _renderTextureBoardGame.SetActive(false);
                _boardGameBackdropImage.SetActive(true);
                _boardGameBackdropImage.GetComponent<SpriteRenderer>().sprite = company.backDrop;
            }
        }
        else
        {
            // With dynamic backgrounds off, a company's prerendered texture is used when it has
            // one, and its backDrop sprite otherwise.
            if (company.renderedBackdrop != null)
            {
                _prerenderImage.GetComponent<RawImage>().texture = company.renderedBackdrop;

                _prerenderImage.SetActive(true);
                _boardGameBackdropImage.SetActive(false);
                _renderTextureBoardGame.SetActive(false);
            }
            else
            {
                _prerenderImage.SetActive(false);
                _renderTextureBoardGame.SetActive(false);
                _boardGameBackdropImage.SetActive(true);
                _boardGameBackdropImage.GetComponent<SpriteRenderer>().sprite = company.backDrop;
            }
        }
    }

    //UI button
    public void OnClickBattleLoadProceed()
    {
        GoToSelectedLevel();
    }

    public void GoToSelectedLevel()
    {
        _battleLoadingObj.SetActive(false);

        // The level is begun before the node is offered its battle-start conversation.
        StaticInstance<TopLevelGameManager>.Instance.OnBeginLevel(
            _selectedNode.GetLevelTextAsset()
        );

        _selectedNode.TryRunBattleStartConversation();
    }

    /// <summary>
    /// Returns 0 when no node is selected.
    /// </summary>
    public int GetSelectedNodeSecurityLevel()
    {
        if (_selectedNode != null)
        {
            return _selectedNode.securityLevel;
        }
        else
        {
            return 0;
        }
    }

    #region => Shop
    public void OpenShop()
    {
        // The shop's conversation runs only while it is still Dormant.
        if (_selectedNode.convoState == ConvoState.Dormant)
        {
            _selectedNode.RunConversation();
        }

        // A Dormant node is marked Beaten on its first shop visit.
        if (_selectedNode.nodeState == NodeState.Dormant)
        {
            _selectedNode.SetNodeState(NodeState.Beaten);
        }

        _shopObj.SetActive(true);

        // FILL CONTENTS
        if (_selectedNode.isMasterShop)
        {
            _shopObj.GetComponentInChildren<ShopScrollViewScript>().SetMasterContent();
        }
        else
            _shopObj
                .GetComponentInChildren<ShopScrollViewScript>()
                .GetContent(_selectedNode.GetComponentInChildren<NetMapNodeScript>().shopItems);

        SetInteractable(false);
    }

    public void CloseShop()
    {
        _shopObj.SetActive(false);
        SetInteractable(true);
    }

    public void OnClickCloseShopButton()
    {
        CloseShop();
        StaticInstance<SoundManager>.Instance.PlaySound(
            StaticInstance<SoundManager>.Instance.activateUnitAudio
        );
        // The exit conversation runs after the panel has closed and input has been restored.
        _selectedNode.RunShopExitConversation();
    }
    #endregion

    /// <summary>
    /// The flag is set either way. At midnight, turning input on enables only the HQ node and
    /// leaves the other nodes disabled, as SetMidnight left them. Turning it off disables every
    /// node in _allNodes.
    /// </summary>
    public void SetInteractable(bool toggle)
    {
        _isInteractable = toggle;

        if (toggle && IsMidnight())
        {
            _DisarrayHQNode.SetInteractable(true);
        }
        else
        {
            foreach (var node in _allNodes)
            {
                node.SetInteractable(toggle);
            }
        }
    }

    /// <summary>
    /// Searches the scene on every call instead of going through the singleton. GetMaterial and
    /// GetColor each perform that search.
    /// </summary>
    public static NetMapManager GetNetMapManager()
    {
        return FindObjectOfType<NetMapManager>();
    }

    /// <summary>
    /// Beaten and Available get the pearl material and Locked the bubblegum one; any other state
    /// logs a warning and falls back to pearl.
    /// </summary>
    public static Material GetMaterial(NodeState state)
    {
        NetMapManager nmm = GetNetMapManager();

        switch (state)
        {
            case NodeState.Beaten:
                return nmm._pearl;
            case NodeState.Available:
                return nmm._pearl;
            case NodeState.Locked:
                return nmm._bubbleGum;
            default:
                Debug.LogWarning("default reached");
                return nmm._pearl;
        }
    }

    /// <summary>
    /// The three named states all return _pink; any other state logs a warning and returns grey.
    /// </summary>
    public static Color GetColor(NodeState state)
    {
        NetMapManager nmm = GetNetMapManager();

        switch (state)
        {
            case NodeState.Beaten:
                return nmm._pink;
            case NodeState.Available:
                return nmm._pink;
            case NodeState.Locked:
                return nmm._pink;
            default:
                Debug.LogWarning("default reached");
                return Color.grey;
        }
    }

    [Button]
    public void SetAllNodeAssets()
    {
    }

    /// <summary>
    /// Copies each set field of a node's override onto that node. "Not set" means null for strings
    /// and references, -1 for securityLevel and reward, and no value for isMasterShop. Runs only
    /// after LoadAllNodesFromScene has reset the nodes to their scene values.
    /// </summary>
    private void ApplyJsonOverridesToNodes()
{
    if (_nodeOverrides == null || _nodeOverrides.Count == 0)
    {
        Debug.Log($"No node overrides found or loaded for campaign '{_activeCampaignIdentifier}'. Using scene/prefab defaults.");
        return; // Nothing to apply
    }

    Debug.Log($"Applying JSON overrides for campaign '{_activeCampaignIdentifier}'...");
    foreach (var node in _allNodes)
    {
        if (node == null) continue;

        // Check if an override exists for this node's levelName
        if (_nodeOverrides.TryGetValue(node.levelName, out NodeConfigData overrideData))
        {
            Debug.Log($"Applying overrides for node: {node.levelName}");

            // Apply overrides selectively
            if (overrideData.levelDisplayName != null) node.levelDisplayName = overrideData.levelDisplayName;
            if (overrideData.securityLevel != -1) node.securityLevel = overrideData.securityLevel;
            if (overrideData.subtitle != null) node.subtitle = overrideData.subtitle;
            if (overrideData.description != null) node.description = overrideData.description;
            if (overrideData.reward != -1) node.reward = overrideData.reward;

            // Apply NodeType (handle potential string conversion)
            if (overrideData.nodeType != null) {
                try {
                    // Matching ignores case, so "battle" and "Battle" both parse. nodeType is
                    // applied before the level and shop blocks below, so an override that changes
                    // the type decides which of those blocks runs.
                    node.nodeType = (NodeType)System.Enum.Parse(typeof(NodeType), overrideData.nodeType, true);
                } catch (System.ArgumentException) {
                    Debug.LogWarning($"Invalid NodeType '{overrideData.nodeType}' specified for node '{node.levelName}'. Keeping original.");
                }
            }

            if (overrideData.duringBattleConvo != null) node.duringBattleConvo = overrideData.duringBattleConvo;
            if (overrideData.isMasterShop.HasValue) node.isMasterShop = overrideData.isMasterShop.Value;

            // Resolve CompanySO using ResourceManager via Identifier
            if (overrideData.companyIdentifier != null) {
                // An identifier that ResourceManager can't resolve keeps the current company and
                // only logs a warning.
                CompanySO loadedCompany = StaticInstance<ResourceManager>.Instance.GetCompanySO(overrideData.companyIdentifier);
                if (loadedCompany != null) {
                    node.company = loadedCompany;
                } else {
                    Debug.LogWarning($"CompanySO not found via ResourceManager for identifier: '{overrideData.companyIdentifier}' on node '{node.levelName}'.");
                }
            }

            // Handle levelJSONTextAsset based on levelAssetIdentifier
            if (overrideData.levelAssetIdentifier != null && node.nodeType == NodeType.Battle) {
                // Load by Identifier from Resources/Levels/
                TextAsset loadedAsset = Resources.Load<TextAsset>("Levels/" + overrideData.levelAssetIdentifier);
                // The identifier is a path under a Resources/Levels folder, without the file
                // extension. On success creditCount is recounted from the level's credits list, so
                // three credit entries give 3. An unreadable level gives 0.
                if (loadedAsset != null) {
                    node.levelJSONTextAsset = loadedAsset;
                    // Recalculate credit count after loading asset
                    LevelData levelData = LevelReader.GetLevelDataFromLevelAsset(loadedAsset);
                    if (levelData != null && levelData.credits != null) {
                        node.creditCount = levelData.credits.Count;
                    } else {
                         node.creditCount = 0;
                         Debug.LogWarning($"Could not read level data or credits from overridden asset '{overrideData.levelAssetIdentifier}' for node '{node.levelName}'. Setting credit count to 0.");
                    }
                } else {
                    Debug.LogWarning($"TextAsset not found in 'Resources/Levels/' for level identifier: '{overrideData.levelAssetIdentifier}' on node '{node.levelName}'. Clearing level asset.");
                    // An identifier that loads nothing clears the level asset and sets the credit
                    // count to 0.
                    node.levelJSONTextAsset = null; // Clear if identifier is invalid
                    node.creditCount = 0;
                }
            }

            // Handle shop items
            if (overrideData.shopItems != null && node.nodeType == NodeType.Shop) {
                // Items with no unitIdentifier, or whose unit can't be resolved, are dropped, so
                // the shop can end up with fewer items than listed. An empty list empties the
                // shop.
                List<SerialShopItem> loadedItems = new List<SerialShopItem>();
                foreach (var itemData in overrideData.shopItems) {
                    if (itemData.unitIdentifier != null) {
                        // Resolve BaseUnitSO using ResourceManager via Identifier
                        BaseUnitSO loadedUnit = StaticInstance<ResourceManager>.Instance.getUnit(itemData.unitIdentifier);
                        if (loadedUnit != null) {
                            loadedItems.Add(new SerialShopItem { unit = loadedUnit, price = itemData.price });
                        } else {
                            Debug.LogWarning($"BaseUnitSO not found via ResourceManager for identifier: '{itemData.unitIdentifier}' in shop for node '{node.levelName}'. Skipping item.");
                        }
                    }
                }
                node.shopItems = loadedItems.ToArray(); // Update node's item list
                Debug.Log($"Applied {node.shopItems.Length} shop items from override for {node.levelName}");
            } else if (node.nodeType == NodeType.Shop && overrideData.shopItems == null) {
                 // Override exists but sets no shop items: clear the node's inventory
                 if (overrideData.shopItems == null && _nodeOverrides.ContainsKey(node.levelName)){
                     // A shop node whose override leaves shopItems null ends with an empty shop
                     // instead of keeping its scene items.
                     node.shopItems = new SerialShopItem[0];
                     Debug.Log($"Cleared shop items for node {node.levelName} as per override.");
                 }
            }

            // Ensure node visuals update after applying overrides
            node.SetBillboardText();
            // The viz gets the node's current state, which is still the scene state at this point;
            // saved states are applied later in InitNetMapSceneFromSaveData.
            NodeVizSpriteScript viz = node.GetComponentInChildren<NodeVizSpriteScript>();
            if (viz != null) {
                 Debug.Log($"VizScript found, calling OnChangeState for {node.levelName} with state {node.nodeState}");
                viz.OnChangeState(node.nodeState, node.company); // Ensure viz gets final state/company
            } else {
                Debug.LogWarning($"NodeVizSpriteScript not found for node {node.levelName}. Visuals may not update from override.");
            }
        }
    }
    Debug.Log($"Finished applying JSON overrides to nodes.");
}

    // Checks and applies the player security level fixes related to node states.
    private void CheckAndApplySecurityLevelFixes()
    {
        // Each beaten node raises the level to its number only if the saved level is lower, so the
        // level never drops here. The checks run in rising order, so with nodes 2 and 4 beaten the
        // level ends at 4.
        if (_secNode2 != null && _secNode2.nodeState == NodeState.Beaten)
        {
            if (StaticInstance<SaveManager>.Instance.GetPlayerSecurityLevel() < 2)
            {
                StaticInstance<SaveManager>.Instance.SetPlayerSecurityLevel(2);
            }
        }
        if (_secNode3 != null && _secNode3.nodeState == NodeState.Beaten)
        {
            if (StaticInstance<SaveManager>.Instance.GetPlayerSecurityLevel() < 3)
            {
                StaticInstance<SaveManager>.Instance.SetPlayerSecurityLevel(3);
            }
        }
        if (_secNode4 != null && _secNode4.nodeState == NodeState.Beaten)
        {
            if (StaticInstance<SaveManager>.Instance.GetPlayerSecurityLevel() < 4)
            {
                StaticInstance<SaveManager>.Instance.SetPlayerSecurityLevel(4);
            }
        }
        if (_secNode5 != null && _secNode5.nodeState == NodeState.Beaten)
        {
            if (StaticInstance<SaveManager>.Instance.GetPlayerSecurityLevel() < 5)
            {
                StaticInstance<SaveManager>.Instance.SetPlayerSecurityLevel(5);
            }
        }
    }

    // Gets the currently active campaign identifier
    public string GetActiveCampaignIdentifier() { return _activeCampaignIdentifier; }

    // --- CAMPAIGN MANAGEMENT METHODS

    // Gets the path to the campaigns folder
    private string GetCampaignsFolder()
    {
        // A Campaigns folder under Unity's per-user persistent data folder.
        return Path.Combine(Application.persistentDataPath, "Campaigns");
    }

    // Gets the path to the mod_config.txt file
    private string GetModConfigPath()
    {
        return Path.Combine(GetCampaignsFolder(), "mod_config.txt");
    }

    // Load the mod configuration from mod_config.txt
    public void LoadModConfig()
    {
        // A missing or unreadable file is replaced with a fresh config whose active_campaign is
        // empty. Writing that file is best effort: a failure only logs. An empty active_campaign
        // leaves the Default campaign in place.
        string configPath = GetModConfigPath();
        ModConfig config = null;

        if (File.Exists(configPath))
        {
            try
            {
                string json = File.ReadAllText(configPath);
                config = JsonUtility.FromJson<ModConfig>(json);
                Debug.Log($"Loaded mod_config.txt. Active campaign: {(string.IsNullOrEmpty(config.active_campaign) ? "None" : config.active_campaign)}");
            }
            catch (System.Exception ex)
            {
                Debug.LogError($"Error loading mod_config.txt: {ex.Message}");
                config = null; // Will create empty one below
            }
        }

        // If the file doesn't exist or there was an error, create a new empty one
        if (config == null)
        {
            config = new ModConfig();
            
            try
            {
                string json = JsonUtility.ToJson(config, true);
                Directory.CreateDirectory(Path.GetDirectoryName(configPath));
                File.WriteAllText(configPath, json);
                Debug.Log("Created new mod_config.txt with empty active campaign");
            }
            catch (System.Exception ex)
            {
                Debug.LogError($"Error creating mod_config.txt: {ex.Message}");
            }
        }

        // Apply the campaign if specified in the config
        if (!string.IsNullOrEmpty(config.active_campaign))
        {
            // Runs from Awake. SetActiveCampaign saves the config straight back, even though it
            // was just read.
            SetActiveCampaign(config.active_campaign);
        }
    }

    // Save the current mod configuration to mod_config.txt
    public void SaveModConfig()
    {
        string configPath = GetModConfigPath();
        // Default is stored as an empty string, matching the empty-means-none rule in
        // LoadModConfig.
        ModConfig config = new ModConfig { active_campaign = (_activeCampaignIdentifier == "Default") ? "" : _activeCampaignIdentifier };

        try
        {
            string json = JsonUtility.ToJson(config, true);
            Directory.CreateDirectory(Path.GetDirectoryName(configPath));
            File.WriteAllText(configPath, json);
            Debug.Log($"Saved mod_config.txt with active campaign: {config.active_campaign}");
        }
        catch (System.Exception ex)
        {
            Debug.LogError($"Error saving mod_config.txt: {ex.Message}");
        }
    }

    // Set the active campaign (empty string clears mods)
    public void SetActiveCampaign(string campaignName)
    {
        // An empty name clears the overrides through ClearCampaignOverrides, which saves once, and
        // then saves again. Nodes are not touched here; the overrides take effect on the next
        // InitNetMapSceneFromSaveData.
        if (string.IsNullOrEmpty(campaignName))
        {
            // Clear the campaign overrides
            ClearCampaignOverrides();
            SaveModConfig();
            return;
        }

        _activeCampaignIdentifier = campaignName;

        // Check if campaign folder exists
        string campaignFolder = Path.Combine(GetCampaignsFolder(), campaignName);
        // A named campaign with no folder gets an empty one created, and so ends up with zero
        // overrides.
        if (!Directory.Exists(campaignFolder))
        {
            Debug.LogWarning($"Campaign folder not found: {campaignFolder}. Creating it.");
            Directory.CreateDirectory(campaignFolder);
        }

        // Check if single campaign config exists
        string campaignConfigPath = Path.Combine(campaignFolder, "NetMapConfig.json");
        if (File.Exists(campaignConfigPath))
        {
            // A single NetMapConfig.json takes precedence; when it exists, the individual files
            // under NodeConfigs are not read.
            _nodeOverrides = NetMapConfigLoader.LoadNodeOverrides("NetMapConfig", campaignName);
        }
        else
        {
            // Try to load individual node config files
            _nodeOverrides = new Dictionary<string, NodeConfigData>(); // Reset first
            // The dictionary is replaced before loading, so overrides from a previously active
            // campaign do not carry over.
            LoadIndividualNodeConfigs(campaignName);
        }

        Debug.Log($"Set active campaign to '{campaignName}' with {_nodeOverrides.Count} node overrides.");

        SaveModConfig();
    }
    
    // Load individual node config files from campaign folder
    private void LoadIndividualNodeConfigs(string campaignName)
    {
        // Reset node overrides if needed
        if (_nodeOverrides == null)
            _nodeOverrides = new Dictionary<string, NodeConfigData>();
        
        // Each *.json file holds one node's override, keyed by its levelName. A later file with
        // the same levelName replaces an earlier one, in the order Directory.GetFiles returns
        // them, and that order is not guaranteed to be sorted.
        string nodeConfigFolder = Path.Combine(GetCampaignsFolder(), campaignName, "NodeConfigs");
        if (!Directory.Exists(nodeConfigFolder))
        {
            Debug.Log($"Node configs folder does not exist: {nodeConfigFolder}. Creating it.");
            Directory.CreateDirectory(nodeConfigFolder);
            // A freshly created folder holds no files, so there is nothing to read.
            return;
        }
        
        string[] configFiles = Directory.GetFiles(nodeConfigFolder, "*.json");
        foreach (string filePath in configFiles)
        {
            try
            {
                string json = File.ReadAllText(filePath);
                NodeConfigData nodeData = JsonUtility.FromJson<NodeConfigData>(json);
                
                // Files without a levelName are skipped, and a file that throws while being read
                // or parsed is logged without stopping the rest.
                if (nodeData != null && !string.IsNullOrEmpty(nodeData.levelName))
                {
                    _nodeOverrides[nodeData.levelName] = nodeData;
                    Debug.Log($"Loaded node config for '{nodeData.levelName}' from {filePath}");
                }
                else
                {
                    Debug.LogWarning($"Node config file {filePath} has no levelName or couldn't be parsed");
                }
            }
            catch (System.Exception ex)
            {
                Debug.LogError($"Error loading node config from {filePath}: {ex.Message}");
            }
        }
        
        Debug.Log($"Loaded {_nodeOverrides.Count} individual node configs from {nodeConfigFolder}");
    }

    // Clear campaign overrides (nodes go back to the original scene/prefabs on the next load)
    public void ClearCampaignOverrides()
    {
        // Only clears the stored overrides and saves. The nodes return to their scene values on
        // the next LoadAllNodesFromScene.
        _activeCampaignIdentifier = "Default";
        _nodeOverrides = null;
        Debug.Log("Cleared campaign overrides.");
        SaveModConfig();
    }

    // Method to change campaign and refresh the scene
    public void ChangeCampaign(string campaignName)
    {
        // Switches the campaign, builds save data from the current SaveManager state, tags it with
        // the new name (empty for Default), and reruns the whole initialisation. The nodes are
        // therefore reset to scene values, overridden again and given their saved states.
        if (string.IsNullOrEmpty(campaignName))
        {
            ClearCampaignOverrides();
        }
        else
        {
            SetActiveCampaign(campaignName);
        }

        // Reload and reinitialize the scene with the new campaign
        var saveData = StaticInstance<SaveManager>.Instance.FormSaveGameData();
        saveData.campaignName = (_activeCampaignIdentifier == "Default") ? "" : _activeCampaignIdentifier;
        
        InitNetMapSceneFromSaveData(saveData);
        // Saving afterwards records the new campaign name in the save file.
        StaticInstance<SaveManager>.Instance.PerformSave(); // Save the new campaign name
    }
}
