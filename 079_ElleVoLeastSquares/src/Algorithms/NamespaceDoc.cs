using System.Runtime.CompilerServices;

namespace ElleVo.LeastSquares.Algorithms
{
    /// <summary>
    /// Documents the namespace ElleVo.LeastSquares.Algorithms (the NamespaceDoc convention of the
    /// documentation tools). It also keeps the namespace in the assembly for the files that import it.
    /// </summary>
    [CompilerGenerated]
    internal static class NamespaceDoc
    {
    }
}
