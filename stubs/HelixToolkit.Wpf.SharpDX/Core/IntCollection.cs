// Stand-in for HelixToolkit.Wpf.SharpDX (a DirectX renderer): IntCollection, a list of indices.
using System.Collections.Generic;

namespace HelixToolkit.Wpf.SharpDX
{
    public class IntCollection : FastList<int>
    {
        public IntCollection()
        {
        }

        public IntCollection(IEnumerable<int> items)
            : base(items)
        {
        }
    }
}
