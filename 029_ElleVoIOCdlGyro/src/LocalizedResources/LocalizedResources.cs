/*
 * Exposes one static Strings instance through an instance property, so every LocalizedResources
 * object returns the same strings object.
 */
using System.Windows.Markup;

namespace ElleVo.IO.CdlGyro.LocalizedResources
{
    public class LocalizedResources
    {
        private static Strings strings = new Strings();

        public LocalizedResources()
        {
        }

        public Strings Strings
        {
            get
            {
                return strings;
            }
        }
    }
}
