/*
 * Every LocalizedResources instance returns the same shared static Strings object.
 */
namespace ElleVo.AppCore.LocalizedResources
{
    public class LocalizedResources
    {
        private static Strings strings = new Strings();

        public LocalizedResources()
        {
        }

        public Strings Strings => strings;
    }
}
