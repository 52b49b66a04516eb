/*
 * Exposes the shared static Strings resource wrapper through an instance property, so a single
 * object can supply localized text.
 */
namespace ElleVo.DatabaseConnection.LocalizedResources
{
    public class LocalizedResources
    {
        #region Fields

        private static readonly Strings strings = new Strings();

        #endregion Fields

        #region Properties

        public Strings Strings
        {
            get
            {
                return strings;
            }
        }

        #endregion Properties
    }
}
