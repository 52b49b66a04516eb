/*
 * Gives instance access to one Strings object, held statically and shared by every
 * LocalizedResources instance.
 */
namespace ElleVo.Simulation.LocalizedResources
{
    class LocalizedResources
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
