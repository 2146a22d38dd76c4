/*
 * Halves an enemy. A click in range on a non-allied unit other than itself deals damage equal to
 * half the target's size, rounded down. It uses the default definition's audio and the selected
 * entry's range.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Zinwip : BaseUnit
{
    public Zinwip(BaseUnitSO so, int faction) : base(so, faction)
    {

    }
    public override ActionDefSO GetActionDef(int num)
    {
        return GetDefaultActionDef();
    }
    public override string GetActionText(int num)
    {
        return "Reduce target's size by half (rounded down)";
    }
    public override IEnumerator
    TryDoDefaultActionAnimated(int x, int y, System.Action<int> result)
    {
        int hitResult = -1;
        ClearFriendlySprites();
        ActionDefSO actionDef = GetActionDef(selectedAction);
        ActionDefInstance info = GetActionDefInstance(selectedAction);
        int dist = G3Utils.Manhattan(x, y, GetHead().x, GetHead().y);
        int range = info.range;
        if (dist <= range)
        {
            BaseUnit targetUnit = StaticInstance<BoardGame>.Instance.GetUnitAt(x, y);
            if (targetUnit != null && !targetUnit.isAllyOf(this) && targetUnit != this)
            {
                // halfSize rounds up, so damage rounds down. Size 7 gives halfSize 4 and damage 3,
                // leaving 4, while size 1 gives damage 0.
                int halfSize = (targetUnit.size / 2) + (targetUnit.size % 2);
                int damage = targetUnit.size - halfSize;
                actionDef.playActionAudioClip();
                // At zero damage only the audio plays, yet result still reports 1.
                if (damage > 0)
                {
                    StaticInstance<BoardGame>.Instance.playEffectDamage(x, y, targetUnit);
                    yield return StaticInstance<BoardGame>.Instance.StartCoroutine(targetUnit.DealDamageAnimated(damage));
                }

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
