/*
 * Gives the configurable input's localized strings one shared resource manager, built on first use
 * from the resources embedded in this assembly, plus a culture value that callers can pass to
 * lookups.
 */
namespace ElleVo.IO.ConfigurableInput.LocalizedResources
{
    /// <summary>
    /// Localized strings of the configurable input, looked up in the embedded
    /// ElleVo.IO.ConfigurableInput.LocalizedResources.Strings resources.
    /// </summary>
    public class Strings
    {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        /// <summary>
        /// Internal, so only this assembly can create an instance; the static members are used
        /// without one.
        /// </summary>
        internal Strings()
        {
        }

        public static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                // The manager is created on the first read and reused afterwards, so every lookup
                // shares one set of loaded resources.
                if (object.ReferenceEquals(resourceMan, null))
                {
                    resourceMan = new global::System.Resources.ResourceManager("ElleVo.IO.ConfigurableInput.LocalizedResources.Strings", typeof(Strings).Assembly);
                }
                return resourceMan;
            }
        }

        /// <summary>
        /// Null until something sets it.
        /// </summary>
        public static global::System.Globalization.CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }
    }
}
