/*
 * Runs a unit whose actions come from its type's ability list. Each index selects an
 * ActionDefInstance and the ActionDefSO it points to, and these supply the action's text, its size
 * gate and its animated action. When the list is empty, the index is past its end, or the entry
 * has no definition or no ability type, the calls fall back to BaseUnit's default action.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BaseUnitMulti: BaseUnit
{
    public BaseUnitMulti(BaseUnitSO so, int faction) : base(so, faction)
    {
        // There is one action slot per ability, with at least one, so a unit with an empty list
        // still offers the default action.
        actionCount = so.abilities.Count;
        if (actionCount == 0)
            actionCount = 1;
    }
    public override string GetActionText(int num)
    {
        // Numbers past the ability list use the base unit's text.
        if (num >= unitType.abilities.Count)
            return base.GetActionText(num);
        ActionDefInstance information = GetActionDefInstance(num);
        ActionDefSO actionDef = GetActionDef(num);
        if (actionDef == null)
            return base.GetActionText(num);
        string action = actionDef.GetActionText(information);
        // Worked: an entry with selfDamage 2 gives the definition's text plus " and delete 2 from
        // " and the unit's name.
        if (information.selfDamage > 0)
            action+= " and delete " + information.selfDamage + " from " + getName();
            
        return action;

    }
    public override bool CanDoAction(int num)
    {
        // Passes only while the current size is at least the entry's minSize, so size 3 against
        // minSize 4 is refused.
        return size >= GetActionDefInstance(num).minSize;
    }
    public override ActionDefSO GetActionDef(int num)
    {
        if (num >= unitType.abilities.Count)
            return GetDefaultActionDef();
        if (unitType.abilities[num].actionDefinition != null)
            return unitType.abilities[num].actionDefinition;

        return GetDefaultActionDef();
    }
    public override IEnumerator TryDoDefaultActionAnimated(int x, int y, System.Action<int> result)
    {
        if (unitType.abilities.Count == 0)
        {
            yield return base.TryDoDefaultActionAnimated(x,y,result);
            yield break;
        }
        ActionDefInstance info = GetActionDefInstance(selectedAction);
        if (info.abilityType == AbilityType.none || info.actionDefinition == null)
        {
            yield return base.TryDoDefaultActionAnimated(x,y,result);
            yield break;
        }
        if (info.actionDefinition != null)
        {
            Debug.Log("trying action from action def");
            // The definition runs the action for this unit and receives result, so it, not this
            // class, reports the hit outcome.
            yield return info.actionDefinition.TryDoActionAnimated(x, y, this, info, result);
        }
       


    }
}
