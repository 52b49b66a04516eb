using System.Collections.Generic;

namespace ElleVo.Framework
{
    /// <summary>
    /// A node of a tree: its parent (null at the root) and all nodes from itself down.
    /// </summary>
    public interface IHierarchical<T, TParent>
    {
        TParent Parent { get; set; }

        IEnumerable<T> All { get; }
    }
}
