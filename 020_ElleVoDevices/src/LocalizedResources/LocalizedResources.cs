/*
 * Hands out one static Strings instance, so every LocalizedResources object returns the same
 * object.
 */
namespace ElleVo.Devices.LocalizedResources
{
    public class LocalizedResources
    {
        private static Strings strings = new Strings();

        public Strings Strings
        {
            get
            {
                return strings;
            }
        }

    }
}
