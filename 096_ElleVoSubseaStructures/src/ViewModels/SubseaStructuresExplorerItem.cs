/*
 * Builds the "Subsea Structures" explorer node with a landmark icon and two children, Structures
 * and Jumpers, both backed by the same service, which acts as both the structures and the jumpers
 * provider.
 */
namespace ElleVo.SubseaStructures.ViewModels
{
    using Modules.Explorer.Models;
    using ResourceLibrary.fa;

    internal class SubseaStructuresExplorerItem : ExplorerItem
    {
        private readonly ISubseaStructuresService _subseaStructuresService;

        public SubseaStructuresExplorerItem(ISubseaStructuresService subseaStructuresService)
            : base("Subsea Structures")
        {
            _subseaStructuresService = subseaStructuresService;

            SymbolContent = new FontAwesome
            {
                Icon = FontAwesomeIcon.Landmark
            };

            this.Add(new StructuresExplorerItem(_subseaStructuresService), new JumpersExplorerItem(_subseaStructuresService));
        }

        public override void Dispose()
        {
            base.Dispose();

            // Children are cleared only after the base disposal has run.
            Children.Clear();
        }
    }
}
