using System;
using System.Collections.Generic;

namespace ElleVo.Common.Extensions;

public static class MapExtensions
{
    /// <summary>
    /// Walks a tree from the given roots, depth first with each node before its children, and
    /// yields the nodes that the selector accepts. Children of a rejected node are still
    /// visited; a null root list or null children count as none.
    /// </summary>
    public static IEnumerable<T> Map<T>(this IEnumerable<T> roots, Func<T, bool> selector, Func<T, IEnumerable<T>> childrenSelector)
    {
        if (roots == null)
            yield break;

        var stack = new Stack<IEnumerator<T>>();
        stack.Push(roots.GetEnumerator());
        try
        {
            while (stack.Count > 0)
            {
                var level = stack.Peek();
                if (!level.MoveNext())
                {
                    stack.Pop().Dispose();
                    continue;
                }

                var node = level.Current;
                if (selector(node))
                    yield return node;

                var children = childrenSelector(node);
                if (children != null)
                    stack.Push(children.GetEnumerator());
            }
        }
        finally
        {
            while (stack.Count > 0)
                stack.Pop().Dispose();
        }
    }
}
