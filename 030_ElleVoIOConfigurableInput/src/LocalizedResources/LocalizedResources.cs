/*
 * Returns one static Strings instance through an instance property, so every LocalizedResources
 * object hands out the same Strings.
 */
namespace ElleVo.IO.ConfigurableInput.LocalizedResources 
{
    public class LocalizedResources
    {


        public LocalizedResources()
        {
        }

        public Strings Strings
        {
            get { return LocalizedResources.strings; }
        }
        private static Strings strings = new Strings();
        
    }
}
