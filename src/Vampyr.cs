/*
 * Drains any unit other than itself in range, allied or not. It deals the selected entry's damage
 * and gains max size equal to what the target could lose. result is -1, 0 or 1.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Vampyr : BaseUnit
{
    public Vampyr(BaseUnitSO so, int faction) : base(so, faction)
    {
        defaultActionName = "VampyrBite";
    }

    public override string GetActionText(int num)
    {
        if (num == 0)
            return base.GetActionText(num)+ " and gain that much max size";
        return base.GetActionText(num);

    }
    public override IEnumerator
    TryDoDefaultActionAnimated(int x, int y, System.Action<int> result)
    {
        int hitResult = -1;
        ClearFriendlySprites();

        ActionDefSO actionDef = GetDefaultActionDef();
        ActionDefInstance info = GetActionDefInstance(selectedAction);

        int dist = G3Utils.Manhattan(x, y, GetHead().x, GetHead().y);
        int range = info.range;
        if (dist <= range)
        {
            // An action is spent as soon as the click is in range, even if no valid unit is there.
            actionsRemaining--;
            BaseUnit unitAtClicked = StaticInstance<BoardGame>.Instance.GetUnitAt(x, y);
            if (unitAtClicked != null && unitAtClicked != this)
            {
                int damage = info.damage;
                StaticInstance<BoardGame>.Instance.playEffectDamage(x, y, unitAtClicked);
                actionDef.playActionAudioClip();
                // Measured before the hit, so the gain is capped by the target's size at that
                // moment: damage 4 on a size-3 target gains 3.
                int healthInc = Mathf.Min(damage, unitAtClicked.size);
                yield return StaticInstance<BoardGame>.Instance.StartCoroutine(unitAtClicked.DealDamageAnimated(damage));
                increaseMaxSize(healthInc);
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
