namespace ElleVo.Gis.LocalizedResources
{
    public class LocalizedResources
    {
        private static Strings strings = new Strings();
        public LocalizedResources()
        {
        }
        public Strings Strings { get { return strings; } }
    }
}
