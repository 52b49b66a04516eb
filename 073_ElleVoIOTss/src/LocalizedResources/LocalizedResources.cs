/*
 * Hands out one static Strings instance, shared by every LocalizedResources object, through a
 * read-only property.
 */
namespace ElleVo.IO.Tss.LocalizedResources
{
    public class LocalizedResources
    {
        private static Strings strings = new Strings();

        public LocalizedResources() { }

        public Strings Strings
        {
            get { return strings; }
        }
    }
}
