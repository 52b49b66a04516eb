using System.Resources;

namespace ElleVo.Cranes.LocalizedResources
{
    /// <summary>
    /// Exposes one shared Strings instance, so every LocalizedResources object returns the same
    /// strings.
    /// </summary>
    public class LocalizedResources
    {
      #region Ctor
        public LocalizedResources()
        {
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets the strings and messages for the application.
        /// </summary>
        public Strings Strings { get { return strings; } }
        #endregion

        #region Member Data

        private static Strings strings = new Strings();
        #endregion
    }
}
