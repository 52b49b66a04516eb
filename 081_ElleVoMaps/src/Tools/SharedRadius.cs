/*
 * Shared endpoint state for radius tools; adds nothing to SharedRuler.
 */
namespace ElleVo.Maps.Tools
{
    internal class SharedRadius : SharedRuler
    {
        #region Construction
        public SharedRadius()
        {
        }
        #endregion
    }
}
