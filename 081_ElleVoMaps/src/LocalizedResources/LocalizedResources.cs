namespace ElleVo.Maps.LocalizedResources
{
    /// <summary>
    /// An object that exposes ALL localized app resources.
    /// This static instance is used to make this accessible to XAML binding.
    /// </summary>
    public class LocalizedResources
    {
        /// <summary>
        /// Every instance returns the same static Strings object.
        /// </summary>
        public LocalizedResources()
        {
        }

        public Strings Strings
        {
            get { return strings; }
        }

        private static Strings strings = new Strings();
    }
}
