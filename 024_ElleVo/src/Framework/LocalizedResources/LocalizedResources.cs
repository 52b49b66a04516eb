/*
 * Exposes one shared Strings instance, kept in a static field, through an instance property.
 */
namespace ElleVo.Framework.LocalizedResources
{
    public class LocalizedResources
    {
        public LocalizedResources()
        {
        }

        public Strings Strings
        {
            get { return strings; }
        }
        static Strings strings = new Strings();
    }
}
