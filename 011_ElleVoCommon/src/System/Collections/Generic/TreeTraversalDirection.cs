/*
 * The order in which tree nodes are visited: depth-first (0) or breadth-first (1).
 */
using System.ComponentModel.Composition;

namespace System.Collections.Generic
{
    public enum TreeTraversalDirection
    {
        DepthFirst = 0,
        BreadthFirst = 1
    }    
}
