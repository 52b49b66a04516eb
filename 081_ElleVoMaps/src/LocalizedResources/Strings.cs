using System.Globalization;
using System.Resources;

namespace ElleVo.Maps.LocalizedResources
{
    /// <summary>
    /// A strongly-typed resource class, for looking up localized strings, etc. The constructor is
    /// public so that XAML can bind to an instance through <see cref="LocalizedResources"/>.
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
                    resourceMan = new ResourceManager("ElleVo.Maps.LocalizedResources.Strings", typeof(Strings).Assembly);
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
        /// Looks up a localized string similar to Configure Map.
        /// </summary>
        public static string ConfigureMap => ResourceManager.GetString("ConfigureMap", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to Map.
        /// </summary>
        public static string Map => ResourceManager.GetString("Map", resourceCulture);
    }
}
