namespace ElleVo.Geodetics.Properties
{
    /// <summary>
    /// The user settings that the geodesy tools remember between sessions: the last positions,
    /// depths and options entered in the utilities and the reference systems chosen in the
    /// geodetic calculator.
    /// </summary>
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "14.0.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase
    {

        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default => defaultInstance;

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public double DirectInverseStartLat
        {
            get => ((double)(this["DirectInverseStartLat"]));
            set => this["DirectInverseStartLat"] = value;
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public double DirectInverseStartLong
        {
            get => ((double)(this["DirectInverseStartLong"]));
            set => this["DirectInverseStartLong"] = value;
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public double DirectInverseEndLat
        {
            get => ((double)(this["DirectInverseEndLat"]));
            set => this["DirectInverseEndLat"] = value;
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public double DirectInverseEndLong
        {
            get => ((double)(this["DirectInverseEndLong"]));
            set => this["DirectInverseEndLong"] = value;
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public double DirectInverseStartDepth
        {
            get => ((double)(this["DirectInverseStartDepth"]));
            set => this["DirectInverseStartDepth"] = value;
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public double DirectInverseEndDepth
        {
            get => ((double)(this["DirectInverseEndDepth"]));
            set => this["DirectInverseEndDepth"] = value;
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public double DirectInverseStartGeoidSeparation
        {
            get => ((double)(this["DirectInverseStartGeoidSeparation"]));
            set => this["DirectInverseStartGeoidSeparation"] = value;
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public double DirectInverseEndGeoidSeparation
        {
            get => ((double)(this["DirectInverseEndGeoidSeparation"]));
            set => this["DirectInverseEndGeoidSeparation"] = value;
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool DirectInverseUseAverageHeight
        {
            get => ((bool)(this["DirectInverseUseAverageHeight"]));
            set => this["DirectInverseUseAverageHeight"] = value;
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int GeoCalcCrsAId
        {
            get => ((int)(this["GeoCalcCrsAId"]));
            set => this["GeoCalcCrsAId"] = value;
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int GeoCalcCrsBId
        {
            get => ((int)(this["GeoCalcCrsBId"]));
            set => this["GeoCalcCrsBId"] = value;
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public double SourceLatitude
        {
            get => ((double)(this["SourceLatitude"]));
            set => this["SourceLatitude"] = value;
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public double SourceLongitude
        {
            get => ((double)(this["SourceLongitude"]));
            set => this["SourceLongitude"] = value;
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public double TransformConversionLat
        {
            get => ((double)(this["TransformConversionLat"]));
            set => this["TransformConversionLat"] = value;
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public double TransformConversionLong
        {
            get => ((double)(this["TransformConversionLong"]));
            set => this["TransformConversionLong"] = value;
        }
    }
}
