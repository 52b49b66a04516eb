/*
 * Exposes one static Strings instance, shared by every LocalizedResources object, through an
 * instance property.
 */
namespace ElleVo.Geodetics.LocalizedResources
{
    public class LocalizedResources
    {
        private static Strings strings = new Strings();

        public LocalizedResources()
        {
        }

        public Strings Strings
        {
            get { return strings; }
        }
    }
}
