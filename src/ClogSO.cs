/*
 * Lowers an enemy's move rate. Within range it targets any non-allied unit other than the caster
 * and calls increaseSpeed with a negative amount. When actionName is "Hang", damage is a target
 * rate rather than a reduction. Self-damage, if set, follows after a one-second pause.
 */
using UnityEngine;
using System;
using System.Collections;


[CreateAssetMenu(fileName = "ClogSO", menuName = "My Game/Abilities/ClogSO")]
public class ClogSO: ActionDefSO
{
    public override string GetActionText(ActionDefInstance actionInst)
    {
        //type, Dmg, Clog, Grow, Rush, Surgery
        var dmg = actionInst.damage;
        if (actionInst.actionName == "Hang")
        {
            // For "Hang", damage is the rate to set, not the amount to subtract.
            return "Decreases move rate of target to " + dmg;
        }
        var desc = "Decreases move rate of target by " + dmg;
        return desc;
    }

    public override IEnumerator TryDoActionAnimated(int x, int y, BaseUnit self, ActionDefInstance actionInst, System.Action<int> result)
    {
        // -1 out of range, 0 for an empty cell, an ally or the caster, 1 on success.
        int hitResult = -1;

        self.ClearFriendlySprites();

        var dist = G3Utils.Manhattan(x, y, self.GetHead().x, self.GetHead().y);

        if (dist <= actionInst.range)
        {
            BaseUnit target = StaticInstance<BoardGame>.Instance.GetUnitAt(x, y);

            if ((target != null) && (!target.isAllyOf(self)) && target != self)
            {
                var dmg = actionInst.damage;
                if (actionInst.actionName == "Hang")
                {
                    // Turns the target rate into a reduction: speed 5 and damage 2 gives 3, so
                    // increaseSpeed(-3) aims at a rate of 2.
                    dmg = target.stats.speed - dmg;
                }
                target.increaseSpeed(-dmg);

                StaticInstance<BoardGame>.Instance.playEffectYellow(x, y);

                playActionAudioClip();
                yield return null;

                hitResult = 1; // success

                if (actionInst.selfDamage > 0)
                {
                    // The pause lets the clog effect play before the caster's own damage effect.
                    yield return new WaitForSeconds(1);
                    StaticInstance<BoardGame>.Instance.playEffectDamage(self.GetHead().x, self.GetHead().y, self);
                    yield return StaticInstance<BoardGame>.Instance.StartCoroutine(self.DealDamageAnimated(actionInst.selfDamage));
                }
            }
            else
            {
                hitResult = 0; // miss
            }
        }

        result?.Invoke(hitResult);
        yield return null;
    }
};
