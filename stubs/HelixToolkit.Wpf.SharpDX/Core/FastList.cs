// Stand-in for HelixToolkit.Wpf.SharpDX (a DirectX renderer): FastList<T>, the list that backs its vertex and index collections.
using System.Collections.Generic;

namespace HelixToolkit.Wpf.SharpDX
{
    /// <summary>
    /// A list of plain values; the vertex, index and colour collections derive from it.
    /// </summary>
    public class FastList<T> : List<T>
    {
        public FastList()
        {
        }

        public FastList(int capacity)
            : base(capacity)
        {
        }

        public FastList(IEnumerable<T> items)
            : base(items)
        {
        }
    }
}
