namespace ElleVo.IO.IxBlueIns.LocalizedResources
{
    public class LocalizedResources
    {
        /// <summary>
        /// One shared string table is returned by every instance, so bindings in all views see the
        /// same resources.
        /// </summary>
        private static Strings strings = new Strings();

        /// <summary>
        /// Gets an instance of this class.
        /// </summary>
        /// <value>
        /// The strings.
        /// </value>
        public Strings Strings
        {
            get
            {
                return strings;
            }
        }
    }
}
