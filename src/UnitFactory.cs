/*
 * Builds the runtime unit for a BaseUnitSO by choosing a subclass: first from the asset's name,
 * then from its definition's ability type, then from whether it lists abilities, with plain
 * BaseUnit last. Other overloads look a unit up by name through the ResourceManager, place its
 * head on the board, or rebuild a saved SerialUnit with its links. The asset-based overloads
 * return null when no asset is found.
 */
using UnityEngine;

public static class UnitFactory
{
    public static BaseUnit CreateUnit(int faction, int playerId, BaseUnitSO baseUnitSO)
    {
        if(baseUnitSO == null)
        {
            Debug.LogError("No baseUnitSO");
            return null;
        }
        // Name checks are exact except the Bitman ones, which match by prefix. "DarkBitman" does
        // not start with "Bitman", so it reaches its own check below.
        if (baseUnitSO.getName() == "ZinWip" || baseUnitSO.getName() == "ZinWar")
        {
            return new Zinwip(baseUnitSO, faction);
        }

        if (baseUnitSO.getName() == "BuzzBomb")
        {
            return new BuzzBomb(baseUnitSO, faction);

        }
        if (baseUnitSO.getName() == "LogicBomb")
        {
            return new LogicBomb(baseUnitSO, faction);
        }
        if (baseUnitSO.getName().StartsWith("Bitman") || baseUnitSO.getName().StartsWith("Ms. Bitman"))
        {

            return new Bitman(baseUnitSO, faction);
        }
        if (baseUnitSO.getName() == "DarkBitman")
        {
            return new DarkBitman(baseUnitSO, faction);
        }
        if (baseUnitSO.getName() == "Sovereign")
        {
            return new Sovereign(baseUnitSO, faction);
        }
        if (baseUnitSO.getName() == "Squire")
        {
            return new Squire(baseUnitSO, faction);
        }
        if (baseUnitSO.getName() == "Faery")
        {
            return new Faery(baseUnitSO, faction);
        }
        if (baseUnitSO.getName() == "Clog")
        {
            return new Clog(baseUnitSO, faction);
        }
        if (baseUnitSO.getName() == "DataDoctorPro")
        {
            return new DataDoctorPro(baseUnitSO, faction);
        }
        if (baseUnitSO.getName() == "DesertBug")
        {
            return new DesertBug(baseUnitSO, faction);
        }
        if (baseUnitSO.getName() == "Guru")
        {
            return new Guru(baseUnitSO, faction);
        }
        if (baseUnitSO.getName() == "Hack")
        {
            return new Hack(baseUnitSO, faction);
        }
        if (baseUnitSO.getName() == "Turbo")
        {
            return new Turbo(baseUnitSO, faction);
        }
        // Ability type is checked only after every name, so a named unit keeps its own class even
        // if its type is vampyr.
        if (baseUnitSO.definition.abilityType == AbilityType.vampyr)
        {
            return new Vampyr(baseUnitSO, faction);
        }
        // Any remaining type with at least one ability becomes BaseUnitMulti; playerId is used
        // only by the final BaseUnit fallback.
        if (baseUnitSO.abilities.Count > 0)
        {
            return new BaseUnitMulti(baseUnitSO, faction);
        }

        return new BaseUnit(faction, playerId, baseUnitSO);



    }
    public static BaseUnit CreateUnit(int faction,int playerId, string unitDefName, int x, int y)
    {
        BaseUnitSO baseUnitSO = StaticInstance<ResourceManager>.Instance.getUnit(unitDefName);
        // A name that isn't found gives a null asset, which the next overload catches before
        // placing anything.
        return CreateUnit(faction, playerId, baseUnitSO, x, y);
    }
    public static BaseUnit CreateUnit(int faction, int playerId, BaseUnitSO baseUnitSO,int x, int y)
    {
        if (baseUnitSO == null)
        {
            Debug.LogError("No baseUnitSO");
            return null;
        }
        BaseUnit newUnit = CreateUnit(faction, playerId, baseUnitSO);
        // Placement needs a constructed unit, which is why the null check on the asset comes
        // first.
        newUnit.InitUnitHeadAt(x, y);
        return newUnit;
    }
    public static BaseUnit CreateUnit(int faction, int playerId, SerialUnit su)
    {
        Debug.LogError("Not implemented yet");
        return null;
    }

    public static BaseUnit CreateUnit(SerialUnit su)
    {
        BaseUnitSO baseUnitSO = StaticInstance<ResourceManager>.Instance.getUnit(su.name);
        // su.faction is passed as both faction and playerId. The null-conditional skips link setup
        // when the name matched no asset.
        BaseUnit newUnit = CreateUnit(su.faction, su.faction, baseUnitSO);

        newUnit?.InitLinksFromList(su.links);
        return newUnit;
    }
}
