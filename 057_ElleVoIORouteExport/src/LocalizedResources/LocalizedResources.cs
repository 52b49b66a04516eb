/*
 * Wraps one static Strings instance, so every LocalizedResources object hands out that same
 * instance.
 */
namespace ElleVo.IO.RouteExport.LocalizedResources
{
    public class LocalizedResources
    {
        public LocalizedResources()
        { }

        private static Strings strings = new Strings();

        public Strings Strings { get { return strings; } }
    }
}
