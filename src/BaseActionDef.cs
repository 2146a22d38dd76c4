/*
 * Builds plain ActionDef objects and lets them run a basic attack. AbilityFactory.CreateUnit logs
 * an error and returns null without a BaseUnitSO, and otherwise returns a new ActionDef.
 * ActionDef's coroutine takes range and damage from the acting unit's stats instead of an
 * instance, and has no self-damage step.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Collections;

public static class AbilityFactory
{
    public static ActionDef CreateUnit(int faction, int playerId, BaseUnitSO baseUnitSO)
    {
        if (baseUnitSO == null)
        {
            Debug.LogError("No baseUnitSO");
            return null;
        }

        return new ActionDef(); ;
    }
}

public class ActionDef
{
	public virtual bool CanDoAction() { return true; }
	public virtual IEnumerator TryDoActionAnimated (int x, int y, BaseUnit self, System.Action<int> result)
	{
        // Same codes as the asset version: -1 out of range, 0 for an empty cell or an ally, 1 on a
        // hit.
        int hitResult = -1;

		self.ClearFriendlySprites ();
        var def = self.GetDefaultActionDef();

        var dist = G3Utils.Manhattan(x, y, self.GetHead ().x, self.GetHead ().y);

		if (dist <= self.stats.range)
		{
			// The unit spends an action whenever the cell is in range, hit or miss.
			self.actionsRemaining--;

			BaseUnit target = StaticInstance<BoardGame>.Instance.GetUnitAt (x, y);
			
			if ((target != null) && (!target.isAllyOf (self)))
			{
				int dmg = self.stats.damage;
                
                StaticInstance<BoardGame>.Instance.playEffectDamage(x, y, target);
                
                def.playActionAudioClip();
                yield return StaticInstance<BoardGame>.Instance.StartCoroutine(target.DealDamageAnimated(dmg));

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
};
