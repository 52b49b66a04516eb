using System;

namespace ElleVo.Framework
{
    /// <summary>
    /// Implemented by modules that rebuild saved layout items the container cannot create itself.
    /// Returns null when the type or content id is not one of theirs.
    /// </summary>
    public interface ILayoutItemFactory
    {
        ILayoutItem CreateLayoutItem(Type type, string contentId);
    }
}
