/*
 * Two-action attack unit whose damage per action comes from its type's ability entries, with each
 * action gated by that entry's minSize. SetPreferedAction picks index 1 whenever size allows. The
 * action then deals the matching damage to an enemy in range and reports -1, 0 or 1 through
 * result.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Hack : BaseUnit
{
    public Hack(BaseUnitSO so, int faction) : base(so, faction)
    {
        actionCount = 2;
    }
    public override string GetActionDisplayName(int num)
    {
        // The ability list is indexed directly, so num must be below abilities.Count. An entry
        // named "Byte" with minSize 3 shows "Byte (3)"; with minSize 0 it shows just "Byte".
        string ret = unitType.abilities[num].actionName;
        int attackSize = unitType.abilities[num].minSize;
        if (attackSize > 0)
        {
            ret += " (" + attackSize + ")";
        }
        return ret;
    }
    public override string GetActionText(int num)
    {
        int damage = stats.damage;
        // Falls back to stats.damage when num has no ability entry.
        if (unitType.abilities.Count > num)
        {
            damage = unitType.abilities[num].damage;
        }
        return "Deals " + damage + " damage";
    }
    public override bool CanDoAction(int num)
    {
        return size >= unitType.abilities[num].minSize;
    }
    public override int SetPreferedAction() {
        // Needs an entry at index 1. With size 2 and that entry's minSize 3 the check fails, so
        // selectedAction becomes 0.
        if (CanDoAction(1))
            selectedAction = 1;
        else
            selectedAction = 0;
        return selectedAction;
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
        ActionDefSO actionDef = GetActionDef(selectedAction);

        int dist = G3Utils.Manhattan(x, y, GetHead().x, GetHead().y);
        int range = stats.range;
        if (dist <= range)
        {
            BaseUnit targetUnit = StaticInstance<BoardGame>.Instance.GetUnitAt(x, y);
            if (targetUnit != null && !targetUnit.isAllyOf(this) && targetUnit != this)
            {
                // Uses the same fallback as GetActionText, so the damage shown matches the damage
                // dealt.
                int targetDamage = stats.damage;
                if (unitType.abilities.Count > selectedAction)
                {
                    targetDamage = unitType.abilities[selectedAction].damage;
                }
                StaticInstance<BoardGame>.Instance.playEffectDamage(x, y, targetUnit);
                actionDef.playActionAudioClip();
                yield return StaticInstance<BoardGame>.Instance.StartCoroutine(targetUnit.DealDamageAnimated(targetDamage));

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
