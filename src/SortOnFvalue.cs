/*
 * Comparer that orders NodeSearch objects ascending by integer F, matching NodeSearch.CompareTo;
 * Fv plays no part.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SortOnFvalue : IComparer<NodeSearch>
{
    public int Compare(NodeSearch a, NodeSearch b)
    {
        if (a.F > b.F)
            return 1;
        else if (a.F < b.F)
            return -1;
        else
            return 0;
    }
}
