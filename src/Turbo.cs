/*
 * Speeds up an ally. A click in range on an allied unit other than itself raises that unit's speed
 * by this unit's damage stat, and plays the yellow effect and audio.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Turbo : BaseUnit
{
    public Turbo(BaseUnitSO so, int faction) : base(so, faction)
    {
        defaultActionName = "TurboBoost";
    }

    public override IEnumerator
    TryDoDefaultActionAnimated(int x, int y, System.Action<int> result)
    {
        Debug.Log("SHIFT INTO TURBO!");
        int hitResult = -1;
        ClearFriendlySprites();

        ActionDefSO actionDef = GetDefaultActionDef();

        int dist = G3Utils.Manhattan(x, y, GetHead().x, GetHead().y);
        int range = stats.range;
        // If the default action definition is not of type increaseMoveSpeed, nothing happens, and
        // result stays -1 even for a cell in range.
        if (dist <= range && actionDef.abilityType == AbilityType.increaseMoveSpeed)
        {
            BaseUnit unitAtClicked = StaticInstance<BoardGame>.Instance.GetUnitAt(x, y);
            if (unitAtClicked != null && unitAtClicked.isAllyOf(this) && unitAtClicked != this)
            {
                int damage = stats.damage;
                // Damage 2 boosts speed by 2; a Sovereign target doubles this to 4 within its 0 to
                // 20 clamp.
                unitAtClicked.increaseSpeed(damage);
                StaticInstance<BoardGame>.Instance.playEffectYellow(x, y);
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
