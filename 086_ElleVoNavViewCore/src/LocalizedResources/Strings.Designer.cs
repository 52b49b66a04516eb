namespace ElleVo.NavViewCore.LocalizedResources {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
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
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("ElleVo.NavViewCore.LocalizedResources.Strings", typeof(Strings).Assembly);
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
        ///   Looks up a localized string similar to Add Overage Loop.
        /// </summary>
        public static string AddOverageLoop {
            get {
                return ResourceManager.GetString("AddOverageLoop", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Adds a range ring twice the radius of the largest ring..
        /// </summary>
        public static string AddRingToolTipContent {
            get {
                return ResourceManager.GetString("AddRingToolTipContent", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Add Ring.
        /// </summary>
        public static string AddRingToolTipTitle {
            get {
                return ResourceManager.GetString("AddRingToolTipTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Angle.
        /// </summary>
        public static string Angle {
            get {
                return ResourceManager.GetString("Angle", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Angular Acceleration.
        /// </summary>
        public static string AngularAcceleration {
            get {
                return ResourceManager.GetString("AngularAcceleration", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Angular Velocity.
        /// </summary>
        public static string AngularVelocity {
            get {
                return ResourceManager.GetString("AngularVelocity", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Body Route Track.
        /// </summary>
        public static string BodyRouteTrack {
            get {
                return ResourceManager.GetString("BodyRouteTrack", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Boolean.
        /// </summary>
        public static string Boolean {
            get {
                return ResourceManager.GetString("Boolean", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Conductivity.
        /// </summary>
        public static string Conductivity {
            get {
                return ResourceManager.GetString("Conductivity", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Configure Route.
        /// </summary>
        public static string ConfigureRoute {
            get {
                return ResourceManager.GetString("ConfigureRoute", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Date Time.
        /// </summary>
        public static string DateTime {
            get {
                return ResourceManager.GetString("DateTime", resourceCulture);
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
        ///   Looks up a localized string similar to Dictionary.
        /// </summary>
        public static string Dictionary {
            get {
                return ResourceManager.GetString("Dictionary", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Distance.
        /// </summary>
        public static string Distance {
            get {
                return ResourceManager.GetString("Distance", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Distance Angle.
        /// </summary>
        public static string DistanceAngle {
            get {
                return ResourceManager.GetString("DistanceAngle", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Double.
        /// </summary>
        public static string Double {
            get {
                return ResourceManager.GetString("Double", resourceCulture);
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
        ///   Looks up a localized string similar to Force.
        /// </summary>
        public static string Force {
            get {
                return ResourceManager.GetString("Force", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Geographic 2D.
        /// </summary>
        public static string Geographic2D {
            get {
                return ResourceManager.GetString("Geographic2D", resourceCulture);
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
        ///   Looks up a localized string similar to Horizontal Velocity.
        /// </summary>
        public static string HorizontalVelocity {
            get {
                return ResourceManager.GetString("HorizontalVelocity", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Integer.
        /// </summary>
        public static string Integer {
            get {
                return ResourceManager.GetString("Integer", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to LAS Telegram.
        /// </summary>
        public static string LasTelegram {
            get {
                return ResourceManager.GetString("LasTelegram", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Lever Arm.
        /// </summary>
        public static string LeverArm {
            get {
                return ResourceManager.GetString("LeverArm", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Linear Acceleration.
        /// </summary>
        public static string LinearAcceleration {
            get {
                return ResourceManager.GetString("LinearAcceleration", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Linear Velocity.
        /// </summary>
        public static string LinearVelocity {
            get {
                return ResourceManager.GetString("LinearVelocity", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to One PPS.
        /// </summary>
        public static string OnePps {
            get {
                return ResourceManager.GetString("OnePps", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Overage.
        /// </summary>
        public static string Overage {
            get {
                return ResourceManager.GetString("Overage", resourceCulture);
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
        ///   Looks up a localized string similar to Point Route Track.
        /// </summary>
        public static string PointRouteTrack {
            get {
                return ResourceManager.GetString("PointRouteTrack", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Point Track.
        /// </summary>
        public static string PointTrack {
            get {
                return ResourceManager.GetString("PointTrack", resourceCulture);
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
        ///   Looks up a localized string similar to Projected 2D.
        /// </summary>
        public static string Projected2D {
            get {
                return ResourceManager.GetString("Projected2D", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to RTCM 2 Telegram.
        /// </summary>
        public static string RTCM2Telegram {
            get {
                return ResourceManager.GetString("RTCM2Telegram", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to RTCM 3 Telegram.
        /// </summary>
        public static string RTCM3Telegram {
            get {
                return ResourceManager.GetString("RTCM3Telegram", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Remove Overage Loop.
        /// </summary>
        public static string RemoveOverageLoop {
            get {
                return ResourceManager.GetString("RemoveOverageLoop", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Removes the selected range ring..
        /// </summary>
        public static string RemoveRingToolTipContent {
            get {
                return ResourceManager.GetString("RemoveRingToolTipContent", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Remove Ring.
        /// </summary>
        public static string RemoveRingToolTipTitle {
            get {
                return ResourceManager.GetString("RemoveRingToolTipTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Route Calcs.
        /// </summary>
        public static string RouteCalcs {
            get {
                return ResourceManager.GetString("RouteCalcs", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Route Calculation Report.
        /// </summary>
        public static string RouteCalculationReport {
            get {
                return ResourceManager.GetString("RouteCalculationReport", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Scan Data 2D.
        /// </summary>
        public static string ScanData2D {
            get {
                return ResourceManager.GetString("ScanData2D", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Segment 3D to Segment 3D.
        /// </summary>
        public static string Segment3DToSegment3D {
            get {
                return ResourceManager.GetString("Segment3DToSegment3D", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Segment Track.
        /// </summary>
        public static string SegmentTrack {
            get {
                return ResourceManager.GetString("SegmentTrack", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Speed.
        /// </summary>
        public static string Speed {
            get {
                return ResourceManager.GetString("Speed", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to String.
        /// </summary>
        public static string String {
            get {
                return ResourceManager.GetString("String", resourceCulture);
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
        ///   Looks up a localized string similar to Time Span.
        /// </summary>
        public static string TimeSpan {
            get {
                return ResourceManager.GetString("TimeSpan", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Time Trigger.
        /// </summary>
        public static string TimeTrigger {
            get {
                return ResourceManager.GetString("TimeTrigger", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Torque.
        /// </summary>
        public static string Torque {
            get {
                return ResourceManager.GetString("Torque", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Total Station.
        /// </summary>
        public static string TotalStation {
            get {
                return ResourceManager.GetString("TotalStation", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Two-Way Range.
        /// </summary>
        public static string TwoWayRange {
            get {
                return ResourceManager.GetString("TwoWayRange", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Two-Way Travel Time.
        /// </summary>
        public static string TwoWayTravelTime {
            get {
                return ResourceManager.GetString("TwoWayTravelTime", resourceCulture);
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
        ///   Looks up a localized string similar to Vertical Velocity.
        /// </summary>
        public static string VerticalVelocity {
            get {
                return ResourceManager.GetString("VerticalVelocity", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Yaw.
        /// </summary>
        public static string Yaw {
            get {
                return ResourceManager.GetString("Yaw", resourceCulture);
            }
        }
    }
}
