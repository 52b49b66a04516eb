using System.Runtime.CompilerServices;

namespace ElleVo.ResourceLibrary.Models;

/// <summary>
/// Documents the namespace ElleVo.ResourceLibrary.Models (the NamespaceDoc convention of the
/// documentation tools). It also keeps the namespace in the assembly for the parts that import it.
/// </summary>
[CompilerGenerated]
internal static class NamespaceDoc
{
}
