/*
 * Exposes one shared Strings instance, created once per process, through an instance property.
 */
namespace ElleVo.IODevice.LocalizedResources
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
