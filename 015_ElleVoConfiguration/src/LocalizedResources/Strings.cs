using System.Globalization;
using System.Resources;

namespace ElleVo.Configuration.LocalizedResources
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
                    resourceMan = new ResourceManager("ElleVo.Configuration.LocalizedResources.Strings", typeof(Strings).Assembly);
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
        /// Looks up a localized string similar to Configuration.
        /// </summary>
        public static string Configuration => ResourceManager.GetString("Configuration", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to Create New Project.
        /// </summary>
        public static string CreateNewProject => ResourceManager.GetString("CreateNewProject", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to Create New Station.
        /// </summary>
        public static string CreateNewStation => ResourceManager.GetString("CreateNewStation", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to Import Existing Project.
        /// </summary>
        public static string ImportExistingProject => ResourceManager.GetString("ImportExistingProject", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to Import Existing Station.
        /// </summary>
        public static string ImportExistingStation => ResourceManager.GetString("ImportExistingStation", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to Preferences.
        /// </summary>
        public static string Preferences => ResourceManager.GetString("Preferences", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to Project Configuration.
        /// </summary>
        public static string ProjectConfigurationTitle => ResourceManager.GetString("ProjectConfigurationTitle", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to Project Name.
        /// </summary>
        public static string ProjectName => ResourceManager.GetString("ProjectName", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to Station Name.
        /// </summary>
        public static string StationName => ResourceManager.GetString("StationName", resourceCulture);
    }
}
