/*
 * Support unit that spends itself. A click on an allied unit other than itself within range raises
 * that unit's range by 1, then damages the Squire by its own size. result is -1, 0 or 1.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Squire : BaseUnit
{
    public Squire(BaseUnitSO so, int faction) : base(so, faction)
    {
        defaultActionName = "Squire";
    }

    public override string GetActionText(int num)
    {
        if (num == 0)
            return "Increase target's range by 1 and delete " + getName();
        return base.GetActionText(num);
    }
    public override IEnumerator
    TryDoDefaultActionAnimated(int x, int y, System.Action<int> result)
    {
        int hitResult = -1;
        ClearFriendlySprites();

        ActionDefSO actionDef = GetDefaultActionDef();

        int dist = G3Utils.Manhattan(x, y, GetHead().x, GetHead().y);
        // Range comes from the type definition when its ability type is none, and from the default
        // action definition's range otherwise.
        int range = (unitType.definition.abilityType == AbilityType.none)?unitType.definition.range:actionDef.range;
        if (dist <= range)
        {
            BaseUnit unitAtClicked = StaticInstance<BoardGame>.Instance.GetUnitAt(x, y);
            if (unitAtClicked != null && unitAtClicked.isAllyOf(this) && unitAtClicked != this)
            {
                int increase = 1;
                unitAtClicked.increaseRange(increase);
                StaticInstance<BoardGame>.Instance.playEffectDamage(x, y, unitAtClicked);
                actionDef.playActionAudioClip();
                // Self-damage equals the full size and is applied only after a successful buff.
                yield return StaticInstance<BoardGame>.Instance.StartCoroutine(DealDamageAnimated(size));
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
