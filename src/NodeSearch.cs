/*
 * Pairs a node id with a score. The int constructor sets F and the float one sets Fv, but
 * CompareTo orders by F only, ascending.
 */
using UnityEngine;

public class NodeSearch : System.IComparable<NodeSearch>
{
    int id;
    public int F;
    public float Fv;

    public NodeSearch(int i, int f)
    {
        id = i;
        F = f;
    }
    public NodeSearch(int i, float f)
    {
        id = i;
        Fv = f;
    }

    public int ID
    {
        get { return id; }
        private set { id = value; }
    }

    public int CompareTo(NodeSearch b)
    {
        return this.F.CompareTo(b.F);
    }
}
