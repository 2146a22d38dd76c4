/*
 * Unit with two actions that share the default action definition. Sting hits an enemy in range for
 * the selected entry's damage, and Kamikazee does the same and then damages the BuzzBomb by its
 * own size. Both actions are always allowed, and result gets -1 out of range, 0 when there is no
 * enemy, and 1 on a hit.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BuzzBomb : BaseUnit
{
    public BuzzBomb(BaseUnitSO so, int faction) : base(so, faction)
    {
        actionCount = 2;
    }
    public override string GetActionDisplayName(int num)
    {
        return (num == 0) ? "Sting" : "Kamikazee";
    }
    public override string GetActionText(int num)
    {
        if (num == 1)
            return base.GetActionText(1) + " then delete BuzzBomb";
        return base.GetActionText(0);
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
        // Range and damage come from the entry for selectedAction, so the two actions can differ
        // in reach and strength.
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
                // Only the second action hurts the unit itself, by its full size. The half-second
                // wait lets the hit effect play before the self effect starts.
                if (selectedAction == 1)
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
