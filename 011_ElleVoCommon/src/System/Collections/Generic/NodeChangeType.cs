/*
 * The kind of change to a tree node, with fixed values 0 and 1.
 */
using System.ComponentModel.Composition;

namespace System.Collections.Generic
{
    public enum NodeChangeType
    {
        NodeAdded =0,
        NodeRemoved=1,
    }
}
