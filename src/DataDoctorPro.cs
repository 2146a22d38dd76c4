/*
 * Heals an ally. A click on an allied unit other than itself within range raises that unit's max
 * size by this unit's damage stat, and plays the effect and audio. result is -1 out of range, 0
 * for an invalid target, and 1 on success.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DataDoctorPro : BaseUnit
{
    public DataDoctorPro(BaseUnitSO so, int faction) : base(so, faction)
    {
        defaultActionName = "Surgery";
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
            // Both enemies and the unit itself are refused, so it can never raise its own max
            // size.
            if (unitAtClicked != null && unitAtClicked.isAllyOf(this) && unitAtClicked != this)
            {
                int health = stats.damage;
                unitAtClicked.increaseMaxSize(health);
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
