namespace ElleVo.IO.IxBlueIns.LocalizedResources {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Strings {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        /// <summary>
        ///   Public, so that LocalizedResources can hand an instance to XAML bindings.
        /// </summary>
        public Strings() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("ElleVo.IO.IxBlueIns.LocalizedResources.Strings", typeof(Strings).Assembly);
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
        ///   Looks up a localized string similar to Auto Mode.
        /// </summary>
        public static string AutoMode {
            get {
                return ResourceManager.GetString("AutoMode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Bottom Track Residual Longitudinal.
        /// </summary>
        public static string BottomResidualLong {
            get {
                return ResourceManager.GetString("BottomResidualLong", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Bottom Track Residual Transverse.
        /// </summary>
        public static string BottomResidualTrans {
            get {
                return ResourceManager.GetString("BottomResidualTrans", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Centre of Gravity.
        /// </summary>
        public static string CenterOfGravity {
            get {
                return ResourceManager.GetString("CenterOfGravity", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to INS Dashboard.
        /// </summary>
        public static string DashboardTitle {
            get {
                return ResourceManager.GetString("DashboardTitle", resourceCulture);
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
        ///   Looks up a localized string similar to Depth Residual.
        /// </summary>
        public static string DepthResidual {
            get {
                return ResourceManager.GetString("DepthResidual", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to DVL.
        /// </summary>
        public static string DVL {
            get {
                return ResourceManager.GetString("DVL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Elevation.
        /// </summary>
        public static string Elevation {
            get {
                return ResourceManager.GetString("Elevation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Emulation Mode.
        /// </summary>
        public static string EmulationMode {
            get {
                return ResourceManager.GetString("EmulationMode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Start in emulation mode.
        /// </summary>
        public static string EmulationModeToolTip {
            get {
                return ResourceManager.GetString("EmulationModeToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to GPS.
        /// </summary>
        public static string Gps {
            get {
                return ResourceManager.GetString("Gps", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to GPS Elevation Residual.
        /// </summary>
        public static string GpsElevationResidual {
            get {
                return ResourceManager.GetString("GpsElevationResidual", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to GPS X Residual.
        /// </summary>
        public static string GPSXResidual {
            get {
                return ResourceManager.GetString("GPSXResidual", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to GPS Y Residual.
        /// </summary>
        public static string GPSYResidual {
            get {
                return ResourceManager.GetString("GPSYResidual", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Heading.
        /// </summary>
        public static string Heading {
            get {
                return ResourceManager.GetString("Heading", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Heave.
        /// </summary>
        public static string Heave {
            get {
                return ResourceManager.GetString("Heave", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Immediate Run.
        /// </summary>
        public static string ImmediateRun {
            get {
                return ResourceManager.GetString("ImmediateRun", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Start navigating immediately.
        /// </summary>
        public static string ImmediateRunToolTip {
            get {
                return ResourceManager.GetString("ImmediateRunToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Main.
        /// </summary>
        public static string MainOffsetName {
            get {
                return ResourceManager.GetString("MainOffsetName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Pitch Roll.
        /// </summary>
        public static string PitchRoll {
            get {
                return ResourceManager.GetString("PitchRoll", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Restore Attitude.
        /// </summary>
        public static string RestoreAttitude {
            get {
                return ResourceManager.GetString("RestoreAttitude", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Start from the last saved attitude.
        /// </summary>
        public static string RestoreAttitudeToolTip {
            get {
                return ResourceManager.GetString("RestoreAttitudeToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Restore Position.
        /// </summary>
        public static string RestorePosition {
            get {
                return ResourceManager.GetString("RestorePosition", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Start from the last saved position.
        /// </summary>
        public static string RestorePositionToolTip {
            get {
                return ResourceManager.GetString("RestorePositionToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Secondary A.
        /// </summary>
        public static string SecondaryA {
            get {
                return ResourceManager.GetString("SecondaryA", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Secondary B.
        /// </summary>
        public static string SecondaryB {
            get {
                return ResourceManager.GetString("SecondaryB", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Secondary C.
        /// </summary>
        public static string SecondaryC {
            get {
                return ResourceManager.GetString("SecondaryC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Surge Sway.
        /// </summary>
        public static string SurgeSway {
            get {
                return ResourceManager.GetString("SurgeSway", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to USBL.
        /// </summary>
        public static string Usbl {
            get {
                return ResourceManager.GetString("Usbl", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to USBL 1.
        /// </summary>
        public static string USBL1 {
            get {
                return ResourceManager.GetString("USBL1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to USBL 2.
        /// </summary>
        public static string USBL2 {
            get {
                return ResourceManager.GetString("USBL2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to USBL 3.
        /// </summary>
        public static string USBL3 {
            get {
                return ResourceManager.GetString("USBL3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to USBL X Residual.
        /// </summary>
        public static string USBLXResidual {
            get {
                return ResourceManager.GetString("USBLXResidual", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to USBL Y Residual.
        /// </summary>
        public static string USBLYResidual {
            get {
                return ResourceManager.GetString("USBLYResidual", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Velocity Horizontal.
        /// </summary>
        public static string VelocityHorizontal {
            get {
                return ResourceManager.GetString("VelocityHorizontal", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Velocity Vertical.
        /// </summary>
        public static string VelocityVertical {
            get {
                return ResourceManager.GetString("VelocityVertical", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Wait for Position.
        /// </summary>
        public static string WaitForPosition {
            get {
                return ResourceManager.GetString("WaitForPosition", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Wait for a position fix before navigating.
        /// </summary>
        public static string WaitForPositionToolTip {
            get {
                return ResourceManager.GetString("WaitForPositionToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Water Track Residual Longitudinal.
        /// </summary>
        public static string WaterResidualLong {
            get {
                return ResourceManager.GetString("WaterResidualLong", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Water Track Residual Transverse.
        /// </summary>
        public static string WaterResidualTrans {
            get {
                return ResourceManager.GetString("WaterResidualTrans", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to View.
        /// </summary>
        public static string View {
            get {
                return ResourceManager.GetString("View", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Dashboard.
        /// </summary>
        public static string Dashboard {
            get {
                return ResourceManager.GetString("Dashboard", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to INS Dashboard.
        /// </summary>
        public static string AddInsDashboardLabel {
            get {
                return ResourceManager.GetString("AddInsDashboardLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Add an INS dashboard.
        /// </summary>
        public static string AddInsDashboardToolTip {
            get {
                return ResourceManager.GetString("AddInsDashboardToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Dashboard.
        /// </summary>
        public static string DashboardButton {
            get {
                return ResourceManager.GetString("DashboardButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Device Settings.
        /// </summary>
        public static string DeviceSettingsGroup {
            get {
                return ResourceManager.GetString("DeviceSettingsGroup", resourceCulture);
            }
        }
    }
}
