/*
 * Whether a tree traversal proceeds from the top down or from the bottom up.
 */
using System.ComponentModel.Composition;

namespace System.Collections.Generic
{
    public enum TreeTraversalType
    {
        TopDown = 0,        
        BottomUp = 1,
    }
}
