/*
 * Holds board coordinates as Link nodes that can be chained through up and down references, plus a
 * small Cellz record. Clone and FromSerialLinks both build a fresh list of new nodes, linking each
 * element to the one before it in list order.
 */
using System.Collections.Generic;
using UnityEngine;

public class Cellz
{
    public int dmg;
    public Link pos;
    public double dist;
    public int attack;
}

public class Link
{
    /// <summary>
    /// up points toward the start of a chain and down toward its end.
    /// </summary>
    public int x, y;
    public Link up, down;
    public Link(int x, int y)
    {
        this.x = x;
        this.y = y;
    }

    public Link(Vector2Int v)
    {
        x = v.x;
        y = v.y;
    }

    public int getIndex()
    {
        // The index is unique only for non-negative coordinates with x below MAX_WIDTH; (5, 2)
        // gives 605.
        return x + BoardGame.MAX_WIDTH * y;
    }

    /// <summary>
    /// Allows a Link to be passed wherever a Vector2Int is expected.
    /// </summary>
    public static implicit operator Vector2Int(Link l)
    {
        return new Vector2Int(l.x, l.y);
    }

    /// <summary>
    /// Only coordinates are copied; the source nodes' up and down references are ignored and
    /// rebuilt from list order.
    /// </summary>
    public static List<Link> Clone(List<Link> links)
    {
        List<Link> ret = new List<Link>();
        for (int i = 0; i < links.Count; i++)
        {
            var code = links[i];
            var next = new Link(code.x, code.y);
            if (i > 0)
            {
                next.up = ret[i-1];
                ret[i-1].down = next; 
            }
            ret.Add(next);
        }

        return ret;
    }

    /// <summary>
    /// Rebuilds a linked chain from serialized coordinates in the same way as Clone.
    /// </summary>
    public static List<Link> FromSerialLinks(List<SerialLink> links)
    {
        List<Link> ret = new List<Link>();
        for (int i = 0; i < links.Count; i++)
        {
            var code = links[i];
            var next = new Link(code.x, code.y);
            if (i > 0)
            {
                next.up = ret[i-1];
                ret[i-1].down = next; 
            }
            ret.Add(next);
        }

        return ret;
    }
};
