/*
 * Holds one cell of a grid: its integer indices, world coordinates, id, walkability, a parent link
 * and F, G and H scores.
 */
using UnityEngine;

public class Node
{
    public int x, y;
    public float yCoord, xCoord, zCoord;
    public int ID;
    public bool walkable = true;
    public Node parent;
    public int F, H, G;
    /// <summary>
    /// Stays -1 until other code assigns an index; the constructor leaves it unchanged.
    /// </summary>
    public int sortedIndex = -1;

    public Node (int indexX, int indexY, float height, int idValue, float xcoord, float zcoord, bool w, Node p = null)
    {
        this.x = indexX;
        this.y = indexY;
        this.yCoord = height;
        this.ID = idValue;
        this.xCoord = xcoord;
        this.zCoord = zcoord;
        this.walkable = w;
        this.parent = p;
        this.F = 0;
        this.G = 0;
        this.H = 0;
    }
}
