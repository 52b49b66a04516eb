using System.Globalization;
using System.Resources;

namespace ElleVo.Framework.LocalizedResources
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
                    resourceMan = new ResourceManager("ElleVo.Framework.LocalizedResources.Strings", typeof(Strings).Assembly);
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
        /// Looks up a localized string similar to Add.
        /// </summary>
        public static string AddText => ResourceManager.GetString("AddText", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to Apply.
        /// </summary>
        public static string Apply => ResourceManager.GetString("Apply", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to Cancel.
        /// </summary>
        public static string Cancel => ResourceManager.GetString("Cancel", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to Configure.
        /// </summary>
        public static string ConfigureGroup => ResourceManager.GetString("ConfigureGroup", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to Data.
        /// </summary>
        public static string Data => ResourceManager.GetString("Data", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to File.
        /// </summary>
        public static string File => ResourceManager.GetString("File", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to Files.
        /// </summary>
        public static string FilesGroup => ResourceManager.GetString("FilesGroup", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to _Help.
        /// </summary>
        public static string HelpMenu => ResourceManager.GetString("HelpMenu", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to Home.
        /// </summary>
        public static string Home => ResourceManager.GetString("Home", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to OK.
        /// </summary>
        public static string OK => ResourceManager.GetString("OK", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to Position Fixes.
        /// </summary>
        public static string PositionFixesGroup => ResourceManager.GetString("PositionFixesGroup", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to Project.
        /// </summary>
        public static string ProjectGroup => ResourceManager.GetString("ProjectGroup", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to Remove.
        /// </summary>
        public static string RemoveText => ResourceManager.GetString("RemoveText", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to Setup.
        /// </summary>
        public static string Setup => ResourceManager.GetString("Setup", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to _Setup.
        /// </summary>
        public static string SetupMenu => ResourceManager.GetString("SetupMenu", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to Utilities.
        /// </summary>
        public static string UtilitiesGroup => ResourceManager.GetString("UtilitiesGroup", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to _Utilities.
        /// </summary>
        public static string UtilitiesMenu => ResourceManager.GetString("UtilitiesMenu", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to View.
        /// </summary>
        public static string View => ResourceManager.GetString("View", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to _View.
        /// </summary>
        public static string ViewMenu => ResourceManager.GetString("ViewMenu", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to Windows.
        /// </summary>
        public static string Windows => ResourceManager.GetString("Windows", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to Windows.
        /// </summary>
        public static string WindowsGroup => ResourceManager.GetString("WindowsGroup", resourceCulture);
    }
}
