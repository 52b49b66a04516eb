namespace ElleVo.Ais.LocalizedResources
{
    /// <summary>
    /// Exposes the localized strings as an instance property for binding.
    /// </summary>
    public class LocalizedResources
    {
        /// <summary>
        /// One shared Strings instance serves all bindings.
        /// </summary>
        private static Strings strings = new Strings();

        public Strings Strings
        {
            get { return strings; }
        }
    }
}
