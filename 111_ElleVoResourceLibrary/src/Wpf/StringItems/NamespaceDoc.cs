using System.Runtime.CompilerServices;

namespace ElleVo.ResourceLibrary.Wpf.StringItems;

/// <summary>
/// Documents the namespace ElleVo.ResourceLibrary.Wpf.StringItems (the NamespaceDoc convention of the
/// documentation tools). It also keeps the namespace in the assembly for the parts that import it.
/// </summary>
[CompilerGenerated]
internal static class NamespaceDoc
{
}
