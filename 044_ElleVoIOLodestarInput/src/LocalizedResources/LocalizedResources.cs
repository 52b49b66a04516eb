/*
 * Exposes one static Strings instance, shared by every LocalizedResources object, through an
 * instance property.
 */
namespace ElleVo.IO.LodestarInput.LocalizedResources
{
    class LocalizedResources
    {
        public LocalizedResources() { }

        static Strings strings = new Strings();
        public Strings Strings { get { return strings; } }
    }
}
