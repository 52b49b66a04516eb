namespace ElleVo.Framework.Framework
{
    using ElleVo.Modules.Ribbon;

    /// <summary>
    /// An item that adds its own controls to the ribbon while it is loaded and takes them away again.
    /// </summary>
    public interface IHaveUI
    {
        /// <summary>
        /// Adds the item's groups and controls to the ribbon.
        /// </summary>
        void LoadUI(IRibbon ribbon);

        /// <summary>
        /// Removes what LoadUI added.
        /// </summary>
        void UnloadUI(IRibbon ribbon);
    }
}
