using System.Runtime.CompilerServices;

namespace ElleVo.LeastSquares.Charts
{
    /// <summary>
    /// Documents the namespace ElleVo.LeastSquares.Charts (the NamespaceDoc convention of the
    /// documentation tools). It also keeps the namespace in the assembly for the files that import it.
    /// </summary>
    [CompilerGenerated]
    internal static class NamespaceDoc
    {
    }
}
