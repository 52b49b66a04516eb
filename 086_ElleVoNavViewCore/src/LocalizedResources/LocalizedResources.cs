/*
 * Exposes one Strings object, created once and shared by every instance through the read-only
 * Strings property.
 */
namespace ElleVo.NavViewCore.LocalizedResources
{
    public class LocalizedResources
    {
        public LocalizedResources()
        {
        }

        private static Strings strings = new Strings();

        public Strings Strings
        {
            get { return strings; }
        }
    }
}
