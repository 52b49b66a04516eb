namespace ElleVo.Acoustics.LocalizedResources {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    // Додано StronglyTypedResourceBuilder за допомогою класу "ResGen"
    // або Visual Studio.
    //   Щоб додати або видалити член, змініть свій .ResX-файл, а потім повторно виконайте ResGen
    // з параметром /str або перезапустіть VS.
    //
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Strings {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Strings() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("ElleVo.Acoustics.LocalizedResources.Strings", typeof(Strings).Assembly);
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
        ///   Looks up a localized string similar to Provides access to Acoustics data and device control..
        /// </summary>
        public static string AcousticsModuleDescription {
            get {
                return ResourceManager.GetString("AcousticsModuleDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Acoustics.
        /// </summary>
        public static string AcousticsModuleName {
            get {
                return ResourceManager.GetString("AcousticsModuleName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Acoustics.
        /// </summary>
        public static string AcousticsTab {
            get {
                return ResourceManager.GetString("AcousticsTab", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Add.
        /// </summary>
        public static string Add {
            get {
                return ResourceManager.GetString("Add", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Attitude.
        /// </summary>
        public static string Attitude {
            get {
                return ResourceManager.GetString("Attitude", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Baselines.
        /// </summary>
        public static string Baselines {
            get {
                return ResourceManager.GetString("Baselines", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Beacon.
        /// </summary>
        public static string Beacon {
            get {
                return ResourceManager.GetString("Beacon", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Beacons.
        /// </summary>
        public static string Beacons {
            get {
                return ResourceManager.GetString("Beacons", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Beacons.
        /// </summary>
        public static string BeaconsGroup {
            get {
                return ResourceManager.GetString("BeaconsGroup", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Configure beacons (ctrl-b).
        /// </summary>
        public static string ConfigureBeaconsToolTip {
            get {
                return ResourceManager.GetString("ConfigureBeaconsToolTip", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Configure Sound Velocity Profiles &amp; Sounder.
        /// </summary>
        public static string ConfigureSoundVelocityToolTip {
            get {
                return ResourceManager.GetString("ConfigureSoundVelocityToolTip", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Data.
        /// </summary>
        public static string Data {
            get {
                return ResourceManager.GetString("Data", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Deepest Depth.
        /// </summary>
        public static string DeepestDepth {
            get {
                return ResourceManager.GetString("DeepestDepth", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Default Sound Velocity.
        /// </summary>
        public static string DefaultSoundVelocity {
            get {
                return ResourceManager.GetString("DefaultSoundVelocity", resourceCulture);
            }
        }        

        /// <summary>
        ///   Looks up a localized string similar to Delete.
        /// </summary>
        public static string Delete {
            get {
                return ResourceManager.GetString("Delete", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Density.
        /// </summary>
        public static string Density {
            get {
                return ResourceManager.GetString("Density", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Depth.
        /// </summary>
        public static string Depth {
            get {
                return ResourceManager.GetString("Depth", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Depth:.
        /// </summary>
        public static string DepthLabel {
            get {
                return ResourceManager.GetString("DepthLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Description.
        /// </summary>
        public static string Description {
            get {
                return ResourceManager.GetString("Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Details.
        /// </summary>
        public static string Details {
            get {
                return ResourceManager.GetString("Details", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Global Sound Velocity.
        /// </summary>
        public static string GlobalSoundVelocity {
            get {
                return ResourceManager.GetString("GlobalSoundVelocity", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Import.
        /// </summary>
        public static string Import {
            get {
                return ResourceManager.GetString("Import", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Location:.
        /// </summary>
        public static string LocationLabel {
            get {
                return ResourceManager.GetString("LocationLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Measurements.
        /// </summary>
        public static string MeasurementsGroup {
            get {
                return ResourceManager.GetString("MeasurementsGroup", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Off.
        /// </summary>
        public static string Off {
            get {
                return ResourceManager.GetString("Off", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to On.
        /// </summary>
        public static string On {
            get {
                return ResourceManager.GetString("On", resourceCulture);
            }
        }        

        /// <summary>
        ///   Looks up a localized string similar to Pressure.
        /// </summary>
        public static string Pressure {
            get {
                return ResourceManager.GetString("Pressure", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Real Time Sound Velocity.
        /// </summary>
        public static string RealTimeSoundVelocity {
            get {
                return ResourceManager.GetString("RealTimeSoundVelocity", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Use Velocimeter to set Sigma SV...
        /// </summary>
        public static string RealTimeSoundVelocityStdToolTip {
            get {
                return ResourceManager.GetString("RealTimeSoundVelocityStdToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Record Every:.
        /// </summary>
        public static string RecordEveryLabel {
            get {
                return ResourceManager.GetString("RecordEveryLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unable to remote control {0} [IP Address {1}]. Please ensure the Windows service is still running..
        /// </summary>
        public static string RemoteAmtErrorMessage {
            get {
                return ResourceManager.GetString("RemoteAmtErrorMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Add Measurements to Profile.
        /// </summary>
        public static string SaveToProfile {
            get {
                return ResourceManager.GetString("SaveToProfile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Shallowest Depth.
        /// </summary>
        public static string ShallowestDepth {
            get {
                return ResourceManager.GetString("ShallowestDepth", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Sound Velocity.
        /// </summary>
        public static string SoundVelocity {
            get {
                return ResourceManager.GetString("SoundVelocity", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Sound Velocity:.
        /// </summary>
        public static string SoundVelocityLabel {
            get {
                return ResourceManager.GetString("SoundVelocityLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Sigma Sound Velocity.
        /// </summary>
        public static string SoundVelocityStd {
            get {
                return ResourceManager.GetString("SoundVelocityStd", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Temperature.
        /// </summary>
        public static string Temperature {
            get {
                return ResourceManager.GetString("Temperature", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Time.
        /// </summary>
        public static string Time {
            get {
                return ResourceManager.GetString("Time", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Transceiver.
        /// </summary>
        public static string TransceiverController {
            get {
                return ResourceManager.GetString("TransceiverController", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Transceiver:.
        /// </summary>
        public static string TransceiverLabel {
            get {
                return ResourceManager.GetString("TransceiverLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Configure Transceiver.
        /// </summary>
        public static string TransceiverToolTip {
            get {
                return ResourceManager.GetString("TransceiverToolTip", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Velocity.
        /// </summary>
        public static string Velocity {
            get {
                return ResourceManager.GetString("Velocity", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Velocity Profiles.
        /// </summary>
        public static string VelocityProfiles {
            get {
                return ResourceManager.GetString("VelocityProfiles", resourceCulture);
            }
        }
    }
}
