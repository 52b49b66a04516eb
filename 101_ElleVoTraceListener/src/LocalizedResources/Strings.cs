using System.Globalization;
using System.Resources;

namespace ElleVo.TraceListener.LocalizedResources
{
    /// <summary>
    /// A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    public class Strings
    {
        private static ResourceManager resourceMan;

        private static CultureInfo resourceCulture;

        public Strings()
        {
        }

        /// <summary>
        /// Returns the cached ResourceManager instance used by this class.
        /// </summary>
        public static ResourceManager ResourceManager
        {
            get
            {
                if (ReferenceEquals(resourceMan, null))
                {
                    resourceMan = new ResourceManager("ElleVo.TraceListener.LocalizedResources.Strings", typeof(Strings).Assembly);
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
        /// Looks up a localized string similar to View.
        /// </summary>
        public static string View => ResourceManager.GetString("View", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to Windows.
        /// </summary>
        public static string Windows => ResourceManager.GetString("Windows", resourceCulture);
    }
}
