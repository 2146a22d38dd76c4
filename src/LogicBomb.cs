/*
 * Single-use attack. It hits an enemy within the selected entry's range for that entry's damage,
 * waits half a second, then damages itself by its own size. result is -1 out of range, 0 when
 * there is no enemy, and 1 on a hit.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LogicBomb : BaseUnit
{
    public LogicBomb(BaseUnitSO so, int faction) : base(so, faction)
    {
        // Only one action is declared; CanDoAction and GetActionDef both ignore num.
        actionCount = 1;
    }
    public override string GetActionText(int num)
    {
        return base.GetActionText(0) + ", then erase LogicBomb";
    }
    public override bool CanDoAction(int num)
    {
        return true;
    }
    public override ActionDefSO GetActionDef(int num)
    {
        return GetDefaultActionDef();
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

            BaseUnit targetUnit = StaticInstance<BoardGame>.Instance.GetUnitAt(x, y);
            if (targetUnit != null && !targetUnit.isAllyOf(this))
            {
                int targetDamage = info.damage;
                StaticInstance<BoardGame>.Instance.playEffectDamage(x, y, targetUnit);
                actionDef.playActionAudioClip();
                yield return StaticInstance<BoardGame>.Instance.StartCoroutine(targetUnit.DealDamageAnimated(targetDamage));
                hitResult = 1;
                // The self-damage is tied to action 0 and only follows a hit, so a miss or an
                // out-of-range click leaves the unit untouched.
                if (selectedAction == 0)
                {
                    yield return new WaitForSeconds(0.5f);
                    StaticInstance<BoardGame>.Instance.playEffectDamage(GetHead().x, GetHead().y, this);
                    yield return StaticInstance<BoardGame>.Instance.StartCoroutine(DealDamageAnimated(size));
                }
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
