namespace ElleVo.Maps3D.LocalizedResources
{
    /// <summary>
    /// Exposes the localized strings for binding.
    /// </summary>
    public class LocalizedResources
    {
        /// <summary>
        /// This is static, so every instance exposes the same Strings object. The instance property
        /// lets XAML bind through a resource object.
        /// </summary>
        private static Strings strings = new Strings();

        public LocalizedResources()
        {
        }

        public Strings Strings
        {
            get
            {
                return strings;
            }
        }
    }
}
