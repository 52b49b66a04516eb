/*
 * Hands every instance the same static Strings object through its Strings property.
 */
namespace ElleVo.IO.Usbl.LocalizedResources
{
    public class LocalizedResources
    {
        private static Strings strings = new Strings();
        public Strings Strings
        {
            get { return strings; }
        }
    }
}
