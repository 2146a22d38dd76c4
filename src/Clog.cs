/*
 * Slows an enemy. A click in range on a non-allied unit other than itself lowers that unit's speed
 * and plays the damage effect and audio. result gets -1 when out of range, 0 when there is no
 * target, and 1 on a hit.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Clog : BaseUnit
{
    public Clog(BaseUnitSO so, int faction) : base(so, faction)
    {
        defaultActionName = "Clog";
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
            if (unitAtClicked != null && !unitAtClicked.isAllyOf(this) && unitAtClicked != this)
            {
                // The slow uses the type's base definition damage, not current stats, so damage
                // boosts don't strengthen it. Damage 2 becomes increaseSpeed(-2).
                int damage = unitType.definition.damage;
                unitAtClicked.increaseSpeed(-damage);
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
