/*
 * Two-action unit. Fire (index 0) runs the base default action, and Ice (index 1) runs TryDoIce,
 * which slows an enemy in range. Ice takes its text and slow amount from ability entry 1 and its
 * audio from the action definition named "Clog". Both actions are always allowed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Guru : BaseUnit
{
    public Guru(BaseUnitSO so, int faction) : base(so, faction)
    {
        actionCount = 2;
    }
    public override string GetActionDisplayName(int num)
    {
        return (num == 0) ? "Fire" : "Ice";
    }
    public override string GetActionText(int num)
    {
        if (num == 0)
                return base.GetActionText(0);
            if (num == 1)
                return "Slows target by " + GetActionDefInstance(1).damage;
        // Any number other than 0 or 1 gets empty text.
        return "";

    }
    public override bool CanDoAction(int num)
    {
        return true;
    }
    public override ActionDefSO GetActionDef(int num)
    {
        if (num == 1)
            return StaticInstance<ResourceManager>.Instance.Actions.getByName("Clog");
        return GetDefaultActionDef();
    }
    public override IEnumerator
    TryDoDefaultActionAnimated(int x, int y, System.Action<int> result)
    {

        if (selectedAction == 0)
        {
            // Runs the base coroutine nested, so result is invoked there. The yield break stops
            // Ice from also running.
            yield return base.TryDoDefaultActionAnimated(x,y,result);
            yield break;
        }
        yield return TryDoIce(x, y, result);



    }
    IEnumerator
    TryDoIce(int x, int y, System.Action<int> result)
    {
        Debug.Log("ICE!");
        int hitResult = -1;
        ClearFriendlySprites();

        ActionDefSO actionDef = GetActionDef(1);

        int dist = G3Utils.Manhattan(x, y, GetHead().x, GetHead().y);
        int range = stats.range;
        if (dist <= range)
        {
            BaseUnit unitAtClicked = StaticInstance<BoardGame>.Instance.GetUnitAt(x, y);
            if (unitAtClicked != null && !unitAtClicked.isAllyOf(this) && unitAtClicked != this)
            {
                // The slow is entry 1's damage, so damage 3 becomes increaseSpeed(-3). Range still
                // comes from stats.range, not from entry 1.
                int damage = GetActionDefInstance(1).damage;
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
