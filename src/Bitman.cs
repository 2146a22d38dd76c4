/*
 * Acts as a terrain editor. A click within range toggles an empty cell between open terrain and no
 * terrain, and plays audio and a matching effect. Through result it reports -1 when out of range,
 * 0 when the cell is occupied, missing or of some other terrain, and 1 after a toggle.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Bitman : BaseUnit
{
    public Bitman(BaseUnitSO so, int faction) : base(so, faction)
    {
        defaultActionName = "Zero";
    }
    public override string GetActionText(int num)
    {
        return "Add/Remove Sector of the Grid";
    }
    public override IEnumerator
    TryDoDefaultActionAnimated(int x, int y, System.Action<int> result)
    {
        Debug.Log("ZERO ONE");
        int hitResult = -1;
        ClearFriendlySprites();
        ActionDefSO actionDef = GetDefaultActionDef();
        // Distance is Manhattan from the head: a head at (2,3) and a click at (4,5) give 4, so
        // stats.range must be at least 4.
        int dist = G3Utils.Manhattan(x, y, GetHead().x, GetHead().y);
        int range = stats.range;
        if (dist <= range)
        {
            Tile tile = StaticInstance<BoardGame>.Instance.GetTileAt(x, y);
            BaseUnit unitAtClicked = tile == null ? null : tile.unitRef;
            if (tile == null)
            {
                Debug.LogError("null tile clicked!");
            }

            // An occupied or missing cell is never altered; this reports 0.
            if (unitAtClicked != null || tile == null)
            {
                hitResult = 0;

            }
            else if (tile.IsOpenTerrain())
            {
                // An open cell becomes nothing, and the branch below turns nothing back into open,
                // so repeated clicks alternate.
                tile.SetTerrain(TerrainType.nothing);
                actionDef.playActionAudioClip();
                StaticInstance<BoardGame>.Instance.playEffectZero(x,y);
                yield return null;
                hitResult = 1;
            }
            else if (tile.terrain == TerrainType.nothing)
            {
                tile.SetTerrain(TerrainType.open);
                actionDef.playActionAudioClip();
                StaticInstance<BoardGame>.Instance.playEffectOne(x,y);
                yield return null;
                hitResult = 1;
            }
            else
            {
                hitResult = 0;
            }
        }
        result.Invoke(hitResult);
        yield return null;
    }

}
