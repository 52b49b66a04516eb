/*
 * Exposes one shared Strings instance that is created once for the type, so every
 * LocalizedResources object returns the same Strings object.
 */
namespace ElleVo.IO.Lodestar.LocalizedResources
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
