/*
 * Raises an ally's move rate by the action's damage. Within range it targets allied units other
 * than the caster, plays the yellow effect and sound, then applies any self-damage after a
 * 0.75-second pause. It mirrors ClogSO with the sign reversed and the target rule inverted.
 */
using UnityEngine;
using System;
using System.Collections;


[CreateAssetMenu(fileName = "TurboSO", menuName = "My Game/Abilities/TurboSO")]
public class TurboSO: ActionDefSO
{
    public override string GetActionText(ActionDefInstance actionInst)
    {
        //type, Dmg, Clog, Grow, Rush, Surgery
        var dmg = actionInst.damage;
        var desc = "Increase target move rate by " + dmg;
        return desc;
    }

    public override IEnumerator TryDoActionAnimated(int x, int y, BaseUnit self, ActionDefInstance actionInst, System.Action<int> result)
    {
        Debug.Log("SHIFT INTO TURBO! turboSO");
        // -1 out of range, 0 for an empty cell, an enemy or the caster, 1 on success.
        int hitResult = -1;

        self.ClearFriendlySprites();
        ActionDefSO def = this;
        var dist = G3Utils.Manhattan(x, y, self.GetHead().x, self.GetHead().y);

        if (dist <= actionInst.range)
        {
            BaseUnit target = StaticInstance<BoardGame>.Instance.GetUnitAt(x, y);

            if ((target != null) && (target.isAllyOf(self)) && target != self)
            {
                int dmg = actionInst.damage;

                // A positive argument, where ClogSO passes the negated amount.
                target.increaseSpeed(dmg);

                StaticInstance<BoardGame>.Instance.playEffectYellow(x, y);

                def.playActionAudioClip();

                yield return null ;

                hitResult = 1; // success

                if (actionInst.selfDamage > 0)
                {
                    // Pause before the caster's own damage effect and animation.
                    yield return new WaitForSeconds(.75f);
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
