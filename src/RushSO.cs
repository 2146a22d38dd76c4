/*
 * Gives an allied unit extra moves this turn. Within range it adds damage to the target's
 * movesRemaining and clears its finished state, then applies any self-damage after a short pause.
 * The caster itself cannot be targeted.
 */
using UnityEngine;
using System;
using System.Collections;


[CreateAssetMenu(fileName = "RushSO", menuName = "My Game/Abilities/RushSO")]
public class RushSO: ActionDefSO
{
    public override string GetActionText(ActionDefInstance actionInst)
    {
        //type, Dmg, Clog, Grow, Rush, Surgery
        var dmg = actionInst.damage;
        // Pluralizes only above one: 1 gives "1 additional move", 2 gives "2 additional moves".
        return "Grant target " + dmg + " additional move" + (dmg > 1 ? "s" : "")+ " this turn";
    }

    public override IEnumerator TryDoActionAnimated(int x, int y, BaseUnit self, ActionDefInstance actionInst, System.Action<int> result)
    {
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
                target.movesRemaining += dmg;
                // A target that had already finished is marked unfinished so the added moves can
                // be used.
                if (target.finished)
                {
                    target.SetUnfinished();
                }

                StaticInstance<BoardGame>.Instance.playEffectYellow(x, y);

                def.playActionAudioClip();
                yield return null;

                hitResult = 1; // success

                if (actionInst.selfDamage > 0) {
                    // Pause of 0.75 seconds before the caster's own damage effect and animation.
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
