using System.Globalization;
using System.Resources;

namespace ElleVo.NetworkService.LocalizedResources
{
    /// <summary>
    /// A strongly-typed resource class, for looking up localized strings, etc. The ribbon tab and
    /// group names match those of ElleVo.Framework, so the network service buttons join the same
    /// tabs and groups.
    /// </summary>
    public class Strings
    {
        private static ResourceManager resourceMan;

        private static CultureInfo resourceCulture;

        /// <summary>
        /// Returns the cached ResourceManager instance used by this class.
        /// </summary>
        public static ResourceManager ResourceManager
        {
            get
            {
                if (ReferenceEquals(resourceMan, null))
                {
                    resourceMan = new ResourceManager("ElleVo.NetworkService.LocalizedResources.Strings", typeof(Strings).Assembly);
                }
                return resourceMan;
            }
        }

        /// <summary>
        /// Overrides the current thread's CurrentUICulture property for all resource lookups using
        /// this strongly typed resource class.
        /// </summary>
        public static CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        /// <summary>
        /// Looks up a localized string similar to Configure.
        /// </summary>
        public static string ConfigureGroup => ResourceManager.GetString("ConfigureGroup", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to Setup.
        /// </summary>
        public static string Setup => ResourceManager.GetString("Setup", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to View.
        /// </summary>
        public static string View => ResourceManager.GetString("View", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to Windows.
        /// </summary>
        public static string Windows => ResourceManager.GetString("Windows", resourceCulture);
    }
}
