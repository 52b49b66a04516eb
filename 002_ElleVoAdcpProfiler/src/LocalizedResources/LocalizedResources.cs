/*
 * Exposes one static Strings instance shared by every LocalizedResources object.
 */
namespace ElleVo.AdcpProfiler.LocalizedResources
{
    class LocalizedResources
    {
        public LocalizedResources()
        {
        }

        public Strings Strings { get { return strings; } }
        private static Strings strings = new Strings();
    }
}
