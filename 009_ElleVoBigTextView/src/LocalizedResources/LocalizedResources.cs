/*
 * Every instance hands out the same static Strings object through its Strings property.
 */
namespace ElleVo.BigTextView.LocalizedResources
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
