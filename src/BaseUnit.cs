/*
 * Models one unit on the board as a chain of Link cells running from the head, links[0], down to
 * the tail, and handles its movement, damage, drawing, overlays and enemy AI. A move pushes a new
 * head link and then trims the chain so it holds only distinct cells, counted by BodyTraverse into
 * size, and no more than stats.maxSize of them; damage cuts tail cells until size reaches 0 and
 * the unit is marked dead. Moves, tail loss and tail growth undraw the unit before changing links
 * and redraw it afterward (except on death), and overlays shown by the Show... methods are
 * recorded so ClearFriendlySprites can hide them. The AI paths gather enemy cells from BoardGame,
 * choose a destination or a step (PickGLPath, the TryMoveToward... methods), mostly with a grid
 * A*, then act through TryDoMove and TryDoDefaultActionAnimated, which run as coroutines on the
 * board. Links must be set with InitLinksFromList or InitUnitHeadAt before anything reads the
 * head.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// Keeps per-turn counters (movesRemaining, actionsRemaining, finished) next to the body state, and
/// refreshUnit restores those counters from stats.
/// </summary>
public class BaseUnit
{
    /// <summary>
    /// Faction number. Units with equal numbers are allies (isAllyOf). BoardGame.PLAYER_ID marks
    /// the player's side, which alone collects items and may step onto cells holding board items.
    /// </summary>
    public int faction;

    public BaseUnitSO unitType { get; private set; }
    public Definition stats { get; set; }
    /// <summary>
    /// Count of distinct cells found by BodyTraverse, not links.Count, because links can hold a
    /// repeated position after the head steps onto its own body. It is 0 until links are set, and
    /// at 0 the drawing methods warn and return.
    /// </summary>
    public int size;
    /// <summary>
    /// Turn-done flag. While it is set, increaseSpeed leaves movesRemaining alone.
    /// </summary>
    public bool finished = false;

    /// <summary>
    /// Spent one per move and reset from stats.speed by refreshUnit.
    /// </summary>
    public int movesRemaining;
    public int actionsRemaining;
    /// <summary>
    /// Body chain, head first. Each entry's down points at the next entry and up at the previous
    /// one, and the last entry's down is null. Drawing and traversal follow down from links[0],
    /// while trimming removes entries from the end of the list, so the list and the down chain must
    /// stay in step.
    /// </summary>
    public List<Link> links;

    /// <summary>
    /// Index into unitType.abilities. Indexes past that list fall back to a default attack built
    /// from stats (GetActionDefInstance).
    /// </summary>
    public int selectedAction;
    public int actionCount;

    /// <summary>
    /// Set only by DeleteTail when size reaches 0. A dead unit keeps its links, so GetHead still
    /// answers.
    /// </summary>
    public bool isDead { get; private set; }

    /// <summary>
    /// Tiles given an overlay by the Show... methods, kept so ClearFriendlySprites can hide exactly
    /// those overlays and flash states.
    /// </summary>
    List<Tile> _myFriendlySprites;

    /// <summary>
    /// Replaces the body with links built from saved data, counts its distinct cells, starts a new
    /// overlay record, resets the turn counters and draws the result.
    /// </summary>
    public void InitLinksFromList(List<SerialLink> suLinks)
    {
        links = Link.FromSerialLinks(suLinks);
        // Only the distinct-cell count is kept here; the prev and last links are not needed.
        BodyTraverse(out var prev, out var last, out var size);
        this.size = size;
        _myFriendlySprites = new List<Tile>();
        resetState();
        DrawTiles();
    }

    /// <summary>
    /// Name looked up in the resource manager's action list whenever a fallback attack definition
    /// is needed.
    /// </summary>
    public string defaultActionName = "AttackDefault";

    /// <summary>
    /// Sets type, stats and faction, and fills the turn counters from the type's definition. It
    /// leaves links null and size 0, so InitLinksFromList or InitUnitHeadAt must run before
    /// drawing, moving or anything that reads the head.
    /// </summary>
    public BaseUnit(int faction, int playerId, BaseUnitSO so)
    {
        isDead = false;
        this.unitType = so;
        // stats starts as the type's definition; the increase... methods later adjust it through
        // this property.
        this.stats = so.definition;
        this.faction = faction;

        _myFriendlySprites = new List<Tile>();
        resetState();
    }

    /// <summary>
    /// Passes the faction number as both the faction and the playerId arguments.
    /// </summary>
    public BaseUnit(BaseUnitSO so, int faction) : this(faction, faction, so)
    {
    }

    public BaseUnit(int faction, int playerId, BaseUnitSO so, int x, int y) : this(faction, playerId, so)
    {
        InitUnitHeadAt(x, y);
    }

    /// <summary>
    /// Starts a one-cell body at (x, y) and draws it. Links and size are replaced, while the turn
    /// counters stay as they are.
    /// </summary>
    public void InitUnitHeadAt(int x, int y)
    {
        links = new List<Link>();
        var header = new Link(x, y);
        size = 1;
        links.Add(header);
        DrawTiles();
    }

    void resetState()
    {
        refreshUnit();
    }

    //resets actions and moves
    public void refreshUnit()
    {

        // Moves and actions come from the current stats, so a change made through increaseSpeed
        // carries into every later turn.
        movesRemaining = stats.speed;
        actionsRemaining = stats.actions;
        finished = false;
    }

    /// <summary>
    /// Removes the body drawing, this unit's recorded overlays and tail flash, and the checkmark on
    /// the head tile.
    /// </summary>
    public void ClearAllVisuals()
    {
        UnDrawTiles();
        ClearFriendlySprites();
        HideCheckmark();
    }

    /// <summary>
    /// Restores the body for an undo from Link.Clone of the saved list and recounts size from it.
    /// Nothing is drawn or undrawn here, so callers handle the tiles around this call.
    /// </summary>
    public void ResetUnitFromSavedLinksForUndo(List<Link> links)
    {
        this.links = Link.Clone(links);
        this.size = GetUniqueBodyLinks().Count;
    }

    public Color32 GetPrimaryColor()
    {
        return unitType.mainColor;
    }

    /// <summary>
    /// Draws each distinct cell once, walking down from the head: the head sprite on the first cell
    /// and body sprites on the rest, each connected toward the link walked just before it. Classic
    /// connectors are added afterward when that setting is on.
    /// </summary>
    public void DrawTiles()
    {
        if (size < 1)
        {
            Debug.LogWarning("Drawing unit with no size");
            return;
        }
        // Keyed by getIndex, so a cell that appears twice in the chain is drawn only at its first,
        // head-most occurrence.
        var drawn = new Dictionary<int, int>();
        var curLink = GetHead();
        Link connector = null;
        var xx = 0;
        while (curLink != null)
        {
            if (!drawn.ContainsKey(curLink.getIndex()))
            {
                drawn.Add(curLink.getIndex(), 1);
                Tile tile = BoardGame.Instance.GetTileAt(curLink);
                // The cell this tile's body sprite connects toward, normally the link walked just
                // before.
                Link connectIndex = connector;
                // When the previous link is not next to this cell, the connection is taken from a
                // neighbour the board reports as this unit's; if several match, the last one in
                // G3Utils.Cardinals order wins.
                if (connector != null && G3Utils.Manhattan(connectIndex, curLink) != 1)
                {
                    //did we wrap the head around the body
                    foreach (var dir in G3Utils.Cardinals)
                    {
                        if (BoardGame.Instance.GetUnitAt(curLink + dir) == this)
                        {
                            connectIndex = new Link(curLink + dir);
                        }
                    }

                }
                if (IsHead(curLink))
                {
                    tile.drawHead(this);
                }
                else
                {
                    tile.drawBody(this, connectIndex);
                }
                // Counts drawn cells; after more than 1000 the walk stops with an error.
                if (++xx > 1000)
                {
                    Debug.LogError("infinite link");
                    break;
                }
            }
            // connector advances even past skipped repeats, so the next cell connects to the link
            // right before it in the chain.
            connector = curLink;
            curLink = curLink.down;
        }

        // Set per distinct cell after all tiles are drawn. Each cell shows an up or right
        // connector when the board reports this unit on that neighbour, so every shared edge is
        // drawn once, from its lower or left cell.
        if (StaticInstance<TopLevelGameManager>.Instance.ShouldUseClassicConnectors())
        {
            var bodyLinks = GetUniqueBodyLinks();
            foreach (var link in bodyLinks)
            {
                Tile t = BoardGame.Instance.GetTileAt(link);
                if (t != null)
                {
                    var shouldDrawUp = this == BoardGame.Instance.GetUnitAt(link + Vector2Int.up);
                    var shouldDrawRight = this == BoardGame.Instance.GetUnitAt(link + Vector2Int.right);
                    t.SetConnectorsClassic(shouldDrawUp, shouldDrawRight);
                }
            }
        }
    }

    /// <summary>
    /// Coroutine form of DrawTiles that reveals the body one cell at a time from head to tail,
    /// using the same repeat skipping and connector choice.
    /// </summary>
    public IEnumerator DrawTilesAnimated()
    {
        if (size < 1)
        {
            Debug.LogWarning("Drawing unit with no size");
            // Stops here, as DrawTiles does.
            yield break;
        }

        // Read once up front; the setting is not checked again during the animation.
        bool useClassicConnectors = StaticInstance<TopLevelGameManager>.Instance.ShouldUseClassicConnectors();

        var drawn = new Dictionary<int, int>();
        // Tiles drawn so far. Their classic connectors are refreshed after every new cell, and
        // null entries for off-board links are skipped there.
        var bodies = new List<Tile>();
        var curLink = GetHead();
        Link connector = null;
        var xx = 0;
        while (curLink != null)
        {
            if (!drawn.ContainsKey(curLink.getIndex()))
            {
                drawn.Add(curLink.getIndex(), 1);
                Tile tile = BoardGame.Instance.GetTileAt(curLink);
                bodies.Add(tile);
                Link connectIndex = connector;
                if (connector != null && G3Utils.Manhattan(connectIndex, curLink) != 1)
                {
                    //did we wrap the head around the body
                    foreach (var dir in G3Utils.Cardinals)
                    {
                        if (BoardGame.Instance.GetUnitAt(curLink + dir) == this)
                        {
                            connectIndex = new Link(curLink + dir);
                        }
                    }

                }

                // The per-cell delay shrinks as the unit grows so that long bodies finish sooner.
                // Size 2 gives 0.08, clamped to 0.07 s; size 5 gives 0.05 s; size 9 gives 0.01,
                // raised to 0.02 s.
                float delay = 0.1f - 0.01f * size;
                delay = Mathf.Clamp(delay, 0.02f, 0.07f);
                yield return new WaitForSeconds(delay);

                if (IsHead(curLink))
                {
                    tile.drawHead(this);
                }
                else
                {
                    tile.drawBody(this, connectIndex);
                }
                if (++xx > 1000)
                {
                    Debug.LogError("infinite link");
                    break;
                }
                // Refreshed after every cell so connectors appear as the body fills in.
                if (useClassicConnectors)
                {
                    foreach (var link in bodies)
                    {
                        if (link != null)
                        {
                            var shouldDrawUp = this == BoardGame.Instance.GetUnitAt(link.GetPos() + Vector2Int.up);
                            var shouldDrawRight = this == BoardGame.Instance.GetUnitAt(link.GetPos() + Vector2Int.right);
                            link.SetConnectorsClassic(shouldDrawUp, shouldDrawRight);
                        }
                    }
                }
            }
            connector = curLink;
            curLink = curLink.down;
        }
    }

    /// <summary>
    /// Clears the unit from every tile on the chain, walking down from links[0]. Unlike DrawTiles
    /// it does not skip repeated cells, and it expects every link to lie on a board tile. It stops
    /// with an error after 1000 links.
    /// </summary>
    public void UnDrawTiles()
    {
        if (size < 1)
        {
            Debug.LogWarning("Drawing unit with no size");
            return;
        }
        var curLink = links[0];
        int xx = 0;
        while (curLink != null)
        {
            BoardGame.Instance.GetTileAt(curLink).UnDrawUnit();
            if (++xx > 1000)
            {
                Debug.LogError("infinite link");
                return;
            }

            curLink = curLink.down;
        }
    }

    /// <summary>
    /// Compares coordinates, so any link at the head's position counts as the head.
    /// </summary>
    bool IsHead(int x, int y)
    {
        return x == links[0].x && y == links[0].y;
    }

    bool IsHead(Link l)
    {
        return IsHead(l.x, l.y);
    }

    /// <summary>
    /// Compares with the last list entry, which is not always the last distinct cell walked.
    /// </summary>
    bool IsTail(int x, int y)
    {
        return x == links[links.Count - 1].x && y == links[links.Count - 1].y;

    }

    bool IsTail(Link l)
    {
        return IsTail(l.x, l.y);
    }

    public Link GetHead()
    {
        return links[0];
    }

    public Link GetTail()
    {
        return links[links.Count - 1];
    }

    /// <summary>
    /// One-step move test from the current head to the tile. A null tile is never valid.
    /// </summary>
    public bool IsValidMove(Tile goingTo)
    {
        if (goingTo == null)
        {
            return false;
        }
        return IsValidMove(new Vector2Int(GetHead().x, GetHead().y), new Vector2Int(goingTo.x, goingTo.y));
    }

    public bool IsValidMove(Vector2Int v)
    {
        return IsValidMove(GetHead(), v);
    }

    /// <summary>
    /// Adds adjacency to IsValidMoveAnyRange: the target must be exactly one Manhattan step away,
    /// so diagonals and jumps fail. For example (2,3) to (3,3) can pass, but (2,3) to (3,4) cannot.
    /// </summary>
    public bool IsValidMove(Vector2Int from, Vector2Int to)
    {
        if (!IsValidMoveAnyRange(from, to))
        {
            return false;
        }
        var t = G3Utils.Manhattan(from.x, from.y, to.x, to.y);
        if (t != 1)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Tests only the target cell. Apart from refusing a move onto the same cell, the distance from
    /// 'from' is not checked. The cell must be on the board, and for non-player units any board
    /// item, the data objective included, blocks it. It must then either already hold this unit's
    /// own body, whatever its terrain, or be open terrain with no unit.
    /// </summary>
    public bool IsValidMoveAnyRange(Vector2Int from, Vector2Int to)
    {
        if (from == to)
        {
            return false;
        }
        Tile t = BoardGame.Instance.GetTileAt(to);
        if (t == null)
        {
            return false;
        }
        if (faction != BoardGame.PLAYER_ID)
        {
            if (BoardGame.Instance.GetBoardItemAt(to.x, to.y) == BoardGame.Instance._dataObjectiveSO)
            {
                return false;
            }
        }
        if (faction != BoardGame.PLAYER_ID)
        {
            if (BoardGame.Instance.HasBoardItemAt(to.x, to.y))
            {
                return false;
            }
        }
        // Allowing own body cells is how a head can step onto its body; PerformMove then collapses
        // the repeated cell.
        return t.unitRef == this || (t.IsOpenTerrain() && t.unitRef == null);
    }

    public bool TryDoMove(Vector2Int v)
    {
        return TryDoMove(v.x, v.y);

    }

    /// <summary>
    /// Entry point for a single step by the player or the AI. It clears this unit's overlays, then
    /// validates and performs the move. The overlays stay only when the target cell holds the data
    /// objective and that objective is the last one on the board.
    /// </summary>
    public bool TryDoMove(int x, int y)
    {
        if (BoardGame.Instance.GetBoardItemAt(x, y) != BoardGame.Instance._dataObjectiveSO)
        {
            ClearFriendlySprites();
        }
        else
        {
            if (BoardGame.Instance.GetBoardItemCount(BoardGame.Instance._dataObjectiveSO) != 1)
            {
                ClearFriendlySprites();
            }
        }
        // Having no moves left only logs a warning; a valid move still goes ahead, so callers must
        // check movesRemaining themselves.
        if (movesRemaining <= 0)
        {
            Debug.LogWarning("TryDoMove was called with no moves remaining");
        }
        Tile goingToTile = BoardGame.Instance.GetTileAt(x, y);
        if (!IsValidMove(goingToTile))
        {
            return false;
        }
        return PerformMove(x, y);
    }

    /// <summary>
    /// Builds the label from the ability's own name. It adds the minimum size in parentheses and
    /// the self damage in brackets when each is above zero, so a name N with minSize 3 and
    /// selfDamage 1 gives "N (3) [1]". A null or empty name falls back to the action definition's
    /// name.
    /// </summary>
    public virtual string GetActionDisplayName(int num)
    {
        ActionDefInstance actionDef = this.GetActionDefInstance(num);
        if (actionDef.actionName != null && actionDef.actionName != "")
        {
            string rval = actionDef.actionName;
            int size = actionDef.minSize;
            if (size > 0)
            {
                rval += " (" + size.ToString() + ")";
            }
            if (actionDef.selfDamage > 0)
            {
                rval += " [" + actionDef.selfDamage.ToString() + "]";
            }
            return rval;
        }
        return GetActionDef(num).getActionName();
    }

    public virtual string GetDefaultActionDisplayName()
    {
        return GetDefaultActionDef().getActionName();
    }

    public ActionDefSO GetDefaultActionDef()
    {
        return StaticInstance<ResourceManager>.Instance.Actions.getByName(defaultActionName);
    }

    /// <summary>
    /// Returns the ability's action definition when the index is inside the ability list and that
    /// definition is set. Otherwise it returns the default action found under defaultActionName.
    /// </summary>
    public virtual ActionDefSO GetActionDef(int num)
    {
        if (this.unitType.abilities.Count > num)
        {
            if (this.unitType.abilities[num].actionDefinition)
            {
                return this.unitType.abilities[num].actionDefinition;
            }
            else
            {
                return GetDefaultActionDef();
            }
        }
        else
        {
            return GetDefaultActionDef();
        }
    }

    /// <summary>
    /// Abilities are returned as stored; an index past the list yields a fresh default attack
    /// instance.
    /// </summary>
    public virtual ActionDefInstance GetActionDefInstance(int num)
    {
        if (this.unitType.abilities.Count > num)
        {
            return this.unitType.abilities[num];
        }
        else
        {
            return GetDefaultActionDefInstance();
        }
    }

    /// <summary>
    /// Builds a new default attack on every call from the current stats, so damage and range follow
    /// any increases. minSize and selfDamage are 0, so GetActionDisplayName adds no suffix to it.
    /// </summary>
    public ActionDefInstance GetDefaultActionDefInstance()
    {
        var inst = new ActionDefInstance
        {
            actionDefinition = GetDefaultActionDef()
        };
        inst.actionName = inst.actionDefinition.getActionName();
        inst.abilityType = AbilityType.attack;
        inst.damage = this.stats.damage;
        inst.minSize = 0;
        inst.range = this.stats.range;
        inst.selfDamage = 0;
        return inst;
    }

    /// <summary>
    /// Label for the ability's damage: damage 1 gives "Deletes 1 sector from target", and 0 or 2
    /// gives "sectors".
    /// </summary>
    public virtual string GetActionText(int num)
    {
        var def = this.GetActionDefInstance(num);
        int numSectors = def.damage;
        var rval = "Deletes " + numSectors.ToString() + " sector";
        if (numSectors != 1) { rval += "s"; }
        rval += " from target";
        return rval;
    }

    public virtual bool CanDoAction(int num)
    {
        return true;
    }

    public virtual int SetPreferedAction()
    {
        return selectedAction;
    }

    /// <summary>
    /// Indexes at or above actionCount fall back to 0 with a warning.
    /// </summary>
    public void SetActiveAction(int num)
    {
        if (num >= actionCount)
        {
            Debug.LogWarning("tried to set action out of range of units actions");
            num = 0;
        }
        selectedAction = num;
    }

    public int GetActionCount()
    {
        return actionCount;
    }

    /// <summary>
    /// Changes remaining moves only while the turn is not finished, clamped to 0..10. It always
    /// changes stats.speed, also clamped to 0..10, so the change returns with every refreshUnit.
    /// For example, speed 9 with +3 becomes 10, and movesRemaining 1 with -3 becomes 0.
    /// </summary>
    public virtual void increaseSpeed(int incAmount)
    {
        if (!finished)
        {
            movesRemaining += incAmount;
            if (movesRemaining < 0)
            {
                movesRemaining = 0;
            }
            if (movesRemaining > 10)
            {
                movesRemaining = 10;
            }
        }
        // stats is read into a local, adjusted and assigned back through the property; the other
        // increase methods follow the same pattern.
        var s = stats;
        s.speed += incAmount;
        if (s.speed > 10)
        {
            s.speed = 10;
        }
        if (s.speed < 0)
        {
            s.speed = 0;
        }
        stats = s;
    }

    /// <summary>
    /// Damage never goes below 0 and has no upper bound.
    /// </summary>
    public virtual void increaseDamage(int incAmount)
    {
        var s = stats;
        s.damage += incAmount;
        if (s.damage < 0)
        {
            s.damage = 0;
        }
        stats = s;
    }

    /// <summary>
    /// Range never goes below 0 and has no upper bound.
    /// </summary>
    public virtual void increaseRange(int incAmount)
    {
        var s = stats;
        s.range += incAmount;
        if (s.range < 0)
        {
            s.range = 0;
        }
        stats = s;
    }

    /// <summary>
    /// maxSize is held at 1 or more, so the trimming in PerformMove always leaves at least the
    /// head.
    /// </summary>
    public virtual void increaseMaxSize(int incAmount)
    {
        var s = stats;
        s.maxSize += incAmount;
        if (s.maxSize < 1)
        {
            s.maxSize = 1;
        }
        stats = s;
    }


    /// <summary>
    /// Fires the selected action at (x, y) if it lies within its Manhattan range of the head. The
    /// callback receives -1 when out of range, 0 when the target is not valid, and 1 when the
    /// action resolved. The range, damage and effect kind come from the selected ability.
    /// </summary>
    public virtual IEnumerator TryDoDefaultActionAnimated(int x, int y, Action<int> result)
    {
        // Stays -1 unless the target passes the range test.
        int actionResult = -1;

        // Overlays are cleared before any effect plays.
        ClearFriendlySprites();
        // The sound always comes from the default action definition, whichever ability is
        // selected.
        ActionDefSO actionDef = GetDefaultActionDef();
        // Manhattan distance from the head to the target, compared with the selected ability's
        // range. With range 2 and the head at (4,4), the action reaches (5,5) but not (6,5).
        var dist = G3Utils.Manhattan(x, y, this.GetHead().x, this.GetHead().y);
        var actionDefVariation = this.GetActionDefInstance(selectedAction);
        var range = actionDefVariation.range;
        if (dist <= range)
        {
            // Speed boost: the target must be an ally other than this unit, and the boost amount
            // is this unit's stats.damage, not the ability's damage.
            if (actionDefVariation.abilityType == AbilityType.increaseMoveSpeed)
            {
                Debug.LogWarning("Not implemented turbo yet");
                var target = BoardGame.Instance.GetUnitAt(x, y);
                if (target != null && target.isAllyOf(this) && (target != this))
                {
                    var amountToIncrease = this.stats.damage;
                    target.increaseSpeed(amountToIncrease);
                    StaticInstance<BoardGame>.Instance.playEffectYellow(x, y);
                    actionDef.playActionAudioClip();
                    yield return null;
                    actionResult = 1;
                }
                else
                {
                    actionResult = 0;
                }
            }
            else
            {
                // Every other ability type is handled as an attack on a non-allied unit.
                var target = BoardGame.Instance.GetUnitAt(x, y);
                if (target != null && !target.isAllyOf(this))
                {
                    var amountToDamage = actionDefVariation.damage;
                    StaticInstance<BoardGame>.Instance.playEffectDamage(x, y, target);
                    actionDef.playActionAudioClip();
                    // Waits for the target's tail cells to finish disappearing before any self
                    // damage starts.
                    yield return StaticInstance<BoardGame>.Instance.StartCoroutine(target.DealDamageAnimated(amountToDamage));
                    // Self damage comes after a 0.75 s pause and removes cells from this unit's
                    // own tail the same way, so a unit can die from its own action.
                    if (actionDefVariation.selfDamage > 0)
                    {
                        yield return new WaitForSeconds(0.75f);
                        var f = this.GetHead();
                        StaticInstance<BoardGame>.Instance.playEffectDamage(f.x, f.y, this);
                        yield return StaticInstance<BoardGame>.Instance.StartCoroutine(DealDamageAnimated(actionDefVariation.selfDamage));
                    }
                    actionResult = 1;
                }
                else
                {
                    actionResult = 0;
                }
            }
        }
        // The callback runs before the last frame yield, right after the effects finish.
        result(actionResult);
        yield return null;
    }

    /// <summary>
    /// Same faction number; a unit counts as its own ally.
    /// </summary>
    internal bool isAllyOf(BaseUnit baseUnit)
    {
        return this.faction == baseUnit.faction;
    }

    /// <summary>
    /// Applies a one-cell step by pushing a new head link. It then trims the chain to distinct
    /// cells and at most stats.maxSize of them, redraws, spends one move and plays the movement
    /// sound. PerformMoveRandom calls it directly, without the overlay clearing done in TryDoMove.
    /// </summary>
    bool PerformMove(int x, int y)
    {
        Tile goingToTile = BoardGame.Instance.GetTileAt(x, y);
        // Validated again here because PerformMoveRandom reaches this method without going through
        // TryDoMove.
        if (!IsValidMove(goingToTile))
        {
            return false;
        }
        // Only the player's faction collects credits and the data objective, and both are reported
        // before the body changes.
        if (faction == BoardGame.PLAYER_ID)
        {
            if (goingToTile.boardItem == BoardGame.Instance._creditSO)
            {
                BoardGame.Instance.PlayerCollectedCreditAt(x, y);
            }
            if (goingToTile.boardItem == BoardGame.Instance._dataObjectiveSO)
            {
                BoardGame.Instance.PlayerCollectedDataObjectiveAt(x, y);
            }
        }

        // Undraw before the chain changes, because UnDrawTiles walks the current links.
        UnDrawTiles();
        //update links and tile references
        Link newLink = new Link(x, y);
        // The new link becomes links[0], wired both ways to the old head.
        newLink.down = links[0];
        links[0].up = newLink;
        links.Insert(0, newLink);



        // Entries after the last distinct cell are dropped. Example: a two-cell body A,B whose
        // head steps onto B becomes B',A,B. The walk skips the repeated B, so last is A, the list
        // becomes B',A, and size stays 2.
        BodyTraverse(out var prev, out var last, out var size);
        this.size = size;
        while (links[links.Count - 1] != last)
        {
            links.RemoveAt(links.Count - 1);
        }

        //if overstuffed, delete the tail
        if (size > stats.maxSize)
        {
            this.size -= 1;
            while (links[links.Count - 1] != prev)
            {
                links.RemoveAt(links.Count - 1);
            }
        }

        //set the tail link.down to null
        links[links.Count - 1].down = null;

        DrawTiles();
        // A move is spent even for a step onto the own body.
        movesRemaining--;

        GetMovementActionDef().playActionAudioClip();

        return true;
    }

    /// <summary>
    /// Removes one tail cell per damage point, with pauses: 0.1 s at the start, 0.15 s before the
    /// first cell and 0.1 s before each later cell. The board is told the full damage up front,
    /// even when the unit dies partway through.
    /// </summary>
    public IEnumerator DealDamageAnimated(int damage)
    {
        yield return new WaitForSeconds(0.1f);
        //update damage infomation needed for animation
        BoardGame.Instance.InformDamageDealt(damage);

        //do animation
        float time = 0.15f;
        for (var i = 0; i < damage; i++)
        {
            // Stops once the unit has died partway through the damage.
            if (this.size == 0)
            {
                break;//if we die to this attack we are done
            }
            if (this.size > 0)
            {
                yield return new WaitForSeconds(time);

                DeleteTail();//this can cause a demotion which draws other tiles, apearing to flicker
            }
            // 0.15 minus 0.1 gives 0.05, which is raised to the 0.1 floor, so every pause after
            // the first cell is 0.1 s.
            time = System.Math.Max(time - 0.1f, 0.1f);
        }
    }

    /// <summary>
    /// Instant form: removes up to damage tail cells, never below size 0, and reports nothing to
    /// the board.
    /// </summary>
    public void DealDamage(int damage)
    {
        for (var i = 0; i < damage; i++)
        {
            if (this.size > 0)
            {
                DeleteTail();//this can cause a demotion which draws other tiles, apearing to flicker
            }
        }
    }

    /// <summary>
    /// Removes the last distinct cell. When size reaches 0 the unit is reported killed, marked dead
    /// and its checkmark hidden; links stay in place and nothing is redrawn.
    /// </summary>
    public void DeleteTail()
    {
        UnDrawTiles();
        this.size--;
        if (this.size == 0)
        {
            StaticInstance<BoardGame>.Instance.InformUnitKilled(this);
            Debug.Log($"Killed program {this.unitType.getName()}");
            isDead = true;
            HideCheckmark();
            return; //no more drawing, die
        }

        // prev is the cell before the last distinct one, and cutting the list back to it drops the
        // tail cell together with any repeated cells listed after it.
        BodyTraverse(out var prev, out var last, out var size);
        //make sure we do not delete body links
        while (links[links.Count - 1] != prev)
        {
            links.RemoveAt(links.Count - 1);
        }

        //set the tail link.down to null
        links[links.Count - 1].down = null;

        DrawTiles();
    }

    /// <summary>
    /// Grows the body by appending a cell after the current tail, but only onto an on-board open
    /// cell with no unit and no board item. Each refused case logs a message and changes nothing.
    /// </summary>
    public void AddTailAt(int x, int y)
    {
        //checks
        Tile t = BoardGame.Instance.GetTileAt(x, y);
        if (t == null)
        {
            Debug.LogError("trying to add tail on a null tile");
            return;
        }
        if (!t.IsOpenTerrain())
        {
            Debug.LogWarning("trying to add tail at non open terrain");
            return;
        }
        if (BoardGame.Instance.GetUnitAt(x, y) != null)
        {
            Debug.LogWarning("trying to add tail on top of another unit");
            return;
        }
        if (BoardGame.Instance.GetBoardItemAt(x, y) != null)
        {
            Debug.LogWarning("trying to add tail on top of a board item");
            return;
        }

        UnDrawTiles();
        size++;
        Link newTail = new Link(x, y);
        Link oldTail = links[links.Count - 1];
        oldTail.down = newTail;
        newTail.up = oldTail;
        links.Add(newTail);
        DrawTiles();
    }

    /// <summary>
    /// returns unique links in the order from head to end
    /// </summary>
    public List<Link> BodyTraverse()
    {
        return BodyTraverse(out _, out _, out _);
    }

    /// <summary>
    /// Returns the previous link before last seen link, last seen link
    /// and number of unique links
    /// </summary>
    /// <param name="prevIndex">Previous link from last seen link</param>
    /// <param name="lastIndex">Last seen link as we go down start to end link</param>
    /// <param name="bodySize">Number of unique links</param>
    public List<Link> BodyTraverse(out Link prevIndex, out Link lastIndex, out int bodySize)
    {
        // Keyed by getIndex, so cells are compared by board index, not by link object. For
        // example, a walk A,B,C,B returns [A,B,C] with last C, prev B and size 3. For a one-cell
        // body, prev and last are both the head.
        var set = new Dictionary<int, Link>();
        var list = new List<Link>();
        var start = GetHead();
        lastIndex = start;
        prevIndex = start;
        // Follows the down pointers rather than the list, so the result reflects the wired chain.
        while (start != null)
        {
            if (!set.ContainsKey(start.getIndex()))
            {
                set.Add(start.getIndex(), start);
                prevIndex = lastIndex;
                lastIndex = start;
                list.Add(start);
            }
            start = start.down;
        }
        bodySize = set.Count;
        return list;
    }


    /// <summary>
    /// units are sorted by head column from left to right,
    /// then from top to bottom within a column
    /// </summary>
    public static int SortBaseUnitsBoardOrder(BaseUnit a, BaseUnit b)
    {
        // Comparison for List.Sort: negative when a's head column is left of b's. Within a column
        // the larger y sorts first, so heads (2,5) and (2,3) give 3-5 = -2, placing (2,5) first.
        var la = a.GetHead();
        var lb = b.GetHead();
        if (la.x != lb.x)
        {
            return la.x - lb.x;
        }
        return lb.y - la.y;
    }

    /// <summary>
    /// AI coroutine that picks a destination within this turn's moves and reports it through
    /// callback before moving. It then walks the A* path there one animated step at a time and ends
    /// with no moves left. Cells beside an enemy win, ordered by that enemy's size minus this
    /// unit's damage; otherwise the reachable cell nearest the chosen enemy's head is used.
    /// </summary>
    public IEnumerator PickGLPath(Action<Link> callback)
    {
        // With debug false, the tile colouring and logs guarded by it stay off throughout.
        bool debug = false;
        if (debug)
        {
            foreach (Tile t in BoardGame.Instance.getTilesAsList())
            {
                t.SetColorDebug(Color.clear);
                t.SetDebugging(false);
            }
        }
        var actiondefVariation = this.GetActionDefInstance(selectedAction);


        // Figures from the selected ability: minSize and damage feed the scoring below. diff is
        // how many cells this unit lacks for minSize (minSize 4 with size 2 gives 2) and is zero
        // or negative once it qualifies.
        int attackingSize = actiondefVariation.minSize;
        int attackingForce = actiondefVariation.damage;
        int enemyHealth = actiondefVariation.range;
        int mySize = size;
        int myMoves = movesRemaining;
        int diff = attackingSize - mySize;
        // Start value above any expected distance, so the first live enemy is taken.
        double minimumDist = 1000;
        Link target = GetHead();
        BaseUnit enemy = null;
        //find closest enemy
        GetEnemiesList().Sort(SortBaseUnitsBoardOrder);
        // Takes the live enemy whose head is nearest this unit's head by straight-line distance;
        // ties keep the one met first.
        foreach (var b in GetEnemiesList())
        {
            if (b.isDead)
            {
                continue;
            }
            Link h = b.GetHead();
            double dist = System.Math.Sqrt(System.Math.Pow(h.x - target.x, 2) + System.Math.Pow(h.y - target.y, 2));
            if (dist < minimumDist)
            {
                minimumDist = dist;
                enemy = b;
            }
        }

        if (debug)
        {
            Debug.Log("  closest dist is " + minimumDist.ToString());
        }

        // With no enemy left there is nothing to move toward, so the unit stays where it is.
        if (enemy == null)
        {
            callback(target);
            yield break;
        }
        Link enemyTarget = enemy.GetHead();
        // A trapped unit gives up its moves. The pause-menu trapped setting chooses between
        // IsTrapped, which treats own body cells as enterable, and IsTrappedGL, which treats every
        // unit, item or closed cell as blocking.
        if (myMoves > 0)
        {
            if (StaticInstance<TopLevelGameManager>.Instance.pauseMenu.GetSettingTrappedSelfFix() ? IsTrapped() : IsTrappedGL())
            {
                movesRemaining = 0;
                myMoves = 0;
            }
        }
        List<Cellz> cellz = new List<Cellz>();
        List<Cellz> cellsDmg = new List<Cellz>();
        int didACellzDmg = 0;
        int dmg = 0;
        // Scans every board cell within myMoves Manhattan steps of the head as a candidate
        // destination.
        for (int i = 0; i < BoardGame.Instance.getWidth(); i++)
        {
            for (int ii = 0; ii < BoardGame.Instance.getHeight(); ii++)
            {
                double dist = G3Utils.Manhattan(target.x, target.y, i, ii);
                if (dist <= myMoves)
                {
                    // With the standstill setting on, the head cell itself stays a candidate;
                    // IsValidMoveAnyRange alone always refuses it, because from equals to.
                    bool fix = StaticInstance<TopLevelGameManager>.Instance.pauseMenu.GetSettingStandstillFix();
                    bool allow = fix && (i == target.x && ii == target.y);
                    bool pathableMove = IsValidMoveAnyRange(target, new Link(i, ii));

                    //if fix, allow self move!
                    if (allow || pathableMove)
                    {
                        bool shouldAdd = true;
                        // A* from the head must reach the cell in at most myMoves steps. For the
                        // head cell the path is empty, so only allow keeps it.
                        LinkedList<AStarNode> path = AStar(new Link(i, ii), GetHead());
                        if (path == null || path.Count == 0)
                        {
                            shouldAdd = false;
                        }
                        else if (path.Count > myMoves)
                        {
                            //skip, we can't get there right now starting on me
                            shouldAdd = false;
                        }
                        //now we should be able to get to this tile
                        if (shouldAdd || (allow))
                        {
                            var myPos = new Link(i, ii);
                            var distanceToEnemy = Math.Sqrt(System.Math.Pow(myPos.x - enemyTarget.x, 2) + System.Math.Pow(myPos.y - enemyTarget.y, 2));
                            // seekCanAttackMe reports whether a non-allied unit sits beside the
                            // cell, and that unit's size minus this unit's damage. dmg keeps the
                            // last such value and is reused for the forced choices further down.
                            var canEnemyAttackDmg = seekCanAttackMe(new Link(i, ii), attackingForce);
                            dmg = canEnemyAttackDmg.Item2;
                            int didAttack = canEnemyAttackDmg.Item1;
                            if (debug)
                            {
                                Tile t = BoardGame.Instance.GetTileAt(i, ii);
                                t.SetDebugging(true);
                                t.SetDebugText(String.Format("{0:N2}%", distanceToEnemy));
                            }
                            // Cells beside an enemy go into both lists, except the own head under
                            // the standstill setting, which only goes into cellz.
                            if (didAttack != 0)
                            {
                                //add to both lists
                                var c = new Cellz();
                                c.dist = distanceToEnemy;
                                c.pos = new Link(i, ii);
                                c.dmg = dmg;
                                if (!allow || i != target.x || ii != target.y)//makesure allow is not true and we are on self
                                {
                                    cellsDmg.Add(c);
                                    didACellzDmg = 1;
                                }
                                c.attack = 1;//yes it does damage!
                                //this is wrong during setting contition attack = 1 if dmg > 0
                                //and alow  is on and it is self, then attack will be 1, but it should be 0 because we cannot attack
                                //we are self
                                cellz.Add(c);
                                if (debug)
                                {
                                    Debug.Log("Added cellzDmg");
                                }
                            }
                            else
                            {
                                if (!allow || i != target.x || ii != target.y)//makesure allow is not true and we are on self
                                {
                                    // With no adjacent enemy, a cell whose straight-line distance
                                    // to the enemy head is below diff is stored with dist 1, so
                                    // all such cells tie and scan order decides among them. For
                                    // example, diff 3 and distance 2.2 store dist 1; with diff 0
                                    // or less this branch never runs. Its attack value is dmg,
                                    // which is 0 here.
                                    if (distanceToEnemy < diff)
                                    {

                                        var c = new Cellz();
                                        c.dist = 1;
                                        c.pos = new Link(i, ii);
                                        c.attack = dmg;
                                        cellz.Add(c);
                                        if (debug)
                                        {
                                            Debug.Log("Added cellz dist < diff");
                                        }
                                    }
                                    else
                                    {
                                        var c = new Cellz();
                                        c.dist = distanceToEnemy;
                                        c.pos = new Link(i, ii);
                                        c.attack = 1;
                                        cellz.Add(c);
                                        if (debug)
                                        {
                                            Debug.Log("Added cellz");
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        if (debug)
        {
            Debug.Log("cellz " + cellz.Count.ToString());
            Debug.Log("cellsDmg " + cellsDmg.Count.ToString());
        }
        //get minimum dist.....or min dmg then dist
        var sortedX = (from a in cellz orderby a.dist select a);
        // Damage cells rank by the leftover enemy size first, with distance only breaking near
        // ties. dmg 2 at distance 3 scores 2.03, while dmg 1 at distance 10 scores 1.1 and wins.
        var sortedCellsDmg = (from a in cellsDmg orderby a.dmg + 0.01f * (a.dist) select a);


        Cellz forced_best_pos = null;
        // With no moves, a unit stays on its head tile, whatever its speed.
        if (myMoves == 0)
        {
            if (stats.speed > 0)//self fix should allow us to more by our speed
            {
                forced_best_pos = new Cellz { dmg = dmg, dist = minimumDist, pos = GetHead() };
            }
            else
            {
                forced_best_pos = new Cellz();
                forced_best_pos.dmg = dmg;
                forced_best_pos.dist = minimumDist;
                forced_best_pos.pos = GetHead();
                if (debug)
                {
                    Tile bt = BoardGame.Instance.GetTileAt(forced_best_pos.pos);
                    bt.SetDebugging(true);
                    bt.SetColorDebug(Color.blue);
                }
            }
        }
        else if (didACellzDmg == 1)
        {
            // The best damage cell: lowest leftover enemy size, then nearest.
            forced_best_pos = sortedCellsDmg.First();
            if (debug)
            {
                Tile bt = BoardGame.Instance.GetTileAt(forced_best_pos.pos);
                bt.SetDebugging(true);
                bt.SetColorDebug(Color.cyan);
            }
        }
        else if (cellz.Count == 0)
        {
            //no tiles to move, so set no move flag and go somewhere
            movesRemaining = 0;
            // Reached when moves remain but no reachable cell qualified. The head becomes the
            // destination and the rest of the turn's moves are dropped.
            forced_best_pos = new Cellz();
            forced_best_pos.dmg = dmg;
            forced_best_pos.dist = minimumDist;
            forced_best_pos.pos = GetHead();
            forced_best_pos.attack = 1; //fix -> self always allows us to attack (true, and this might be hacky) 
            if (debug)
            {
                Tile bt = BoardGame.Instance.GetTileAt(forced_best_pos.pos);
                bt.SetDebugging(true);
                bt.SetColorDebug(Color.green);
            }
        }
        else
        {
            // Otherwise the candidate with the lowest dist wins.
            forced_best_pos = sortedX.First();
            if (debug)
            {
                Tile bt = BoardGame.Instance.GetTileAt(forced_best_pos.pos);
                bt.SetDebugging(true);
                bt.SetColorDebug(Color.red);
            }
        }

        if (forced_best_pos == null)
        {
            Debug.LogError("Move to nulL!");
        }
        else
        {
            // The destination is reported before any step is taken.
            callback(forced_best_pos.pos);
            Tile forced_best_posTile = BoardGame.Instance.GetTileAt(forced_best_pos.pos);
            // An empty or missing path happens when the destination is the head or cannot be
            // reached; the unit then waits 0.4 s and ends its movement.
            LinkedList<AStarNode> posData = AStar(forced_best_pos.pos, this.GetHead());
            if (posData == null || posData.Count < 1)
            {
                yield return new WaitForSeconds(0.4f);
                movesRemaining = 0;
                yield break;
            }
            var count = posData.Count;
            AStarNode node = posData.First();
            // Steps are capped by both path length and remaining moves. Each step shows the
            // movement range for 0.2 s, then goes through TryDoMove, which spends a move when it
            // succeeds.
            int moves = Math.Min(posData.Count, movesRemaining);
            for (int i = 0; i < moves; i++)
            {
                // The first pass uses the path's first node; later passes drop the node just
                // walked.
                if (i > 0)
                {
                    posData.RemoveFirst();
                    node = posData.First();
                }
                ShowMovementHighlights();
                yield return new WaitForSeconds(0.2f);
                ClearFriendlySprites();
                TryDoMove(node.pos);
            }
            movesRemaining = 0;
        }
    }

    public List<Link> TargetRangeFindPathForAgent(Link pos)
    {
        List<Link> toReturn = new List<Link>();
        return toReturn;
    }

    /// <summary>
    /// Converts a position in a square local grid to board coordinates. The grid's radius is this
    /// unit's range plus speed, and it is centred on the board's active unit head. For example,
    /// range 1, speed 2 and active head (5,4) give delta 3, so local (3,3) maps to (5,4) and local
    /// (0,0) maps to (2,1).
    /// </summary>
    public Link RangeToMapGL(Link pos)
    {
        var delta = this.stats.range + this.stats.speed;
        var target = StaticInstance<BoardGame>.Instance.GetActiveUnit();
        var xDelta = delta - target.GetHead().x;
        var yDelta = delta - target.GetHead().y;
        var d = pos.x - xDelta;
        var dd = pos.y - yDelta;
        return new Link(d, dd);
    }

    /// <summary>
    /// Inverse of RangeToMapGL; in its example, board (5,4) returns local (3,3).
    /// </summary>
    public Link MapToRangeGL(Link pos)
    {
        var delta = this.stats.range + this.stats.speed;
        var target = StaticInstance<BoardGame>.Instance.GetActiveUnit();
        var xDelta = delta - target.GetHead().x;
        var yDelta = delta - target.GetHead().y;
        var d = pos.x + xDelta;
        var dd = pos.y + yDelta;
        return new Link(d, dd);
    }

    /// <summary>
    /// Checks the four neighbours of pos for a non-allied unit. It returns (1, size minus force)
    /// for the last such unit found in left, right, up, down order, or (0, 0) when none is found.
    /// Force 2 with an enemy of size 5 to the right gives (1, 3).
    /// </summary>
    public Tuple<int, int> seekCanAttackMe(Link pos, int force)
    {
        int testDmg = 0;
        Link posOnBoard = pos;
        int w = StaticInstance<BoardGame>.Instance.getWidth();
        int h = StaticInstance<BoardGame>.Instance.getHeight();
        int can = 0;
        foreach (Vector2Int vector in new Vector2Int[]
                    {
                    Vector2Int.left,
                    Vector2Int.right,
                    Vector2Int.up,
                    Vector2Int.down
                    })
        {
            Vector2Int ab = posOnBoard + vector;
            // Off-board neighbours are skipped before any lookup.
            if (ab.x < 0 || ab.y < 0 || ab.x >= w || ab.y >= h) { continue; }
            if (null != StaticInstance<BoardGame>.Instance.GetTileAt(posOnBoard + vector))
            {
                BaseUnit enemy = StaticInstance<BoardGame>.Instance.GetUnitAt(posOnBoard + vector);
                if (enemy != null && !enemy.isAllyOf(this))
                {
                    testDmg = enemy.size - force;
                    can = 1;
                }
            }
        }
        return new Tuple<int, int>(can, testDmg);
    }

    /// <summary>
    /// Single-value form of seekCanAttackMe: the last adjacent enemy's size minus force, checked
    /// left, right, up, down, or 0 when no enemy is adjacent. A 0 can also mean an enemy whose size
    /// equals force.
    /// </summary>
    public int seekCanAttackGL(Link pos, int force)
    {
        int testDmg = 0;
        Link posOnBoard = pos;
        int w = StaticInstance<BoardGame>.Instance.getWidth();
        int h = StaticInstance<BoardGame>.Instance.getHeight();
        int can = 0;
        if (posOnBoard.x > 0 && null != StaticInstance<BoardGame>.Instance.GetTileAt(posOnBoard.x - 1, posOnBoard.y))
        {

            BaseUnit enemy = StaticInstance<BoardGame>.Instance.GetUnitAt(posOnBoard.x - 1, posOnBoard.y);
            if (enemy != null && !enemy.isAllyOf(this))
            {
                testDmg = enemy.size - force;
                can = 1;
            }
        }
        if (posOnBoard.x < w && null != StaticInstance<BoardGame>.Instance.GetTileAt(posOnBoard.x + 1, posOnBoard.y))
        {
            BaseUnit enemy = StaticInstance<BoardGame>.Instance.GetUnitAt(posOnBoard.x + 1, posOnBoard.y);
            if (enemy != null && !enemy.isAllyOf(this))
            {
                testDmg = enemy.size - force;
                can = 1;
            }
        }
        if (posOnBoard.y < h && null != StaticInstance<BoardGame>.Instance.GetTileAt(posOnBoard.x, posOnBoard.y + 1))
        {
            BaseUnit enemy = StaticInstance<BoardGame>.Instance.GetUnitAt(posOnBoard.x, posOnBoard.y + 1);
            if (enemy != null && !enemy.isAllyOf(this))
            {
                testDmg = enemy.size - force;
                can = 1;
            }
        }
        if (posOnBoard.y > 0 && null != StaticInstance<BoardGame>.Instance.GetTileAt(posOnBoard.x, posOnBoard.y - 1))
        {
            BaseUnit enemy = StaticInstance<BoardGame>.Instance.GetUnitAt(posOnBoard.x, posOnBoard.y - 1);
            if (enemy != null && !enemy.isAllyOf(this))
            {
                testDmg = enemy.size - force;
                can = 1;
            }
        }
        if (can == 1)
        {
            return testDmg;
        }

        return 0;
    }

    /// <summary>
    /// Counts the head's four neighbours that are off the board, not open terrain, holding a board
    /// item or holding any unit, own body included. The unit is trapped only when all four are
    /// blocked.
    /// </summary>
    public bool IsTrappedGL()
    {
        int count = 0;
        //peek
        foreach (Vector2Int v in G3Utils.Cardinals)
        {
            Vector2Int next = GetHead() + v;
            if (BoardGame.Instance.GetTileAt(next) == null || !BoardGame.Instance.GetTileAt(next).IsOpenTerrain() || BoardGame.Instance.GetBoardItemAt(next.x, next.y) != null || BoardGame.Instance.GetUnitAt(next.x, next.y) != null)
            {
                count++;
            }
        }
        //only if it can not move anywhere, then it is trapped
        return count == 4;
    }

    /// <summary>
    /// Uses the normal move rules instead, so an own body cell, or a board item for the player,
    /// still counts as a way out.
    /// </summary>
    public bool IsTrapped()
    {
        if (GetValidMoveDirections(GetHead()).Count == 0)
        {
            return true;
        }
        return false;
    }

    //returns null if no move was found
    public Link TryDoAiMove()
    {
        // Only chooses the step; the caller performs it.
        return TryMoveTowardNearestEnemyWithPathfindingAndSlide();
    }

    /// <summary>
    /// Runs the nearest-enemy attack on the board's coroutine runner and waits for it to finish.
    /// </summary>
    public IEnumerator TryDoAiAttack()
    {
        yield return StaticInstance<BoardGame>.Instance.StartCoroutine(AttackNearestEnemyDumb());
    }

    /// <summary>
    /// Spends one action with no effect after clearing overlays; the AI attack methods use it when
    /// no target qualifies.
    /// </summary>
    void PerformNullAction()
    {
        ClearFriendlySprites();
        actionsRemaining -= 1;
        return;
    }

    /// <summary>
    /// Attacks the nearest enemy body cell by Manhattan distance from the head when it is within
    /// the selected ability's range; otherwise the action is spent on nothing.
    /// </summary>
    public IEnumerator AttackNearestEnemyDumb()
    {
        var actiondef = this.GetActionDefInstance(selectedAction);
        int range = actiondef.range;
        List<Link> enemyTargets = GetNearestTargetsDumb();
        if (enemyTargets.Count == 0)
        {
            PerformNullAction();
            yield break;
        }
        Link targetPos = enemyTargets[0];
        // Same Manhattan measure and range as the check inside TryDoDefaultActionAnimated.
        if (Dist(targetPos, GetHead()) > range)
        {
            PerformNullAction();
            yield break;
        }
        var op = TryDoDefaultActionAnimated(targetPos.x, targetPos.y, result =>
         {
             result = 1; return;
         });
        yield return StaticInstance<BoardGame>.Instance.StartCoroutine(op);
    }

    /// <summary>
    /// Attacks the given cell when any enemy remains and the cell is within range. A null target or
    /// an empty enemy list spends the action on nothing, and whether the cell holds an enemy is
    /// left to TryDoDefaultActionAnimated.
    /// </summary>
    public IEnumerator AttackTarget(Link target)
    {
        var actiondef = this.GetActionDefInstance(selectedAction);
        int range = actiondef.range;
        var enemyTargets = GetNearestTargets();
        if (enemyTargets.Count == 0)
        {
            PerformNullAction();
            yield break;
        }
        if (target == null || Dist(target, GetHead()) > range)
        {
            PerformNullAction();
            yield break;
        }
        var op = TryDoDefaultActionAnimated(target.x, target.y, result =>
        {
            result = 1; 
            return;
        });
        yield return StaticInstance<BoardGame>.Instance.StartCoroutine(op);
    }

    /// <summary>
    /// Attacks targets[0], the nearest enemy cell; the list is ordered by distance alone.
    /// </summary>
    public IEnumerator AttackSmallestNearestEnemy()
    {
        var actiondef = this.GetActionDefInstance(selectedAction);
        int range = actiondef.range;
        var targets = GetNearestTargets();
        if (targets.Count == 0)
        {
            PerformNullAction();
            yield break;
        }
        //targets are sorted on dist, get the closest
        Link targetPos = targets[0].Item2;
        if (Dist(targetPos, GetHead()) > range)
        {
            PerformNullAction();
            yield break;
        }
        var op = TryDoDefaultActionAnimated(targetPos.x, targetPos.y, result =>
        {
            result = 1; return;
        });
        yield return StaticInstance<BoardGame>.Instance.StartCoroutine(op);
    }

    /// <summary>
    /// Aims at the smallest enemy unit it can reach. With range 1 it checks the four cells beside
    /// the head and keeps the first smallest in left, right, down, up order. With any other range
    /// it scans every enemy body cell within Manhattan range and keeps the first cell of the
    /// smallest unit.
    /// </summary>
    public IEnumerator AttackSmallestEnemyInRange()
    {
        var actiondef = this.GetActionDefInstance(selectedAction);
        int range = actiondef.range;

        if (range == 1)
        {
            int minSize = 1000;
            Link cp = null;
            foreach (Vector2Int dir in new Vector2Int[]
            {
                Vector2Int.left, Vector2Int.right, Vector2Int.down, Vector2Int.up
            })
            {
                Vector2Int next = this.GetHead() + dir;
                BaseUnit enemy = StaticInstance<BoardGame>.Instance.GetUnitAt(next);
                if (enemy != null && !enemy.isAllyOf(this) && enemy.size < minSize)
                {
                    minSize = enemy.size;
                    cp = new Link(next);
                }
            }

            if (cp == null)
            {
                PerformNullAction();
                yield break;
            }

            var op = TryDoDefaultActionAnimated(cp.x, cp.y, result =>
            {
                result = 1; return;
            });
            yield return StaticInstance<BoardGame>.Instance.StartCoroutine(op);

        }
        else
        {
            List<Link> inRange = GetTargetsInRange(range);
            if (inRange.Count == 0)
            {
                PerformNullAction();
                yield break;
            }

            Link minSizedInRange = inRange[0];
            // Sizes are read per cell, so a unit with several cells in range is compared once per
            // cell; strict less-than keeps the earliest cell.
            int minimum = StaticInstance<BoardGame>.Instance.GetUnitAt(minSizedInRange).size;
            foreach (Link l in inRange)
            {
                int temp_min = StaticInstance<BoardGame>.Instance.GetUnitAt(l).size;
                if (temp_min < minimum)
                {
                    minimum = temp_min;
                    minSizedInRange = l;
                }
            }
            var op = TryDoDefaultActionAnimated(minSizedInRange.x, minSizedInRange.y, result =>
            {
                result = 1; return;
            });
            yield return StaticInstance<BoardGame>.Instance.StartCoroutine(op);
        }
    }

    /// <summary>
    /// Cardinal offsets, in G3Utils.Cardinals order, whose one-step move from 'from' passes
    /// IsValidMove.
    /// </summary>
    public List<Vector2Int> GetValidMoveDirections(Vector2Int from)
    {
        var rval = new List<Vector2Int>();
        foreach (Vector2Int dir in G3Utils.Cardinals)
        {
            Vector2Int next = from + dir;
            if (IsValidMove(from, next))
            {
                rval.Add(dir);
            }
        }
        return rval;
    }

    public List<Vector2Int> GetValidMoveDirections(Link from)
    {
        return GetValidMoveDirections(new Vector2Int(from.x, from.y));
    }

    /// <summary>
    /// Spends one move without moving.
    /// </summary>
    void PerformNullMove()
    {
        movesRemaining -= 1;
        return;
    }

    /// <summary>
    /// Takes a uniformly random valid direction (Random.Range with int bounds excludes the upper
    /// bound) and moves straight through PerformMove. With no valid direction it spends a null move
    /// instead.
    /// </summary>
    public void PerformMoveRandom()
    {
        List<Vector2Int> validDirs = GetValidMoveDirections(this.GetHead());
        if (validDirs.Count == 0)
        {
            PerformNullMove();
            return;
        }
        int randomIndex = Random.Range(0, validDirs.Count);
        Vector2Int pick = validDirs[randomIndex];
        Link cur = this.GetHead();
        PerformMove(cur.x + pick.x, cur.y + pick.y);
    }

    public ActionDefSO GetMovementActionDef()
    {
        return StaticInstance<ResourceManager>.Instance.Actions.getByName("MovementDefault");
    }

    /// <summary>
    /// Highlights cells within the moves left this turn.
    /// </summary>
    public void ShowMovementHighlights()
    {
        ActionDefSO actionDef = GetMovementActionDef();
        ShowMovementHelperSprites(actionDef, movesRemaining);
    }

    public void ShowMovementHighlights(int range)
    {
        ActionDefSO actionDef = GetMovementActionDef();
        ShowMovementHelperSprites(actionDef, range);
    }

    public void ShowMovementHighlightsNoSelf(int range)
    {
        ActionDefSO actionDef = GetMovementActionDef();
        ShowMovementHelperSprites(actionDef, range);
    }

    /// <summary>
    /// Uses the AttackDefault definition's own range, not this unit's stats or its selected
    /// ability.
    /// </summary>
    public void ShowBasicAttackHighlights()
    {
        ActionDefSO actionDef = StaticInstance<ResourceManager>.Instance.Actions.getByName("AttackDefault");
        ShowActionHelperSprites(actionDef, actionDef.range);
    }

    /// <summary>
    /// Sprite and colour come from the selected ability's definition and the range from its
    /// instance, which for the default attack is stats.range.
    /// </summary>
    public void ShowDefaultActionHelperSprites()
    {
        var actionDef = this.GetActionDef(selectedAction);
        var range = this.GetActionDefInstance(selectedAction).range;
        ShowActionHelperSprites(actionDef, range);
    }

    /// <summary>
    /// The same highlights drawn at alpha 0.4.
    /// </summary>
    public void ShowDefaultActionHelperSpritesHalf()
    {
        var actionDef = this.GetActionDef(selectedAction);
        var range = this.GetActionDefInstance(selectedAction).range;
        ShowActionHelperSprites(actionDef, range, 0.4f);
    }

    /// <summary>
    /// Overlays every on-board cell within Manhattan range of the head, except the head, by
    /// scanning the enclosing square: range 2 scans 25 offsets and marks up to 12. Cells one step
    /// away use the directional immediate sprite when the definition has one, oriented by the
    /// offset, and the rest use rangeSprite. Every marked tile is recorded for
    /// ClearFriendlySprites.
    /// </summary>
    public virtual void ShowActionHelperSprites(ActionDefSO actionDef, int range, float alpha)
    {
        Link center = GetHead();
        for (int x = -range; x <= range; x++)
        {
            for (int y = -range; y <= range; y++)
            {
                int flatx = center.x + x;
                int flaty = center.y + y;
                Tile t = StaticInstance<BoardGame>.Instance.GetTileAt(flatx, flaty);
                if (t != null)
                {
                    int absX = Mathf.Abs(x);
                    int absY = Mathf.Abs(y);
                    int manhattan = absX + absY;
                    if (manhattan <= range && manhattan != 0)
                    {
                        Color col = actionDef.highlightColor;
                        // Only the alpha of the definition's highlight colour is replaced.
                        col.a = alpha;
                        if (actionDef.getRangeImmediateSprite() != null && manhattan == 1)
                        {
                            var v = new Vector2Int(x, y);
                            t.ShowOverlay(actionDef.getRangeImmediateSprite(), v, col);
                        }
                        else
                        {
                            t.ShowOverlay(actionDef.rangeSprite, col);
                        }
                        _myFriendlySprites.Add(t);
                    }
                }
            }
        }
    }

    public void ShowActionHelperSprites(ActionDefSO actionDef, int range)
    {
        ShowActionHelperSprites(actionDef, range, 1.0f);
    }

    bool IsUnitOtherThanSelf(BaseUnit u)
    {
        return u != null && u != this;
    }

    /// <summary>
    /// Like ShowActionHelperSprites, but it marks only open terrain free of other units and keeps
    /// the definition's colour unchanged. Own body cells can be marked when they are open. Reach is
    /// judged by distance alone, not by a path.
    /// </summary>
    public void ShowMovementHelperSprites(ActionDefSO actionDef, int range)
    {
        Link center = GetHead();
        for (int x = -range; x <= range; x++)
        {
            for (int y = -range; y <= range; y++)
            {
                int flatx = center.x + x;
                int flaty = center.y + y;
                Tile t = StaticInstance<BoardGame>.Instance.GetTileAt(flatx, flaty);
                if (t != null)
                {
                    int absX = Mathf.Abs(x);
                    int absY = Mathf.Abs(y);
                    int manhattan = absX + absY;
                    if (manhattan <= range && manhattan != 0 && !IsUnitOtherThanSelf(t.unitRef) && t.IsOpenTerrain() && manhattan != 0)
                    {
                        if (actionDef.getRangeImmediateSprite() != null && manhattan == 1)
                        {
                            var v = new Vector2Int(x, y);
                            t.ShowOverlay(actionDef.getRangeImmediateSprite(), v, actionDef.highlightColor);
                        }
                        else
                        {
                            t.ShowOverlay(actionDef.rangeSprite, actionDef.highlightColor);
                        }
                        _myFriendlySprites.Add(t);
                    }
                }
            }
        }
        // A player unit already at maxSize loses its tail on its next step into a new cell
        // (PerformMove), so that tail flashes while the range is shown. A one-cell unit is
        // excluded.
        if (size == stats.maxSize && size > 1 && faction == BoardGame.PLAYER_ID)
        {
            Debug.Log("set tail flashing and size is " + size.ToString());
            setTailFlashing(true);
        }
    }

    /// <summary>
    /// Stops the tail flash and hides every recorded overlay, logging an error for tiles that are
    /// gone or inactive. The record is emptied either way, so a second call only resets the flash.
    /// </summary>
    public void ClearFriendlySprites()
    {
        setTailFlashing(false);
        foreach (Tile t in _myFriendlySprites)
        {
            if (t != null && t.isActiveAndEnabled)
            {
                t.HideOverlay();
            }
            else
            {
                Debug.LogError("Tried to clear sprites from garbage tile");
            }
        }
        _myFriendlySprites.Clear();
    }

    /// <summary>
    /// Marks the turn done; the checkmark appears on the head tile only for a live unit.
    /// </summary>
    public void SetFinished()
    {
        this.finished = true;
        if (!this.isDead)
        {
            ShowCheckmark();
        }
    }

    /// <summary>
    /// Also hides the checkmark, even if none was shown.
    /// </summary>
    public void SetUnfinished()
    {
        this.finished = false;
        HideCheckmark();
    }

    public void ShowCheckmark()
    {
        StaticInstance<BoardGame>.Instance.GetTileAt(GetHead()).ShowCheckmark();
    }

    public void HideCheckmark()
    {
        StaticInstance<BoardGame>.Instance.GetTileAt(GetHead()).HideCheckmark();
    }

    public string getName()
    {
        return unitType.getName();
    }

    /// <summary>
    /// Acts on the tile of the last list entry.
    /// </summary>
    void setTailFlashing(bool toggle)
    {
        //set tailFlashing
        StaticInstance<BoardGame>.Instance.GetTileAt(GetTail()).SetTailFlashing(toggle);
    }

    /// <summary>
    /// Alive units of every other faction, as the board reports them.
    /// </summary>
    List<BaseUnit> GetEnemiesList()
    {
        return StaticInstance<BoardGame>.Instance.GetAliveOutOfFactionUnits(faction);
    }

    public List<Link> GetUniqueBodyLinks()
    {
        return BodyTraverse();
    }
    /// <summary>
    /// Collects each open-terrain cell beside any body cell once, keyed by position. Cells holding
    /// this unit's body or other units are included, because only terrain is checked.
    /// </summary>
    public List<Link> GetAdjacentTiles()
    {
        var retDict = new Dictionary<Vector2Int, Link>();
        foreach (Link currlink in this.GetUniqueBodyLinks())
        {
            foreach (var dir in G3Utils.Cardinals)
            {
                Tile xx = StaticInstance<BoardGame>.Instance.GetTileAt(currlink + dir);
                if (xx != null && xx.IsOpenTerrain())
                {
                    Vector2Int slot = currlink + dir;
                    if (!retDict.ContainsKey(slot))
                    {
                        retDict.Add(slot, new Link(slot));
                    }
                }
            }
        }
    
        return retDict.Values.ToList();
    }   
    /// <summary>
    /// Every enemy's distinct body cells, in enemy order and head to tail within each enemy.
    /// </summary>
    public List<Link> GetAllEnemyBodyTargets()
    {
        List<Link> allUnits = new List<Link>();
        foreach (BaseUnit enemy in GetEnemiesList())
        {
            allUnits.AddRange(enemy.GetUniqueBodyLinks());
        }
        return allUnits;
    }

    /// <summary>
    /// Enemy body cells within Manhattan range of the head.
    /// </summary>
    List<Link> GetTargetsInRange(int range)
    {
        List<Link> allLinks = GetAllEnemyBodyTargets();
        List<Link> numRange = new List<Link>();
        foreach (Link l in allLinks)
        {
            if (G3Utils.Manhattan(l, GetHead()) <= range)
            {
                numRange.Add(l);
            }
        }
        return numRange;
    }


    /// <summary>
    /// Enemy body cells sorted nearest first by Manhattan distance to the head. List.Sort is not
    /// stable, so equally near cells come in no set order.
    /// </summary>
    List<Link> GetNearestTargetsDumb()
    {
        List<Link> allLinks = GetAllEnemyBodyTargets();
        if (allLinks.Count == 0)
        {
            return allLinks;
        }
        allLinks.Sort((a, b) => Dist(a, GetHead()) - Dist(b, GetHead()));
        return allLinks;
    }

    /// <summary>
    /// Same ordering as GetNearestTargets, applied to this unit's own faction.
    /// </summary>
    List<Tuple<BaseUnit, Link>> GetNearestFriendlyTargets()
    {
        List<Tuple<BaseUnit, Link>> friendlyLinks = new List<Tuple<BaseUnit, Link>>();
        foreach (var b in StaticInstance<BoardGame>.Instance.GetAliveInFactionUnits(this.faction))
        {
            foreach (Link l in b.GetUniqueBodyLinks())
            {
                friendlyLinks.Add(new Tuple<BaseUnit, Link>(b, l));
            }
        }
        if (friendlyLinks.Count == 0)
        {
            return friendlyLinks;
        }
        friendlyLinks.Sort((a, b) => Dist(a.Item2, GetHead()) - Dist(b.Item2, GetHead()));
        return friendlyLinks;
    }

    //track base unit that the link belongs to
    List<Tuple<BaseUnit, Link>> GetNearestTargets()
    {
        // Pairs each enemy cell with its unit so callers can read the unit's size; sorted nearest
        // first, like GetNearestTargetsDumb.
        List<Tuple<BaseUnit, Link>> enemyLinks = new List<Tuple<BaseUnit, Link>>();
        foreach (var b in GetEnemiesList())
        {
            foreach (Link l in b.GetUniqueBodyLinks())
            {
                enemyLinks.Add(new Tuple<BaseUnit, Link>(b, l));
            }
        }

        if (enemyLinks.Count == 0)
        {
            return enemyLinks;
        }
        enemyLinks.Sort((a, b) => Dist(a.Item2, GetHead()) - Dist(b.Item2, GetHead()));
        return enemyLinks;
    }

    /// <summary>
    /// Keeps only the nearest distance tier: it walks the sorted list while the distance equals the
    /// first entry's and adds the entries AStar can reach from the head. Cells at distances 2, 2
    /// and 3 test only the two at 2.
    /// </summary>
    List<Tuple<BaseUnit, Link>> GetNearestPathableTargets()
    {
        List<Tuple<BaseUnit, Link>> nearest = GetNearestTargets();
        List<Tuple<BaseUnit, Link>> path_targets = new List<Tuple<BaseUnit, Link>>();
        if (nearest.Count == 0)
        {
            return nearest;
        }
        int current = 0;
        Tuple<BaseUnit, Link> target = nearest[current];
        int dist = Dist(target.Item2, GetHead());
        while (Dist(target.Item2, GetHead()) == dist)
        {
            // AStar returns a path even to an occupied goal, as long as a searched cell touches
            // it.
            if (AStar(target.Item2, GetHead()) != null)
            {
                path_targets.Add(target);
            }

            if (++current == nearest.Count)
            {
                break;
            }
            target = nearest[current];
        }
        return path_targets;
    }

    /// <summary>
    /// Steps straight toward the nearest enemy cell: vertically while the rows differ, horizontally
    /// once on the same row. When that step is invalid a null move is spent, and the TryDoMove that
    /// follows fails the same check, so nothing else happens.
    /// </summary>
    void TryMoveTowardNearestEnemyDumb()
    {
        List<Link> enemyLinks = GetNearestTargetsDumb();
        if (enemyLinks.Count == 0)
        {
            Debug.Log("No targets!");
            return;
        }
        Link target = enemyLinks[0];
        int diffx = target.x - GetHead().x;
        int diffy = target.y - GetHead().y;
        Vector2Int pickDirection = Vector2Int.zero;

        if (diffy == 0)
        {
            if (diffx > 0)
            {
                pickDirection = Vector2Int.right;
            }
            else
            {
                pickDirection = Vector2Int.left;
            }
        }
        else if (diffy > 0)
        {
            pickDirection = Vector2Int.up;
        }
        else
        {
            pickDirection = Vector2Int.down;
        }

        if (!IsValidMove(GetHead() + pickDirection))
        {
            PerformNullMove();
        }
        TryDoMove(GetHead() + pickDirection);
    }

    /// <summary>
    /// -1 when no enemy remains. Otherwise it is the Manhattan distance from the head to the
    /// nearest cell of the unit owning the nearest enemy cell.
    /// </summary>
    int DistToNearestEnemy()
    {
        List<Link> enemyLinks = GetNearestTargetsDumb();
        if (enemyLinks.Count == 0)
        {
            return -1;
        }
        BaseUnit target = StaticInstance<BoardGame>.Instance.GetUnitAt(enemyLinks[0]);
        return DistToUnit(GetHead(), target);
    }

    /// <summary>
    /// Returns a step toward the nearest enemy cell without moving, or null. It first tries one
    /// step along the axis with the larger gap, when not already beside the enemy. On equal gaps x
    /// is chosen only when dx equals dy: (3,-1) gives (1,0), (2,2) gives (1,0), and (2,-2) gives
    /// (0,-1).
    /// </summary>
    Link TryMoveTowardNearestEnemyLessDumb()
    {
        List<Link> enemyLinks = GetNearestTargetsDumb();
        if (enemyLinks.Count == 0)
        {
            Debug.Log("No targets!");
            return null;
        }
        Link target = enemyLinks[0];
        int diffx = target.x - GetHead().x;
        int diffy = target.y - GetHead().y;
        Vector2Int direction = new Vector2Int(diffx, diffy);

        Vector2Int preferredMove = default(Vector2Int);
        int max = Math.Abs(diffx) > Math.Abs(diffy) ? diffx : diffy;
        if (max == diffx) { preferredMove.x = Math.Sign(diffx); } else { preferredMove.y = Math.Sign(diffy); }
        BaseUnit enemy = StaticInstance<BoardGame>.Instance.GetUnitAt(target);
        // The preferred step is used only when not yet adjacent; when adjacent, the fallback below
        // can still return a sideways step that keeps distance 1.
        if (DistToUnit(GetHead(), enemy) > 1 && IsValidMove(GetHead() + preferredMove))
        {
            return new Link(GetHead() + preferredMove);
        }

        //if cant try another way
        List<Vector2Int> CardinalsSorted = new List<Vector2Int>(G3Utils.Cardinals);
        if (enemy == null)
        {
            Debug.LogError("No enemy at target link");
        }
        // Fallback: cardinal steps ordered by the resulting distance to the enemy's nearest cell;
        // the first valid one that does not increase that distance is taken.
        CardinalsSorted.Sort((a, b) => DistToUnit(GetHead() + a, enemy) - DistToUnit(GetHead() + b, enemy)); //sort in closest direction to enemy
        foreach (Vector2Int v in CardinalsSorted)
        {
            var currDist = DistToUnit(GetHead(), enemy);
            var newDist = DistToUnit(GetHead() + v, enemy);
            if (newDist <= currDist && IsValidMove(GetHead() + v))
            {

                return new Link(GetHead() + v);
            }
        }
        return null;
    }

    /// <summary>
    /// Chooses the AI's next step and returns it without moving. It aims at the first reachable
    /// cell of the nearest distance tier if there is one, else the nearest enemy cell. From two or
    /// more cells away it follows an A* first step. When already adjacent it looks for a step that
    /// keeps two cells of room, or else any step that does not move away.
    /// </summary>
    Link TryMoveTowardNearestEnemyWithPathfindingAndSlide()
    {
        List<Link> enemyLinks = GetNearestTargetsDumb();
        if (enemyLinks.Count == 0)
        {
            Debug.Log("No targets!");
            return null;
        }
        Link target = enemyLinks[0];

        //prefer paths non-repeating
        var friendlyNearestPathable = GetNearestPathableTargets();
        // The first reachable cell of the nearest tier replaces the plain nearest cell as the aim.
        if (friendlyNearestPathable.Count > 0)
        {
            target = friendlyNearestPathable[0].Item2;
        }

        BaseUnit enemy = StaticInstance<BoardGame>.Instance.GetUnitAt(target);
        // Distance to the enemy unit's nearest cell, which can differ from the distance to the
        // aimed cell.
        int distToTarget = DistToUnit(GetHead(), enemy);
        if (distToTarget > 1)
        {
            //we are PATHABLE GUARENTEED

            //added no self so that we do not consider ourselves as a destination for the a star
            //makes paths better choice when containing multiple enemies
            LinkedList<AStarNode> path2 = AStarPathNoSelf(enemy, GetHead());
            LinkedList<AStarNode> path = AStar(target, GetHead());

            if (path == null)
            {
                Debug.LogWarning("Impassable");
                return TryMoveTowardNearestEnemyLessDumb();
            }

            // The path holds the cells after the head, so First is the next step.
            Vector2Int moveTo = path.First().pos;
            // When both routes are equally long and the unit is below maxSize, the body-avoiding
            // first step is used, because stepping onto its own body adds no new cell. For
            // example, both paths of length 4 at size 3 of maxSize 5 use path2.
            if (path2 != null && path.Count == path2.Count && size < stats.maxSize)
            {
                moveTo = path2.First().pos;
            }

            // If the step turns out invalid, control reaches the error log and null at the end.
            if (distToTarget > 1 && IsValidMove(moveTo))
            {
                return new Link(moveTo);
            }

        }
        else
        {
            List<Vector2Int> CardinalsSorted = new List<Vector2Int>(G3Utils.Cardinals);
            if (enemy == null)
            {
                Debug.LogError("No enemy at target link");
            }
            CardinalsSorted.Sort((a, b) =>
            {
                var x = DistToUnit(GetHead() + a, enemy) - DistToUnit(GetHead() + b, enemy);
                return x;
            }); //sort in closest direction to enemy
            int currDist = DistToUnit(GetHead(), enemy);
            // Adjacent, with more than one move left or reach beyond 1: look for a valid step from
            // which the body-avoiding path to the enemy is exactly two cells long, that is, one
            // free cell and then the enemy cell.
            if (currDist == 1 && (this.movesRemaining > 1 || this.stats.range > 1))//this is too restrictive to get 2 moves or range 2, because we may already be adjacent
            {
                Debug.Log("trying to get more");

                List<Vector2Int> paths = new List<Vector2Int>();
                foreach (Vector2Int v in CardinalsSorted)
                {
                    if (IsValidMove(GetHead() + v))
                    {
                        LinkedList<AStarNode> path2 = AStarPathNoSelf(enemy, GetHead() + v);
                        if (path2 != null && path2.Count == 2)
                        {
                            paths.Add(GetHead() + v);
                        }
                    }
                }
                if (paths.Count > 0)
                {
                    return new Link(paths[0]);
                }
            }
            //do this regardless
            foreach (Vector2Int v in CardinalsSorted)
            {
                // Same fallback as in TryMoveTowardNearestEnemyLessDumb: the first valid step,
                // nearest first, that does not move away.
                currDist = DistToUnit(GetHead(), enemy);
                var newDist = DistToUnit(GetHead() + v, enemy);

                if (newDist <= currDist && IsValidMove(GetHead() + v))
                {
                    return new Link(GetHead() + v);
                }
            }
            return null;
        }

        Debug.LogError("not reachable");
        return null;
    }

    /// <summary>
    /// Variant that performs the chosen step itself, without the pathable-target preference or the
    /// body-avoiding route. From afar it takes the A* first step and calls
    /// TryMoveTowardNearestEnemyLessDumb when no path exists. When adjacent with no step that keeps
    /// or shortens the distance, it spends a null move.
    /// </summary>
    void TryMoveTowardNearestEnemyWithPathfinding()
    {
        List<Link> enemyLinks = GetNearestTargetsDumb();
        if (enemyLinks.Count == 0)
        {
            Debug.Log("No targets!");
            return;
        }
        Link target = enemyLinks[0];
        BaseUnit enemy = StaticInstance<BoardGame>.Instance.GetUnitAt(target);
        int distToTarget = DistToUnit(GetHead(), enemy);
        if (distToTarget > 1)
        {
            //we are PATHABLE GUARENTEED
            LinkedList<AStarNode> path = AStar(target, GetHead());
            if (path == null)
            {
                Debug.LogWarning("Impassable");
                TryMoveTowardNearestEnemyLessDumb();
                return;
            }

            Vector2Int moveTo = path.First().pos;

            if (distToTarget > 1 && IsValidMove(moveTo))
            {
                TryDoMove(moveTo);
                return;
            }

        }
        else
        {
            List<Vector2Int> CardinalsSorted = new List<Vector2Int>(G3Utils.Cardinals);
            if (enemy == null)
            {
                Debug.LogError("No enemy at target link");
            }
            CardinalsSorted.Sort((a, b) => DistToUnit(GetHead() + a, enemy) - DistToUnit(GetHead() + b, enemy)); //sort in closest direction to enemy
            foreach (Vector2Int v in CardinalsSorted)
            {
                var currDist = DistToUnit(GetHead(), enemy);
                var newDist = DistToUnit(GetHead() + v, enemy);
                if (newDist <= currDist && IsValidMove(GetHead() + v))
                {
                    TryDoMove(GetHead() + v);
                    return;
                }
            }
            PerformNullMove();
            return;
        }

    }

    /// <summary>
    /// Smallest Manhattan distance from pos to any distinct cell of the unit; a body with no cells
    /// gives 80808 after a warning.
    /// </summary>
    static int DistToUnit(Vector2Int pos, BaseUnit unitTarget)
    {
        var links = unitTarget.GetUniqueBodyLinks();
        if (links.Count == 0)
        {
            Debug.LogWarning("attempt to get dist to unit with no body");
            return 80808;
        }
        var minDist = Dist(links[0], pos);
        foreach (Link l in links)
        {
            int curDist = Dist(l, pos);
            if (curDist < minDist)
            {
                minDist = curDist;
            }
        }
        return minDist;
    }

    /// <summary>
    /// The unit's distinct cell nearest pos, with the head winning ties; Vector2Int.zero after a
    /// warning when the body is empty.
    /// </summary>
    static Vector2Int GetNearestLinkFromUnit(Vector2Int pos, BaseUnit unitTarget)
    {
        var links = unitTarget.GetUniqueBodyLinks();
        if (links.Count == 0)
        {
            Debug.LogWarning("attempt to get dist to unit with no body");
            return Vector2Int.zero;
        }

        Vector2Int best = links[0];
        var minDist = Dist(links[0], pos);
        foreach (Link l in links)
        {
            int curDist = Dist(l, pos);
            if (curDist < minDist)
            {
                best = l;
                minDist = curDist;
            }
        }
        return best;
    }

    static int Dist(Vector2Int a, Vector2Int b)
    {
        return G3Utils.Manhattan(a, b);
    }

    void UpdateTileDebug(Vector2Int v)
    {
        string output = String.Format("{0}  {1}\n{2}  {3}", 1, 2, 3, 4);
        StaticInstance<BoardGame>.Instance.GetTileAt(v).SetDebugText(output);
    }

    /// <summary>
    /// Debug text layout: g and h on the first line, f on the second.
    /// </summary>
    void UpdateTileDebug(Vector2Int v, int f, int g, int h)
    {
        string output = String.Format("{0}  {1}\n{2}  {3}", g, h, f, " ");
        StaticInstance<BoardGame>.Instance.GetTileAt(v).SetDebugText(output);
    }

    public void UnitDebug()
    {
        GetTargetsInRange(3);
    }

    /// <summary>
    /// Unit step along the axis with the larger gap from 'from' to 'to', by the same rule as
    /// TryMoveTowardNearestEnemyLessDumb. AStar uses it to break ties between equally long routes,
    /// and it returns zero when the two points coincide.
    /// </summary>
    public Vector2Int GetBestDir(Vector2Int to, Vector2Int from)
    {
        int diffx = to.x - from.x;
        int diffy = to.y - from.y;
        Vector2Int direction = new Vector2Int(diffx, diffy);

        Vector2Int preferredMove = default(Vector2Int);
        int max = Math.Abs(diffx) > Math.Abs(diffy) ? diffx : diffy;
        if (max == diffx) { preferredMove.x = Math.Sign(diffx); } else { preferredMove.y = Math.Sign(diffy); }
        return preferredMove;
    }

    //Used for ai pathfinding
    //Since moving backward is not allowed, when there is a tie, we prefer travelling in the direction
    //of the goal node
    public LinkedList<AStarNode> AStar(Vector2Int to, Vector2Int from)
    {
        bool debug = false;
        if (debug)
        {
            foreach (Tile t in BoardGame.Instance.getTilesAsList())
            {
                t.SetColorDebug(Color.clear);
                t.SetDebugging(false);
            }
        }

        // Grid A* from 'from' to 'to' over cells IsValidMove accepts, own body included; the start
        // cell itself is never tested. It returns the cells after 'from' up to and including 'to',
        // an empty list when the two are equal, or null when 'to' was never reached or touched.
        LinkedList<AStarNode> path = new LinkedList<AStarNode>();
        Dictionary<Vector2Int, AStarNode> open = new Dictionary<Vector2Int, AStarNode>();
        Dictionary<Vector2Int, AStarNode> closed = new Dictionary<Vector2Int, AStarNode>();
        var initial = new AStarNode(from, 0, G3Utils.Manhattan(to, from));
        open.Add(initial.pos, initial);
        //for iteration
        int xx = 0;

        while (open.Count > 0)
        {
            if (debug)
            {
                Debug.Log("open count " + open.Count.ToString());
            }
            //double while bug fallback!
            if (xx > 1000)
            {
                Debug.LogError("1000 itr in AStar while open loop");
                break;
            }
            xx++;

            var sorted = open.Values.ToList();
            // The open set is re-sorted on every pass to take the lowest f; equal f values come
            // out in no set order.
            sorted.Sort((a, b) => a.f.CompareTo(b.f));
            AStarNode curr = sorted[0];
            open.Remove(curr.pos);
            closed.Add(curr.pos, curr);

            if (debug)
            {
                StaticInstance<BoardGame>.Instance.GetTileAt(curr.pos).SetDebugging(true);
                StaticInstance<BoardGame>.Instance.GetTileAt(curr.pos).SetDebugText(curr.g.ToString() + "\n " + curr.h.ToString());
                StaticInstance<BoardGame>.Instance.GetTileAt(curr.pos).SetColorDebug(Color.cyan);
            }

            if (curr.pos == to)
            {
                break;
            }

            foreach (Vector2Int v in G3Utils.Cardinals)
            {
                Vector2Int next = curr.pos + v;
                bool inClosed = closed.ContainsKey(next);
                if (!inClosed)
                {
                    int g = curr.g + 1;
                    var heuristic = G3Utils.Heuristic(curr.pos, next, to);
                    float h = (heuristic);
                    AStarNode node = new AStarNode(next, g, h);
                    node.prev = curr;
                    // A refused neighbour is parked in closed along with its predecessor. This
                    // lets an occupied goal, such as an enemy cell, end a path: the search runs
                    // until open empties, and the lookup below still finds the goal through the
                    // cell that first touched it.
                    if (!IsValidMove(curr.pos, next))
                    {
                        closed.Add(next, node);
                    }
                    else if (open.ContainsKey(next))
                    {
                        AStarNode other;
                        open.TryGetValue(next, out other);
                        // An open cell is replaced by a shorter route, or by an equal one that
                        // arrives moving in the direction GetBestDir gives from the current cell
                        // toward the goal.
                        if ((node.g < other.g) || (node.g == other.g && GetBestDir(to, curr.pos) == v))
                        {
                            open.Remove(node.pos);
                            open.Add(node.pos, node);
                        }
                    }
                    else
                    {
                        open.Add(next, node);
                    }
                }
            }
        }
        AStarNode endNode;
        // If the goal is missing from closed, including when the 1000-pass cap ended the search
        // early, the result is null.
        if (!closed.TryGetValue(to, out endNode))
        {
            if (debug)
            {
                Debug.LogError("Can't find goal node in processed, impassable?");
            }
            return null;
        }

        // Walks the prev links back from the goal and prepends each node, so the path reads from
        // the first step to the goal.
        for (AStarNode n = endNode; n.pos != from; n = n.prev)
        {
            if (debug)
            {
                Debug.Log(n.pos.x.ToString() + " " + n.pos.y.ToString());
                StaticInstance<BoardGame>.Instance.GetTileAt(n.pos).SetColorDebug(Color.yellow);
            }
            path.AddFirst(n);
        }

        return path;
    }

    public LinkedList<AStarNode> AStarPathNoSelf(BaseUnit target, Vector2Int from)
    {
        bool debug = false;
        if (debug)
        {
            foreach (Tile t in BoardGame.Instance.getTilesAsList())
            {
                t.SetColorDebug(Color.clear);
                t.SetDebugging(false);
            }
        }

        LinkedList<AStarNode> path = new LinkedList<AStarNode>();
        Dictionary<Vector2Int, AStarNode> open = new Dictionary<Vector2Int, AStarNode>();
        Dictionary<Vector2Int, AStarNode> closed = new Dictionary<Vector2Int, AStarNode>();
        
        // Aims at the target unit's cell nearest to 'from' rather than at a given cell. Every
        // position in links counts as blocked, so the route never crosses this unit's body; 'from'
        // is the start and is not tested. Otherwise the search and the result match AStar.
        var trueTarget = GetNearestLinkFromUnit(from, target);
        var initial = new AStarNode(from, 0, G3Utils.Manhattan(trueTarget, from));
        open.Add(initial.pos, initial);
        int xx = 0;

        while (open.Count > 0)
        {
            if (debug)
            {
                Debug.Log("open count " + open.Count.ToString());
            }
            //double while bug fallback!
            if (xx > 1000)
            {
                Debug.LogError("1000 itr in AStar while open loop");
                break;
            }
            xx++;

            var sorted = open.Values.ToList();
            sorted.Sort((a, b) => a.f.CompareTo(b.f));
            AStarNode curr = sorted[0];
            open.Remove(curr.pos);
            closed.Add(curr.pos, curr);

            if (debug)
            {
                StaticInstance<BoardGame>.Instance.GetTileAt(curr.pos).SetDebugging(true);
                StaticInstance<BoardGame>.Instance.GetTileAt(curr.pos).SetDebugText(curr.g.ToString() + "\n " + curr.h.ToString());
                StaticInstance<BoardGame>.Instance.GetTileAt(curr.pos).SetColorDebug(Color.cyan);
            }

            if (curr.pos == trueTarget)
            {
                break;
            }


            foreach (Vector2Int v in G3Utils.Cardinals)
            {
                Vector2Int next = curr.pos + v;
                bool inClosed = closed.ContainsKey(next);
                if (!inClosed)
                {
                    int g = curr.g + 1;
                    var heuristic = G3Utils.Heuristic(curr.pos, next, trueTarget);
                    float h = (heuristic);
                    AStarNode node = new AStarNode(next, g, h);
                    node.prev = curr;
                    // isBodyLink checks every list entry, the head and repeated cells included.
                    if (!IsValidMove(curr.pos, next) || isBodyLink(next))
                    {
                        closed.Add(next, node);
                    }
                    else if (open.ContainsKey(next))
                    {
                        AStarNode other;
                        open.TryGetValue(next, out other);
                        if ((node.g < other.g) || (node.g == other.g && GetBestDir(trueTarget, curr.pos) == v))
                        {
                            open.Remove(node.pos);
                            open.Add(node.pos, node);
                        }
                    }
                    else
                    {
                        open.Add(next, node);
                    }
                }
            }
        }
        AStarNode endNode;
        if (!closed.TryGetValue(trueTarget, out endNode))
        {
            if (debug)
            {
                Debug.LogError("Can't find goal node in processed, impassable?");
            }
            return null;
        }

        for (AStarNode n = endNode; n.pos != from; n = n.prev)
        {
            if (debug)
            {
                Debug.Log(n.pos.x.ToString() + " " + n.pos.y.ToString());
                StaticInstance<BoardGame>.Instance.GetTileAt(n.pos).SetColorDebug(Color.yellow);
            }
            path.AddFirst(n);
        }

        return path;
    }

    /// <summary>
    /// Matches the position against every entry in links, including repeated positions.
    /// </summary>
    bool isBodyLink(Vector2Int nextPos)
    {
        foreach (Link l in links)
        {
            if (l.x == nextPos.x && l.y == nextPos.y)
            {
                return true;
            }
        }
        return false;
    }
}
