/*
 * Venom bite on an enemy in range. It cuts the target's speed by a fixed 50, then deals damage
 * equal to the damage stat. The audio plays only after the damage animation finishes, and result
 * reports -1, 0 or 1.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DesertBug : BaseUnit
{
    public DesertBug(BaseUnitSO so, int faction) : base(so, faction)
    {
        defaultActionName = "VenomBite";
    }

    public override IEnumerator
    TryDoDefaultActionAnimated(int x, int y, System.Action<int> result)
    {
        int hitResult = -1;
        ClearFriendlySprites();

        ActionDefSO actionDef = GetDefaultActionDef();

        int dist = G3Utils.Manhattan(x, y, GetHead().x, GetHead().y);
        // Range comes from the type's base definition, not from current stats, so range boosts
        // don't extend it.
        int range = unitType.definition.range;
        if (dist <= range)
        {
            BaseUnit unitAtClicked = StaticInstance<BoardGame>.Instance.GetUnitAt(x, y);
            if (unitAtClicked != null && !unitAtClicked.isAllyOf(this) && unitAtClicked != this)
            {
                int damage = stats.damage;
                // The 50 never scales with stats; a Sovereign target doubles it to -100 and its
                // speed clamps to 0.
                unitAtClicked.increaseSpeed(- 50);
                StaticInstance<BoardGame>.Instance.playEffectDamage(x, y, unitAtClicked);
                yield return StaticInstance<BoardGame>.Instance.StartCoroutine(unitAtClicked.DealDamageAnimated(damage));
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
