/*
 * Serves Pathfinding2D's path requests, one a frame. The area is a grid of square tiles; a tile is
 * walkable when no collider of the Wall layer touches it. Paths are found with A* (straight
 * steps cost 10, diagonal 14, no corner cutting) and handed back as the tiles' centres from start
 * to end, or null when the end cannot be reached.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Requests are served first in, first out, one for each Update, and the grid is only built when
/// FindPath first runs.
/// </summary>
public class Pathfinder2D : MonoBehaviour
{
    public static Pathfinder2D Instance;

    [Header("Grid")]
    public Vector2 gridOrigin = new Vector2(-8, -5);
    public int gridWidth = 32;
    public int gridHeight = 20;
    public float tileSize = 0.5f;

    /// <summary>
    /// Stays null until the first request and is built only once, so walls that change afterwards
    /// are not read.
    /// </summary>
    private Node[,] grid;
    private List<QueuePath> queue = new List<QueuePath>();

    void Awake()
    {
        Instance = this;
    }

    public void InsertInQueue(Vector2 startPos, Vector2 endPos, System.Action<List<Vector2>> theRefMethod)
    {
        queue.Add(new QueuePath(startPos, endPos, theRefMethod));
    }

    void Update()
    {
        if (queue.Count > 0)
        {
            QueuePath request = queue[0];
            queue.RemoveAt(0);
            // The caller's callback runs inside this Update, with the path or with null.
            request.storeRef(FindPath(request.startPos, request.endPos));
        }
    }

    // The walls are read when the first request comes, once the labyrinth stands.
    void CreateGrid()
    {
        int wallMask = 1 << LayerMask.NameToLayer("Wall");
        grid = new Node[gridWidth, gridHeight];
        for (int x = 0; x < gridWidth; x++)
        {
            for (int y = 0; y < gridHeight; y++)
            {
                // Gives the tile's centre, so tile (0,0) is centred at (-7.75,-4.75).
                Vector2 center = gridOrigin + new Vector2((x + 0.5f) * tileSize, (y + 0.5f) * tileSize);
                // A tile counts as a wall when any Wall collider meets the circle inscribed in the
                // tile.
                bool walkable = Physics2D.OverlapCircleAll(center, tileSize * 0.5f, wallMask).Length == 0;
                grid[x, y] = new Node(x, y, 0, y * gridWidth + x, center.x, center.y, walkable);
            }
        }
    }

    Node NodeAt(Vector2 position)
    {
        // Flooring maps (-8,-5) to tile (0,0), while x = 8 gives 32, which is outside the grid and
        // returns null.
        int x = Mathf.FloorToInt((position.x - gridOrigin.x) / tileSize);
        int y = Mathf.FloorToInt((position.y - gridOrigin.y) / tileSize);
        if (x < 0 || y < 0 || x >= gridWidth || y >= gridHeight)
        {
            return null;
        }
        return grid[x, y];
    }

    List<Vector2> FindPath(Vector2 startPos, Vector2 endPos)
    {
        if (grid == null)
        {
            CreateGrid();
        }

        Node start = NodeAt(startPos);
        Node end = NodeAt(endPos);
        if (start == null || end == null || !start.walkable || !end.walkable)
        {
            return null;
        }

        // The grid's nodes are shared between searches, so costs and parents from the previous
        // path are cleared; a null parent also means a node has not been reached yet (see the
        // check at 451).
        foreach (Node n in grid)
        {
            n.parent = null;
            n.F = n.G = n.H = 0;
            n.sortedIndex = -1;
        }

        Dictionary<int, Node> byId = new Dictionary<int, Node>();
        // Kept in order by byF so that index 0 is expanded next; a node may be listed more than
        // once.
        List<NodeSearch> open = new List<NodeSearch>();
        HashSet<int> closed = new HashSet<int>();
        SortOnFvalue byF = new SortOnFvalue();

        start.H = Heuristic(start, end);
        start.F = start.H;
        byId[start.ID] = start;
        open.Add(new NodeSearch(start.ID, start.F));

        while (open.Count > 0)
        {
            Node current = byId[open[0].ID];
            open.RemoveAt(0);
            // Skips older, now outdated entries of a node that was already expanded.
            if (closed.Contains(current.ID))
            {
                continue;
            }
            // The goal is recognised when it is taken from the open list, not when it is added.
            if (current == end)
            {
                return Trace(end);
            }
            closed.Add(current.ID);

            for (int dx = -1; dx <= 1; dx++)
            {
                for (int dy = -1; dy <= 1; dy++)
                {
                    if (dx == 0 && dy == 0)
                    {
                        continue;
                    }
                    int nx = current.x + dx, ny = current.y + dy;
                    if (nx < 0 || ny < 0 || nx >= gridWidth || ny >= gridHeight)
                    {
                        continue;
                    }
                    Node next = grid[nx, ny];
                    if (!next.walkable || closed.Contains(next.ID))
                    {
                        continue;
                    }
                    bool diagonal = dx != 0 && dy != 0;
                    // A diagonal step such as (+1,+1) needs both (x+1,y) and (x,y+1) to be
                    // walkable, so paths never cut a wall corner.
                    if (diagonal && (!grid[current.x + dx, current.y].walkable || !grid[current.x, current.y + dy].walkable))
                    {
                        continue;
                    }

                    int g = current.G + (diagonal ? 14 : 10);
                    // A node that already has a parent is updated only when the new cost is
                    // strictly lower.
                    if (next.parent != null && g >= next.G)
                    {
                        continue;
                    }
                    next.parent = current;
                    next.G = g;
                    next.H = Heuristic(next, end);
                    next.F = next.G + next.H;
                    byId[next.ID] = next;

                    NodeSearch entry = new NodeSearch(next.ID, next.F);
                    int index = open.BinarySearch(entry, byF);
                    // BinarySearch returns the complement of the insertion point when no equal
                    // entry exists, so ~index restores that point and the list stays sorted.
                    open.Insert(index < 0 ? ~index : index, entry);
                }
            }
        }
        return null;
    }

    static int Heuristic(Node a, Node b)
    {
        int dx = Mathf.Abs(a.x - b.x), dy = Mathf.Abs(a.y - b.y);
        // Octile distance matching the step costs: dx 3 and dy 1 give 14 + 20 = 34.
        return 14 * Mathf.Min(dx, dy) + 10 * Mathf.Abs(dx - dy);
    }

    static List<Vector2> Trace(Node end)
    {
        List<Vector2> path = new List<Vector2>();
        // Walks the parents back to the start, whose parent is null, and then reverses the list so
        // the path runs from start to end.
        for (Node n = end; n != null; n = n.parent)
        {
            path.Add(new Vector2(n.xCoord, n.zCoord));
        }
        path.Reverse();
        return path;
    }
}
