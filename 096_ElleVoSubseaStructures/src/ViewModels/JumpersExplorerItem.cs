namespace ElleVo.SubseaStructures.ViewModels
{
    using Modules.Explorer.Models;
    using Framework;
    using ResourceLibrary.fa;

    /// <summary>
    /// A node in the project tree of the Project Explorer representing and providing 
    /// functionality for opening jumpers
    /// </summary>
    internal class JumpersExplorerItem : ExplorerItem
    {
        /// <summary>
        /// Kept alongside the factory, which captures the same provider.
        /// </summary>
        private readonly IJumpersProvider _jumpersProvider;

        /// <summary>
        /// Initializes a new instance of the <see cref="JumpersExplorerItem" /> class
        /// </summary>
        public JumpersExplorerItem(IJumpersProvider jumpersProvider)
            : base("Jumpers", () => new JumpersViewModel(jumpersProvider))
        {
            _jumpersProvider = jumpersProvider;

            SymbolContent = new FontAwesome
            {
                Icon = FontAwesomeIcon.Link
            };
        }
    }
}
