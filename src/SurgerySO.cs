/*
 * Raises an ally's maximum size. Within range it calls increaseMaxSize on any allied unit other
 * than the caster, plays the surgery effect and sound, and then applies any self-damage after a
 * 0.75-second pause.
 */
using UnityEngine;
using System.Collections;


[CreateAssetMenu(fileName = "SurgerySO", menuName = "My Game/Abilities/SurgerySO")]
public class SurgerySO: ActionDefSO
{
    public override string GetActionText(ActionDefInstance actionInst)
    {
        //type, Dmg, Clog, Grow, Rush, Surgery
        var dmg = actionInst.damage;
        return "Increases maximum size of target program by " + dmg;
    }

    public override IEnumerator TryDoActionAnimated(int x, int y, BaseUnit self, ActionDefInstance actionInst, System.Action<int> result)
    {
        Debug.Log("SHIFT INTO TURBO!");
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
                // Only the maximum changes; the target gains no segments here, unlike GrowSO.
                target.increaseMaxSize(dmg);

                StaticInstance<BoardGame>.Instance.playEffectSurgery(x, y);
                def.playActionAudioClip();

                yield return null ;

                hitResult = 1; // success

                if (actionInst.selfDamage > 0)
                {
                    // Waits so the surgery effect plays before the caster's damage effect.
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
