/*
 * Adds a "Structures" node with a building icon to the explorer tree; the factory passed to the
 * base creates a StructuresViewModel over the same provider.
 */
namespace ElleVo.SubseaStructures.ViewModels
{
    using Modules.Explorer.Models;
    using ResourceLibrary.fa;

    internal class StructuresExplorerItem : ExplorerItem
    {
        private readonly IStructuresProvider _structuresProvider;

        public StructuresExplorerItem(IStructuresProvider structuresProvider)
            : base("Structures", () => new StructuresViewModel(structuresProvider))
        {
            _structuresProvider = structuresProvider;

            SymbolContent = new FontAwesome
            {
                Icon = FontAwesomeIcon.Building
            };
        }
    }
}
