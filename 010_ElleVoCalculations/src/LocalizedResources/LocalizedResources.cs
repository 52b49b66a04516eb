/*
 * Every instance hands out the same static Strings object through its Strings property.
 */
namespace ElleVo.Calculations.LocalizedResources
{
    public class LocalizedResources
    {
        public LocalizedResources()
        {
        }

        public Strings Strings => strings;

        static Strings strings = new Strings();
    }
}
