/*
 * Either damages an enemy in range by its current damage stat, or corrupts an empty open cell.
 * Corrupting turns the cell into impassable terrain with a decoration and gains 1 damage. result
 * is -1 out of range, 0 when neither case applies, and 1 otherwise.
 */
using EasyButtons;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DarkBitman : BaseUnit
{
    public DarkBitman(BaseUnitSO so, int faction) : base(so, faction)
    {
        defaultActionName = "DataCorrupt";
    }
    public override string GetActionText(int num)
    {
        if (num == 0)
            return base.GetActionText(num) + " or corrupt Sector and gain 1 strength";
        return base.GetActionText(num);
    }
    public override IEnumerator
    TryDoDefaultActionAnimated(int x, int y, System.Action<int> result)
    {
        int hitResult = -1;
        ClearFriendlySprites();
        ActionDefSO actionDef = GetDefaultActionDef();

        int dist = G3Utils.Manhattan(x, y, GetHead().x, GetHead().y);
        int range = stats.range;
        if (dist <= range)
        {
            BaseUnit unitAtClicked = StaticInstance<BoardGame>.Instance.GetUnitAt(x, y);
            Tile tileAtClicked = StaticInstance<BoardGame>.Instance.GetTileAt(x, y);
            // The enemy check runs first, and the corruption branch needs no unit on the cell, so
            // an occupied cell is never corrupted.
            if (unitAtClicked != null && !unitAtClicked.isAllyOf(this) && unitAtClicked != this)
            {
                int targetDamage = stats.damage;
                StaticInstance<BoardGame>.Instance.playEffectDamage(x, y, unitAtClicked);
                actionDef.playActionAudioClip();
                yield return StaticInstance<BoardGame>.Instance.StartCoroutine(unitAtClicked.DealDamageAnimated(targetDamage));
                yield return null;
                hitResult = 1;
            }
            else if (unitAtClicked == null && tileAtClicked != null && tileAtClicked.IsOpenTerrain())
            {
                // A cell only qualifies while it is open terrain with no unit on it, and each
                // corrupted cell calls increaseDamage(1) once.
                increaseDamage(1);
                tileAtClicked.SetTerrain(TerrainType.impassable);
                tileAtClicked.SetDecorative(29);
                StaticInstance<BoardGame>.Instance.playEffectDamage(x, y, unitAtClicked);
                actionDef.playActionAudioClip();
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
