/*
 * Exposes one shared Strings instance, created once in the static constructor, through an instance
 * property.
 */
namespace ElleVo.Acoustics.LocalizedResources
{
    using System.Resources;

    public class LocalizedResources
    {
        public LocalizedResources()
        { }

        static LocalizedResources()
        {
            strings = new Strings();
        }

        private static Strings strings;
        
        public Strings Strings { get { return strings; } }
    }
}
