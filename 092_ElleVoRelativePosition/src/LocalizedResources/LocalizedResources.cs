namespace ElleVo.RelativePosition.LocalizedResources
{
    /// <summary>
    /// Provides access to string resources.
    /// </summary>
    public class LocalizedResources
    {
        /// <summary>
        /// One shared instance serves every LocalizedResources object, for example when it is used
        /// as a binding resource.
        /// </summary>
        private static Strings strings = new Strings();
        public Strings Strings
        {
            get { return strings; }
        }
    }
}
