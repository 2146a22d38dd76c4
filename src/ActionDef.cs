/*
 * Defines an action asset and the per-use values it works from. ActionDefSO holds sprites, colors,
 * audio and default numbers, while the coroutine reads range, damage and self-damage from an
 * ActionDefInstance. Subclasses override GetActionText and TryDoActionAnimated, and each run
 * reports its outcome through the result callback.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Collections;

[Serializable]
public class ActionDefInstance
{
    public string actionName;
    public AbilityType abilityType;
    public int range;
    public int damage;
    public int minSize;
    public int selfDamage;
    public ActionDefSO actionDefinition;
}


[CreateAssetMenu(fileName = "ActionDefSO", menuName = "My Game/Units/ActionDefSO")]
public class ActionDefSO: ScriptableObject
{
    public AudioClip actionAudioClip;

    public Sprite icon;
    public Sprite rangeSprite;
    public Sprite rangeImmediateSprite;

    public Color highlightColor = Color.white;
    public Color actionButtonColor = Color.red;
    public int range;
    public int damage;
    public int minSize;
    public int selfDamage;
    public AbilityType abilityType;
    public string actionName;

    public Sprite getRangeImmediateSprite()
    {
        // Falls back to rangeSprite when no separate immediate-range sprite is assigned.
        return rangeImmediateSprite != null ? rangeImmediateSprite : rangeSprite;
    }

    public void playActionAudioClip()
    {
        StaticInstance<SoundManager>.Instance.PlaySound(actionAudioClip);
    }
    public void playDamageAudioClip()
    {
        StaticInstance<SoundManager>.Instance.PlaySound(StaticInstance<SoundManager>.Instance.damageAudioClip);
    }

    public virtual string GetActionText(ActionDefInstance actionInst)
    {
        // Dmg, Clog, Grow, Rush, Surgery
        var dmg = actionInst.damage;
        var desc = "Deletes " + dmg + " sector";
        // Any count other than one is pluralized, so 0 gives "Deletes 0 sectors from target" and 1
        // gives "Deletes 1 sector from target".
        if (dmg != 1) desc += "s";
        desc += " from target";
        return desc;
    }

    public string getActionName()
    {
        // A null or empty actionName falls back to the asset's name.
        return (actionName != null && actionName != "") ? actionName : this.name;
    }

    public virtual IEnumerator TryDoActionAnimated(int x, int y, BaseUnit self, ActionDefInstance actionInst, System.Action<int> result)
    {
        // Stays -1 when the cell is out of range; becomes 0 for an empty cell or an ally, and 1 on
        // a hit.
        int hitResult = -1;

        self.ClearFriendlySprites();
        // The sound played comes from the unit's default action definition, not from this asset.
        var def = self.GetDefaultActionDef();
        var dist = G3Utils.Manhattan(x, y, self.GetHead().x, self.GetHead().y);

        if (dist <= actionInst.range)
        {
            // An action is spent whenever the cell is in range, even if nothing is hit.
            self.actionsRemaining--;

            BaseUnit target = StaticInstance<BoardGame>.Instance.GetUnitAt(x, y);

            if ((target != null) && (!target.isAllyOf(self)))
            {
                int dmg = actionInst.damage;
                
                StaticInstance<BoardGame>.Instance.playEffectDamage(x, y, target);
                
                def.playActionAudioClip();
                yield return StaticInstance<BoardGame>.Instance.StartCoroutine(target.DealDamageAnimated(dmg));
                
                if (actionInst.selfDamage > 0) 
                {
                    yield return StaticInstance<BoardGame>.Instance.StartCoroutine(self.DealDamageAnimated(actionInst.selfDamage));
                }

                hitResult = 1; // success
            }
            else
            {
                hitResult = 0; // miss
            }
        }

        result?.Invoke(hitResult);
        yield return null;
    }
}
