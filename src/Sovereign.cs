/*
 * Unit that doubles every stat change it receives and clamps the results. Speed stays within 0 to
 * 20, damage and range stay at 0 or more, and max size stays at 1 or more.
 */
using UnityEngine;

public class Sovereign : BaseUnit
{

    public Sovereign(BaseUnitSO so, int faction) : base(so, faction)
    {

    }
    public override void increaseSpeed(int incAmount)
    {
        incAmount *= 2;
        // When finished, only the speed stat changes. Otherwise the remaining moves shift by the
        // same doubled amount with the same 0 to 20 clamp, so increaseSpeed(-3) with 4 moves left
        // applies -6 and leaves 0 moves.
        if (finished)
        {
            Definition d = stats;
            d.speed += incAmount;
            if (d.speed < 0)
                d.speed = 0;
            if (d.speed > 20)
                d.speed = 20;
            stats = d;
        }
        else
        {
            movesRemaining += incAmount;
            if (movesRemaining < 0)
                movesRemaining = 0;
            if (movesRemaining > 20)
                movesRemaining = 20;
            Definition d = stats;
            d.speed += incAmount;
            if (d.speed < 0)
                d.speed = 0;
            if (d.speed > 20)
                d.speed = 20;
            stats = d;
        }
    }
    public override void increaseDamage(int incAmount)
    {
        incAmount *= 2;
        Definition d = stats;
        d.damage += incAmount;
        if (d.damage < 0)
            d.damage = 0;
        stats = d;
    }
    public override void increaseRange(int incAmount)
    {
        incAmount *= 2;
        Definition d = stats;
        d.range += incAmount;
        if (d.range < 0)
            d.range = 0;
        stats = d;
    }
    public override void increaseMaxSize(int incAmount)
    {
        incAmount *= 2;
        Definition d = stats;
        d.maxSize += incAmount;
        if (d.maxSize < 1)
            d.maxSize = 1;
        stats = d;
    }
}
