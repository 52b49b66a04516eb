// Stand-in for Caliburn.Micro 3.x: IParent and IParent<T>, an instance with children.
using System.Collections;
using System.Collections.Generic;

namespace Caliburn.Micro
{
    /// <summary>Interface used to define an object associated to a collection of children.</summary>
    public interface IParent
    {
        /// <summary>Gets the children.</summary>
        IEnumerable GetChildren();
    }

    /// <summary>Interface used to define a specialized parent.</summary>
    public interface IParent<out T> : IParent
    {
        /// <summary>Gets the children.</summary>
        new IEnumerable<T> GetChildren();
    }
}
