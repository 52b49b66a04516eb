/*
 * Every instance hands out the same single Strings object, created once for the class.
 */
namespace ElleVo.Waypoints.LocalizedResources
{
    public class LocalizedResources
    {
        private static readonly Strings strings = new Strings();

        public LocalizedResources()
        {
        }

        public Strings Strings => strings;
    }
}
