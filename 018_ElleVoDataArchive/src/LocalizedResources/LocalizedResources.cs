/*
 * Exposes one static Strings instance through an instance property, so every LocalizedResources
 * object returns the same shared Strings.
 */
using System.Resources;

namespace ElleVo.DataArchive.LocalizedResources
{
    public class LocalizedResources
    {
        public LocalizedResources()
        { }

        public Strings Strings
        {
            get
            {
                return strings;
            }
        }

        private static Strings strings = new Strings();
    }
}
