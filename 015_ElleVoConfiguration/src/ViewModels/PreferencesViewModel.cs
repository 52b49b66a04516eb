/*
 * Backs a preferences screen that edits display units, number formats and a stale-data age as a
 * staged copy of shared configuration objects. Setting Preferences or OperationalParameters copies
 * each stored value into a private field, and the view binds to these through change-notifying
 * properties while the held objects stay untouched. CanSave compares every field with its stored
 * counterpart. The constructor makes every other property change re-announce CanSave, so a bound
 * Save control follows pending edits. Save writes the fields back into the same objects, passes
 * the preferences to CurrentConfiguration.SavePreferences and calls NotifyChanged on both, while
 * Revert re-runs the copy to drop unsaved edits.
 */
using ElleVo.Common.Coordinates;
using ElleVo.Common.SeaWaterCalcs;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using System;
using System.Collections.Generic;

namespace ElleVo.Configuration.ViewModels
{
    /// <summary>
    /// Derives from Caliburn.Micro.Screen, which supplies the DisplayName and
    /// NotifyOfPropertyChange members used throughout.
    /// </summary>
    public class PreferencesViewModel : Caliburn.Micro.Screen
    {
        /// <summary>
        /// Keeps only the Preferences and OperationalParameters references from
        /// currentConfiguration. Both must be non-null, because their setters read members of the
        /// assigned object at once.
        /// </summary>
        public PreferencesViewModel(CurrentConfiguration currentConfiguration) {
            DisplayName = LocalizedResources.Strings.Preferences;
            // Assigning through the property rather than the field runs the setter that copies
            // every stored preference into its edit field; OperationalParameters on the next line
            // does the same for StaleDataAge.
            Preferences = currentConfiguration.Preferences;
            OperationalParameters = currentConfiguration.OperationalParameters;
            // Attached only after the initial copies, so those copies never reach it. Each later
            // change other than CanSave raises a CanSave notification; excluding CanSave keeps the
            // handler from re-triggering on its own notification without end.
            PropertyChanged += (s, e) => { if (e.PropertyName != nameof(CanSave)) NotifyOfPropertyChange(nameof(CanSave)); };
        }

        /// <summary>
        /// The stored object is both the source the edit fields are filled from and the target Save
        /// writes into. CanSave therefore always compares against the last saved or loaded state.
        /// </summary>
        protected Preferences preferences;
        public Preferences Preferences
        {
            get { return preferences; }
            // Protected, so only this class or a subclass can swap the object; Revert reassigns
            // the current object to itself to refresh the fields from it.
            protected set {
                preferences = value;
                // Each assignment goes through a property setter that, in most cases here, raises
                // a change only when the value differs from the field. On Revert, therefore, only
                // the entries the user edited are re-announced, each followed by CanSave.
                DistanceUoM = preferences.DistanceUoM;
                WaypointDistanceUoM = preferences.WaypointDistanceUoM;
                DisplayElevationUoM = preferences.DisplayElevationUoM;
                SpeedUoM = preferences.SpeedUoM;
                SoundVelocityUoM = preferences.SoundVelocityUoM;
                DistanceFormat = preferences.DistanceFormat;
                WaypointDistanceFormat = preferences.WaypointDistanceFormat;
                ElevationFormat = preferences.ElevationFormat;
                SpeedFormat = preferences.SpeedFormat;
                AngleFormat = preferences.AngleFormat;
                GeographicFormat = preferences.GeodeticCoordinateFormat;
                DefaultCoordinateEntryFormat = preferences.DefaultCoordinateEntryFormat;
                TimeFormat = preferences.TimeDisplayFormat;
                DateFormat = preferences.DateDisplayFormat;
                DateTimeKindDisplay = preferences.DateTimeKindDisplay;

                // The remaining unit and format settings are copied the same way. Save and CanSave
                // must list every property copied here, or an edit to it would be neither written
                // back nor counted as pending.
                ForceUoM = preferences.ForceUoM;
                TorqueUnit = preferences.TorqueUnit;
                PressureToDepthMethod = preferences.PressureToDepthMethod;
                ApplyAtmosphericPressure = preferences.ApplyAtmosphericPressure;
                PressureUoM = preferences.PressureUoM;
                PressureFormat = preferences.PressureFormat;
                DensityUoM = preferences.DensityUoM;
                DensityFormat = preferences.DensityFormat;
                LinearAccelerationUoM = preferences.LinearAccelerationUoM;
                LinearAccelerationFormat = preferences.LinearAccelerationFormat;
                AngularVelocityUoM = preferences.AngularVelocityUoM;
                AngularVelocityFormat = preferences.AngularVelocityFormat;
                AngularAccelerationUoM = preferences.AngularAccelerationUoM;
                AngularAccelerationFormat = preferences.AngularAccelerationFormat;
                ConductivityUoM = preferences.ConductivityUoM;
                ConductivityFormat = preferences.ConductivityFormat;
                TemperatureUoM = preferences.TemperatureUoM;
                TemperatureFormat = preferences.TemperatureFormat;
            }
        }

        /// <summary>
        /// Held and staged like preferences, but only its StaleDataAge is edited on this screen.
        /// </summary>
        private OperationalParameters operationalParamters;
        public OperationalParameters OperationalParameters {
            get { return operationalParamters; }
            // Public, unlike the Preferences setter. Assigning copies StaleDataAge into the edit
            // field and leaves the object itself unchanged until Save writes to it.
            set {
                operationalParamters = value;
                StaleDataAge = operationalParamters.StaleDataAge;
            }
        }

        private TimeSpan staleDataAge;
        public TimeSpan StaleDataAge {
            get { return staleDataAge; }
            // Notifies on every assignment, even of an equal value, and the constructor's handler
            // turns each notification into a CanSave notification.
            set {
                staleDataAge = value;
                NotifyOfPropertyChange(nameof(StaleDataAge));
            }
        }

        #region Distance Units of Measure
        /// <summary>
        /// Hands the view the shared list from Length. WaypointDistanceUnitOfMeasureOptions returns
        /// the same list, so both pickers offer identical units.
        /// </summary>
        public IEnumerable<Tuple<LengthUnit, string>> DistanceUnitOfMeasureOptions {
            get { return Length.DistanceUnitOfMeasureOptions; }
        }

        private LengthUnit distanceUoM;
        public LengthUnit DistanceUoM {
            get { return distanceUoM; }
            set
            {
                // Returning on an equal value stops a reassignment of the same unit from raising a
                // change and, through the constructor's handler, a redundant CanSave notification.
                if (value == distanceUoM) return;
                distanceUoM = value;
                NotifyOfPropertyChange("DistanceUoM");
            }
        }

        public IEnumerable<Tuple<LengthUnit, string>> WaypointDistanceUnitOfMeasureOptions {
            get { return Length.DistanceUnitOfMeasureOptions; }
        }

        private LengthUnit waypointDistanceUoM;
        public LengthUnit WaypointDistanceUoM {
            get { return waypointDistanceUoM; }
            set {
                if (value == waypointDistanceUoM) return;
                waypointDistanceUoM = value;
                NotifyOfPropertyChange("WaypointDistanceUoM");
            }
        }

        /// <summary>
        /// Elevation draws on its own list from Length, not on the distance list used by the two
        /// properties above.
        /// </summary>
        public IEnumerable<Tuple<LengthUnit, string>> ElevationUnitOfMeasureOptions {
            get { return Length.ElevationUnitOfMeasureOptions; }
        }

        private LengthUnit displayElevationUoM;
        public LengthUnit DisplayElevationUoM {
            get { return displayElevationUoM; }
            set {
                if (value == displayElevationUoM) return;
                displayElevationUoM = value;
                NotifyOfPropertyChange("DisplayElevationUoM");
            }
        }

        /// <summary>
        /// Each option pairs a SpeedUnit with two strings, taken as they stand from
        /// Speed.SpeedUnitOfMeasureOptions.
        /// </summary>
        public IEnumerable<Tuple<SpeedUnit, string, string>> SpeedUnitOfMeasureOptions {
            get { return Speed.SpeedUnitOfMeasureOptions; }
        }

        private SpeedUnit speedUoM;
        public SpeedUnit SpeedUoM {
            get { return speedUoM; }
            set {
                if (value != speedUoM) {
                    speedUoM = value;
                    NotifyOfPropertyChange("SpeedUoM");
                }
            }
        }

        /// <summary>
        /// Uses the same SpeedUnit type as SpeedUoM but a separate option list, so the sound
        /// velocity unit is chosen and stored independently.
        /// </summary>
        public IEnumerable<Tuple<SpeedUnit, string, string>> SoundVelocityUnitOfMeasureOptions {
            get { return Speed.SoundVelocityUnitOfMeasureOptions; }
        }

        private SpeedUnit soundVelocityUoM;
        public SpeedUnit SoundVelocityUoM {
            get { return soundVelocityUoM; }
            set {
                if (value != soundVelocityUoM) {
                    soundVelocityUoM = value;
                    NotifyOfPropertyChange("SoundVelocityUoM");
                }
            }
        }

        /// <summary>
        /// Read from CurrentConfiguration.UnitTypesMask each time it is evaluated. HasFlag is true
        /// only when every bit of SoundVelocity is set in the mask. No change notification is
        /// raised for it, so the view sees a later mask change only when it reads the property
        /// again.
        /// </summary>
        public bool ShowSoundVelocity {
            get { return CurrentConfiguration.UnitTypesMask.HasFlag(UnitTypeOptions.SoundVelocity); }
        }
        #endregion Distance Units of Measure

        #region Numeric Formats
        /// <summary>
        /// Eleven patterns ending in " u", followed by the same eleven without that suffix. In .NET
        /// custom numeric formats each 0 after the point fixes one decimal digit and #,##0 adds
        /// group separators. Under the invariant culture, "#,##0.00" turns 12345.678 into
        /// "12,345.68", and "0.0" turns it into "12345.7".
        /// </summary>
        private readonly string[] numberFormatOptions = new[] {
              "0 u"
            , "0.0 u"
            , "0.00 u"
            , "0.000 u"
            , "0.0000 u"
            , "#,##0.0 u"
            , "#,##0.00 u"
            , "#,##0.000 u"
            , "#,##0.0000 u"
            , "#,##0.00000 u"
            , "#,##0.000000 u"
            , "0"
            , "0.0"
            , "0.00"
            , "0.000"
            , "0.0000"
            , "#,##0.0"
            , "#,##0.00"
            , "#,##0.000"
            , "#,##0.0000"
            , "#,##0.00000"
            , "#,##0.000000"
        };
        /// <summary>
        /// Returns the array instance itself, and DistanceFormatOptions hands out that same
        /// instance.
        /// </summary>
        public IEnumerable<string> NumberFormatOptions { get { return numberFormatOptions; } }

        public IEnumerable<string> DistanceFormatOptions {
            get { return numberFormatOptions; }
        }

        private string distanceFormat;
        public string DistanceFormat {
            get { return distanceFormat; }
            set
            {
                // Strings compare by value, so picking the pattern already held raises no change.
                // Null equals null, so a format unset on both sides also counts as unchanged.
                if (value != distanceFormat) {
                    distanceFormat = value;
                    NotifyOfPropertyChange(nameof(DistanceFormat));
                }
            }
        }

        /// <summary>
        /// Uses the same mask test as ShowSoundVelocity, here for the Distance flag.
        /// </summary>
        public bool ShowDistance {
            get { return CurrentConfiguration.UnitTypesMask.HasFlag(UnitTypeOptions.Distance); }
        }

        /// <summary>
        /// Stored apart from DistanceFormat, so waypoint distances can carry a different pattern
        /// even though the same option list is offered.
        /// </summary>
        private string waypointDistanceFormat;
        public string WaypointDistanceFormat {
            get { return waypointDistanceFormat; }
            set {
                if (value != waypointDistanceFormat) {
                    waypointDistanceFormat = value;
                    NotifyOfPropertyChange(nameof(WaypointDistanceFormat));
                }
            }
        }
        
        private string elevationFormat;
        public string ElevationFormat {
            get { return elevationFormat; }
            set
            {
                if (value != elevationFormat) {
                    elevationFormat = value;
                    NotifyOfPropertyChange(nameof(ElevationFormat));
                }
            }
        }

        private string speedFormat;
        public string SpeedFormat {
            get { return speedFormat; }
            set
            {
                if (value != speedFormat) {
                    speedFormat = value;
                    NotifyOfPropertyChange(nameof(SpeedFormat));
                }
            }
        }

        public bool ShowSpeed {
            get { return CurrentConfiguration.UnitTypesMask.HasFlag(UnitTypeOptions.Speed); }
        }

        /// <summary>
        /// Angle and geographic coordinate patterns come from the Angle type, not from the number
        /// format array above.
        /// </summary>
        public IEnumerable<string> AngleFormatOptions { get { return Angle.AngleFormatOptions; } }

        private string angleFormat;
        public string AngleFormat {
            get { return angleFormat; }
            set
            {
                if (value != angleFormat) {
                    angleFormat = value;
                    NotifyOfPropertyChange(nameof(AngleFormat));
                }
            }
        }

        public IEnumerable<string> GeographicFormatOptions { get { return Angle.GeographicFormatOptions; } }

        private string geographicFormat;
        /// <summary>
        /// Edits the value Save writes to GeodeticCoordinateFormat; the property and the stored
        /// member have different names.
        /// </summary>
        public string GeographicFormat {
            get { return geographicFormat; }
            set
            {
                if (value != geographicFormat) {
                    geographicFormat = value;
                    NotifyOfPropertyChange(nameof(GeographicFormat));
                }
            }
        }

        /// <summary>
        /// A lazy iterator, so each enumeration yields fresh tuples: Geographic first, then Grid,
        /// each with a fixed label written in the code.
        /// </summary>
        public IEnumerable<Tuple<CoordinateEntryFormat, string>> CoordinateEntryFormatOptions {
            get {
                yield return Tuple.Create(CoordinateEntryFormat.Geographic, "Geographic");
                yield return Tuple.Create(CoordinateEntryFormat.Grid, "Grid");
            }
        }

        private CoordinateEntryFormat defaultCoordinateEntryFormat;
        public CoordinateEntryFormat DefaultCoordinateEntryFormat {
            get { return defaultCoordinateEntryFormat; }
            set
            {
                if (value != defaultCoordinateEntryFormat) {
                    defaultCoordinateEntryFormat = value;
                    NotifyOfPropertyChange(nameof(DefaultCoordinateEntryFormat));
                }
            }
        }

        /// <summary>
        /// Time, date and date-kind choices all come from TimeController.
        /// </summary>
        public IEnumerable<string> TimeFormatOptions { get { return TimeController.TimeFormatOptions; } }

        private string timeFormat;
        public string TimeFormat {
            get { return timeFormat; }
            set {
                if (value != timeFormat) {
                    timeFormat = value;
                    NotifyOfPropertyChange(nameof(TimeFormat));
                }
            }
        }

        public IEnumerable<string> DateFormatOptions { get { return TimeController.DateFormatOptions; } }

        private string dateFormat;
        public string DateFormat {
            get { return dateFormat; }
            set {
                if (value != dateFormat) {
                    dateFormat = value;
                    NotifyOfPropertyChange(nameof(DateFormat));
                }
            }
        }

        public IEnumerable<Tuple<DateTimeKind, string>> DateTimeKindDisplayOptions {
            get { return TimeController.DateTimeKindDisplayOptions; }
        }

        private DateTimeKind dateTimeKindDisplay;
        /// <summary>
        /// Holds the System.DateTimeKind chosen from the pairs TimeController supplies. Save copies
        /// it to DateTimeKindDisplay on the stored preferences.
        /// </summary>
        public DateTimeKind DateTimeKindDisplay {
            get { return dateTimeKindDisplay; }
            set {
                if (value != dateTimeKindDisplay) {
                    dateTimeKindDisplay = value;
                    NotifyOfPropertyChange(nameof(DateTimeKindDisplay));
                }
            }
        }

        public IEnumerable<Tuple<ForceUnit, string, string>> ForceUnitOfMeasureOptions {
            get { return Force.ForceUnitOfMeasureOptions; }
        }

        /// <summary>
        /// Has no access modifier, so it is private like the other backing fields. It is staged,
        /// compared in CanSave and written back in Save like the rest.
        /// </summary>
        ForceUnit forceUoM;
        public ForceUnit ForceUoM {
            get { return forceUoM; }
            set {
                if (value != forceUoM) {
                    forceUoM = value;
                    NotifyOfPropertyChange(nameof(ForceUoM));
                }
            }
        }

        public bool ShowForce {
            get { return CurrentConfiguration.UnitTypesMask.HasFlag(UnitTypeOptions.Force); }
        }

        public IEnumerable<Tuple<TorqueUnit, string, string>> TorqueUnitOptions {
            get { return TorqueUnits.TorqueUnitOptions; }
        }

        TorqueUnit torqueUnit;
        /// <summary>
        /// The property shares its name with its enum type. Inside this class, TorqueUnit in a type
        /// position still names the enum.
        /// </summary>
        public TorqueUnit TorqueUnit {
            get { return torqueUnit; }
            set {
                if (value != torqueUnit) {
                    torqueUnit = value;
                    NotifyOfPropertyChange(nameof(TorqueUnit));
                }
            }
        }

        public bool ShowTorque {
            get { return CurrentConfiguration.UnitTypesMask.HasFlag(UnitTypeOptions.Torque); }
        }

        /// <summary>
        /// Yields UNESCO first, then Density, as fixed label pairs each time it is enumerated.
        /// </summary>
        public IEnumerable<Tuple<PressureToDepthMethod, string>> PressureToDepthMethodOptions {
            get {
                yield return Tuple.Create(PressureToDepthMethod.UNESCO, "UNESCO");
                yield return Tuple.Create(PressureToDepthMethod.Density, "Density");
            }
        }

        private PressureToDepthMethod pressureToDepthMethod;
        public PressureToDepthMethod PressureToDepthMethod {
            get { return pressureToDepthMethod; }
            // Unlike most setters here, it raises a change on every assignment, equal or not.
            // Through the constructor's handler, each one also re-announces CanSave.
            set {
                pressureToDepthMethod = value;
                NotifyOfPropertyChange(nameof(PressureToDepthMethod));
            }
        }

        private bool applyAtmosphericPressure;
        public bool ApplyAtmosphericPressure {
            get { return applyAtmosphericPressure; }
            set {
                // A plain bool comparison, so toggling twice restores the stored value, and
                // CanSave turns false again if nothing else differs.
                if (applyAtmosphericPressure != value) {
                    applyAtmosphericPressure = value;
                    NotifyOfPropertyChange(nameof(ApplyAtmosphericPressure));
                }
            }
        }

        public IEnumerable<Tuple<PressureUnit, string, string>> PressureUnitOfMeasureOptions {
            // Offers the list Pressure exposes as CommonPressureUnitOfMeasureOptions; PressureUoM
            // stores whichever unit is picked from it.
            get { return Pressure.CommonPressureUnitOfMeasureOptions; }
        }

        PressureUnit pressureUoM;
        public PressureUnit PressureUoM {
            get { return pressureUoM; }
            set {
                if (value != pressureUoM) {
                    pressureUoM = value;
                    NotifyOfPropertyChange(nameof(PressureUoM));
                }
            }
        }
        private string pressureFormat;
        public string PressureFormat {
            get { return pressureFormat; }
            set {
                if (value != pressureFormat) {
                    pressureFormat = value;
                    NotifyOfPropertyChange(nameof(PressureFormat));
                }
            }
        }

        public bool ShowPressure {
            get { return CurrentConfiguration.UnitTypesMask.HasFlag(UnitTypeOptions.Pressure); }
        }

        public IEnumerable<Tuple<DensityUnit, string, string>> DensityUnitOfMeasureOptions {
            // Likewise takes the list Density exposes as CommonDensityUnitOfMeasureOptions.
            get { return Density.CommonDensityUnitOfMeasureOptions; }
        }

        DensityUnit densityUoM;
        public DensityUnit DensityUoM {
            get { return densityUoM; }
            set {
                if (value != densityUoM) {
                    densityUoM = value;
                    NotifyOfPropertyChange(nameof(DensityUoM));
                }
            }
        }

        private string densityFormat;
        public string DensityFormat {
            get { return densityFormat; }
            set {
                if (value != densityFormat) {
                    densityFormat = value;
                    NotifyOfPropertyChange(nameof(DensityFormat));
                }
            }
        }

        public bool ShowDensity {
            get { return CurrentConfiguration.UnitTypesMask.HasFlag(UnitTypeOptions.Density); }
        }

        /// <summary>
        /// Temperature and conductivity declare their fields after their properties. Declaration
        /// order has no effect in C#, and both are staged, compared and saved like the others.
        /// </summary>
        public TemperatureUnit TemperatureUoM {
            get { return temperatureUoM; }
            set {
                if (value != temperatureUoM) {
                    temperatureUoM = value;
                    NotifyOfPropertyChange(nameof(TemperatureUoM));
                }
            }
        }
        TemperatureUnit temperatureUoM;
        public IEnumerable<Tuple<TemperatureUnit, string, string>> TemperatureUnitOfMeasureOptions {
            get { return Temperature.TemperatureUnitOfMeasureOptions; }
        }

        public string TemperatureFormat {
            get { return temperatureFormat; }
            set {
                if (value != temperatureFormat) {
                    temperatureFormat = value;
                    NotifyOfPropertyChange(nameof(TemperatureFormat));
                }
            }
        }
        private string temperatureFormat;

        public ConductivityUnit ConductivityUoM {
            get { return conductivityUoM; }
            set {
                if (value != conductivityUoM) {
                    conductivityUoM = value;
                    NotifyOfPropertyChange(nameof(ConductivityUoM));
                }
            }
        }
        ConductivityUnit conductivityUoM;
        public IEnumerable<Tuple<ConductivityUnit, string, string>> ConductivityUnitOfMeasureOptions {
            get { return Conductivity.ConductivityUnitOfMeasureOptions; }
        }

        public string ConductivityFormat {
            get { return conductivityFormat; }
            set {
                if (value != conductivityFormat) {
                    conductivityFormat = value;
                    NotifyOfPropertyChange(nameof(ConductivityFormat));
                }
            }
        }
        private string conductivityFormat;

        /// <summary>
        /// Same mask test as the other Show properties, for the LinearAcceleration flag.
        /// </summary>
        public bool ShowLinearAcceleration {
            get { return CurrentConfiguration.UnitTypesMask.HasFlag(UnitTypeOptions.LinearAcceleration); }
        }
        LinearAccelerationUnit linearAccelerationUoM;
        /// <summary>
        /// Builds options lazily from LinearAccelerationUnits.Units, casting each item's Code to
        /// the enum and pairing it with the item's Symbol. A Code with no matching enum member
        /// still casts and yields an unnamed enum value. The sequence is rebuilt each time it is
        /// enumerated.
        /// </summary>
        public IEnumerable<Tuple<LinearAccelerationUnit, string>> LinearAccelerationUoMOptions {
            get {
                foreach (var item in LinearAccelerationUnits.Units)
                    yield return Tuple.Create((LinearAccelerationUnit)item.Code, item.Symbol);
            }
        }

        public LinearAccelerationUnit LinearAccelerationUoM {
            get { return linearAccelerationUoM; }
            set {
                if (value != linearAccelerationUoM) {
                    linearAccelerationUoM = value;
                    NotifyOfPropertyChange(nameof(LinearAccelerationUoM));
                }
            }
        }

        private string linearAccelerationFormat;
        public string LinearAccelerationFormat {
            get { return linearAccelerationFormat; }
            set {
                if (value != linearAccelerationFormat) {
                    linearAccelerationFormat = value;
                    NotifyOfPropertyChange(nameof(LinearAccelerationFormat));
                }
            }
        }

        public bool ShowAngularVelocity {
            get { return CurrentConfiguration.UnitTypesMask.HasFlag(UnitTypeOptions.AngularVelocity); }
        }
        AngularVelocityUnit angularVelocityUoM;
        /// <summary>
        /// Uses the same lazy Code-to-enum projection as LinearAccelerationUoMOptions, over
        /// AngularVelocityUnits.Units.
        /// </summary>
        public IEnumerable<Tuple<AngularVelocityUnit, string>> AngularVelocityUoMOptions {
            get {
                foreach (var item in AngularVelocityUnits.Units)
                    yield return Tuple.Create((AngularVelocityUnit)item.Code, item.Symbol);
            }
        }

        public AngularVelocityUnit AngularVelocityUoM {
            get { return angularVelocityUoM; }
            set {
                if (value != angularVelocityUoM) {
                    angularVelocityUoM = value;
                    NotifyOfPropertyChange(nameof(AngularVelocityUoM));
                }
            }
        }

        private string angularVelocityFormat;
        public string AngularVelocityFormat {
            get { return angularVelocityFormat; }
            set {
                if (value != angularVelocityFormat) {
                    angularVelocityFormat = value;
                    NotifyOfPropertyChange(nameof(AngularVelocityFormat));
                }
            }
        }

        public bool ShowAngularAcceleration {
            get { return CurrentConfiguration.UnitTypesMask.HasFlag(UnitTypeOptions.AngularAcceleration); }
        }

        AngularAccelerationUnit angularAccelerationUoM;
        /// <summary>
        /// Uses the same projection again, over AngularAccelerationUnits.Units.
        /// </summary>
        public IEnumerable<Tuple<AngularAccelerationUnit, string>> AngularAccelerationUoMOptions {
            get {
                foreach (var item in AngularAccelerationUnits.Units)
                    yield return Tuple.Create((AngularAccelerationUnit)item.Code, item.Symbol);
            }
        }

        public AngularAccelerationUnit AngularAccelerationUoM {
            get { return angularAccelerationUoM; }
            set {
                if (value != angularAccelerationUoM) {
                    angularAccelerationUoM = value;
                    NotifyOfPropertyChange(nameof(AngularAccelerationUoM));
                }
            }
        }

        private string angularAccelerationFormat;
        public string AngularAccelerationFormat {
            get { return angularAccelerationFormat; }
            set {
                if (value != angularAccelerationFormat) {
                    angularAccelerationFormat = value;
                    NotifyOfPropertyChange(nameof(AngularAccelerationFormat));
                }
            }
        }
        #endregion Numeric Formats

        /// <summary>
        /// Commit changes to the Preferences and operationalParamters objects 
        /// and notify listeners of their change.
        /// </summary>
        public void Save() {
            // Copies each edit field into the stored object in place. Any holder of the same
            // Preferences reference sees the new values at once, before any notification fires.
            preferences.DistanceUoM = distanceUoM;
            preferences.WaypointDistanceUoM = waypointDistanceUoM;
            preferences.DisplayElevationUoM = displayElevationUoM;
            preferences.SpeedUoM = speedUoM;
            preferences.SoundVelocityUoM = soundVelocityUoM;
            preferences.DistanceFormat = distanceFormat;
            preferences.WaypointDistanceFormat = waypointDistanceFormat;
            preferences.ElevationFormat = elevationFormat;
            preferences.SpeedFormat = speedFormat;
            preferences.AngleFormat = angleFormat;
            preferences.GeodeticCoordinateFormat = geographicFormat;
            preferences.DefaultCoordinateEntryFormat = defaultCoordinateEntryFormat;
            preferences.TimeDisplayFormat = timeFormat;
            preferences.DateDisplayFormat = dateFormat;
            preferences.DateTimeKindDisplay = dateTimeKindDisplay;
            preferences.ForceUoM = forceUoM;
            preferences.TorqueUnit = torqueUnit;
            preferences.PressureToDepthMethod = pressureToDepthMethod;
            preferences.ApplyAtmosphericPressure = applyAtmosphericPressure;
            preferences.PressureUoM = pressureUoM;
            preferences.PressureFormat = pressureFormat;
            preferences.DensityUoM = densityUoM;
            preferences.DensityFormat = densityFormat;
            // From here the values are read through property getters rather than fields; each
            // getter returns its field unchanged, so the result is the same.
            preferences.LinearAccelerationUoM = LinearAccelerationUoM;
            preferences.LinearAccelerationFormat = LinearAccelerationFormat;
            preferences.AngularVelocityUoM = AngularVelocityUoM;
            preferences.AngularVelocityFormat = AngularVelocityFormat;
            preferences.AngularAccelerationUoM = AngularAccelerationUoM;
            preferences.AngularAccelerationFormat = AngularAccelerationFormat;
            preferences.ConductivityUoM = ConductivityUoM;
            preferences.ConductivityFormat = ConductivityFormat;
            preferences.TemperatureUoM = TemperatureUoM;
            preferences.TemperatureFormat = TemperatureFormat;

            // Called only after every field has been copied in, so the object passed on carries
            // the whole edit.
            CurrentConfiguration.SavePreferences(this.Preferences, null);
            // Listeners are told of the change only after the save call returns. If that call
            // throws, neither this notification nor the operational-parameter update below is
            // reached.
            preferences.NotifyChanged();


            // Operational parameters are written after preferences, so their NotifyChanged fires
            // last.
            operationalParamters.StaleDataAge = StaleDataAge;
            operationalParamters.NotifyChanged();
        }

        /// <summary>
        /// Evaluated on demand with no cached result; the constructor's handler is what prompts the
        /// view to read it again. It is true when any edit field differs from the stored object.
        /// For example, choosing "0.00 u" for distance while preferences holds "0.0 u" makes it
        /// true, and choosing "0.0 u" again makes it false. Strings compare by value, and TimeSpan
        /// by duration.
        /// </summary>
        public bool CanSave {
            get {
                return (
                    preferences.DistanceUoM != distanceUoM
                    || preferences.WaypointDistanceUoM != waypointDistanceUoM
                    || preferences.DisplayElevationUoM != displayElevationUoM
                    || preferences.SpeedUoM != speedUoM
                    || preferences.SoundVelocityUoM != soundVelocityUoM
                    || preferences.DistanceFormat != distanceFormat
                    || preferences.WaypointDistanceFormat != waypointDistanceFormat
                    || preferences.ElevationFormat != elevationFormat
                    || preferences.SpeedFormat != speedFormat
                    || preferences.AngleFormat != angleFormat
                    || preferences.GeodeticCoordinateFormat != geographicFormat
                    || preferences.DefaultCoordinateEntryFormat != defaultCoordinateEntryFormat
                    || preferences.TimeDisplayFormat != timeFormat
                    || preferences.DateDisplayFormat != dateFormat
                    || preferences.DateTimeKindDisplay != dateTimeKindDisplay
                    || preferences.ForceUoM != forceUoM
                    || preferences.TorqueUnit != torqueUnit
                    || preferences.PressureToDepthMethod != pressureToDepthMethod
                    || preferences.ApplyAtmosphericPressure != applyAtmosphericPressure
                    || preferences.PressureUoM != pressureUoM
                    || preferences.PressureFormat != pressureFormat
                    || preferences.DensityUoM != densityUoM
                    || preferences.DensityFormat != densityFormat
                    || preferences.LinearAccelerationUoM != LinearAccelerationUoM
                    || preferences.LinearAccelerationFormat != LinearAccelerationFormat
                    || preferences.AngularVelocityUoM != AngularVelocityUoM
                    || preferences.AngularVelocityFormat != AngularVelocityFormat
                    || preferences.AngularAccelerationUoM != AngularAccelerationUoM
                    || preferences.AngularAccelerationFormat != AngularAccelerationFormat
                    || preferences.TemperatureUoM != temperatureUoM
                    || preferences.TemperatureFormat != temperatureFormat
                    || preferences.ConductivityUoM != conductivityUoM
                    || preferences.ConductivityFormat != conductivityFormat
                    || operationalParamters.StaleDataAge != StaleDataAge
                );
            }
        }

        /// <summary>
        /// Reassigns each held reference to its own property, so the setters copy the stored values
        /// back over the edit fields. Fields that differed raise a change, each re-announcing
        /// CanSave, and StaleDataAge always notifies. The stored objects are read but never
        /// written, and NotifyChanged is not called.
        /// </summary>
        public void Revert() {
            Preferences = preferences;
            OperationalParameters = operationalParamters;
        }
    }
}
