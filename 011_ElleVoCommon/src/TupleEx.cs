using System;

namespace ElleVo.Common
{
    /// <summary>
    /// A value paired with the text that lists show for it (Item1 is the value, Item2 the label),
    /// as option lists for combo boxes are built.
    /// </summary>
    public class TupleEx<T1, T2> : Tuple<T1, T2>
    {
        public TupleEx(T1 item1, T2 item2)
            : base(item1, item2)
        {
        }
    }

    /// <summary>
    /// Creates <see cref="TupleEx{T1, T2}"/> pairs with the types inferred from the arguments.
    /// </summary>
    public static class TupleEx
    {
        public static TupleEx<T1, T2> Create<T1, T2>(T1 item1, T2 item2) => new TupleEx<T1, T2>(item1, item2);
    }
}
