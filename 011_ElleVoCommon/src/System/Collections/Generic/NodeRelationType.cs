/*
 * A node's relation to another node, valued 0 to 4 from Ancestor through Self to Descendant.
 */
using System.ComponentModel.Composition;

namespace System.Collections.Generic
{
    public enum NodeRelationType
    {
        Ancestor = 0,
        Parent = 1,
        Self = 2,
        Child = 3,
        Descendant = 4,
    }
}
