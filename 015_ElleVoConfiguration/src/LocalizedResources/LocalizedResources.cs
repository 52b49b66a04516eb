/*
 * Hands out one static Strings instance through an instance property, so every LocalizedResources
 * object returns that same instance.
 */
namespace ElleVo.Configuration.LocalizedResources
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
