/*
 * Grows a unit by adding tail segments on free tiles next to it. Any unit in range except the
 * caster qualifies, ally or enemy. PickGrowCandidates caps the count by open neighbours and
 * remaining room under maxSize, then chooses tiles at random, and the coroutine adds them one at a
 * time with a short pause each.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System;
using System.Collections;


[CreateAssetMenu(fileName = "GrowSO", menuName = "My Game/Abilities/GrowSO")]
public class GrowSO : ActionDefSO
{
    public override string GetActionText(ActionDefInstance actionInst)
    {
        //type, Dmg, Clog, Grow, Rush, Surgery
        var dmg = actionInst.damage;
        var desc = "Add up to " + dmg + " sectors to target";
        return desc;
    }

    public override IEnumerator TryDoActionAnimated(int x, int y, BaseUnit self, ActionDefInstance actionInst, System.Action<int> result)
    {
        // -1 out of range, 0 for an empty cell or the caster, 1 otherwise, even when nothing could
        // be added.
        int hitResult = -1;

        self.ClearFriendlySprites();

        var dist = G3Utils.Manhattan(x, y, self.GetHead().x, self.GetHead().y);

        if (dist <= actionInst.range)
        {
            BaseUnit target = StaticInstance<BoardGame>.Instance.GetUnitAt(x, y);

            if ((target != null) && (target != self))
            {
                var numGrow = actionInst.damage;
                List<Link> growCandidates = PickGrowCandidates(target, numGrow);
                playActionAudioClip();
                // Each segment plays the cross effect at the aimed cell, waits 0.2 seconds, then
                // adds a tail piece at the chosen tile.
                foreach (var candidate in growCandidates)
                {
                    StaticInstance<BoardGame>.Instance.playEffectCross(x,y);
                    yield return new WaitForSeconds(.2f);
                    target.AddTailAt(candidate.x, candidate.y);
                }

                // With no candidates the cross effect still plays once, so the player sees the
                // action land.
                if (growCandidates.Count == 0)
                {
                    StaticInstance<BoardGame>.Instance.playEffectCross(x, y);
                }
                yield return null;

                hitResult = 1; // success

                if (actionInst.selfDamage > 0)
                {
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

    private List<Link> PickGrowCandidates(BaseUnit target, int numGrow)
    {
        List<Link> open = GetOpenAdjacentTiles(target);
        Debug.Log("grow candidates " + open.Count);
        // Caps by open tiles, then by room left: with 5 open tiles, damage 3, maxSize 6 and size
        // 5, min(5,3) is 3 and min(1,3) is 1, so one tile grows.
        numGrow = Mathf.Min(open.Count, numGrow);
        numGrow = Mathf.Min(target.stats.maxSize - target.size, numGrow);
        // Ordering by a random key shuffles the tiles before taking the first numGrow; a negative
        // count from an oversized unit makes Take return none.
        var ret = open.OrderBy(x => UnityEngine.Random.Range(0f, 1f)).Take(numGrow).ToList();
        return ret;
    }

    private List<Link> GetOpenAdjacentTiles(BaseUnit target)
    {
        List<Link> returnList = new List<Link>();
        List<Link> adjacentTiles = target.GetAdjacentTiles();
        Debug.Log("adjacent tiles " + adjacentTiles.Count);
        foreach (Link l in adjacentTiles)
        {
            // A tile counts as open only if it has neither a unit nor a board item on it.
            if (StaticInstance<BoardGame>.Instance.GetUnitAt(l) != null) continue;
            if (StaticInstance<BoardGame>.Instance.GetBoardItemAt(l.x, l.y) != null) continue;
            returnList.Add(l);
        }
        return returnList;
    }
};
