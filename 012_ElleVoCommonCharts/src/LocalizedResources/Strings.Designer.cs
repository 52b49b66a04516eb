namespace ElleVo.Common.Charts.LocalizedResources {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class Strings {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Strings() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("ElleVo.Common.Charts.LocalizedResources.Strings", typeof(Strings).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Azimuth:.
        /// </summary>
        public static string Azimuth {
            get {
                return ResourceManager.GetString("Azimuth", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 1 Sigma Error Ellipse.
        /// </summary>
        public static string OneSigmaErrorEllipse {
            get {
                return ResourceManager.GetString("OneSigmaErrorEllipse", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Semi Major:.
        /// </summary>
        public static string SemiMajor {
            get {
                return ResourceManager.GetString("SemiMajor", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Semi Minor:.
        /// </summary>
        public static string SemiMinor {
            get {
                return ResourceManager.GetString("SemiMinor", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to X Avg:.
        /// </summary>
        public static string XAvg {
            get {
                return ResourceManager.GetString("XAvg", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Y Avg:.
        /// </summary>
        public static string YAvg {
            get {
                return ResourceManager.GetString("YAvg", resourceCulture);
            }
        }
    }
}
