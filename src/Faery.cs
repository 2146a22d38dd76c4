/*
 * A unit whose single action is one of its type's abilities, chosen anew each round. Every lookup
 * of the definition, instance, text and name goes through PickAbility, while the roster phase
 * shows fixed wording instead.
 */
using UnityEngine;

public class Faery : BaseUnitMulti
{
    private int _timeStampSeed;
    public Faery(BaseUnitSO so, int faction) : base(so, faction)
    {
        actionCount = 1;
        _timeStampSeed = (int)Time.realtimeSinceStartup + Random.Range(0, 100);
    }

    public override ActionDefInstance GetActionDefInstance(int num)
    {
        return base.GetActionDefInstance(PickAbility());
    }
    public override ActionDefSO GetActionDef(int num) { return base.GetActionDef(PickAbility()); }
    public override string GetActionText(int num)
    {
        if (StaticInstance<BoardGame>.Instance.currentPhase == phase.Roster)
            return "A random ability each turn";
        return base.GetActionText(PickAbility());
    }
    public override string GetActionDisplayName(int num)
    {
        if (StaticInstance<BoardGame>.Instance.currentPhase == phase.Roster)
            return "Magic Wand";
        return base.GetActionDisplayName(PickAbility());
    }
    int PickAbility()
    {
        // Seeding with seed plus round makes every call in the same round return the same index;
        // seed 57 in round 3 always seeds 60. The global Random is then reseeded from the clock,
        // which affects every other Random user.
        Random.InitState(_timeStampSeed + StaticInstance<BoardGame>.Instance.GetCurrentRound());
        int Ability = Random.Range(0, unitType.abilities.Count);
        Random.InitState((int)Time.realtimeSinceStartup);
        return Ability;
    }
}
