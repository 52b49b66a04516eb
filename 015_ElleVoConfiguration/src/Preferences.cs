/*
 * Holds the user's display preferences (units of measure and format strings) and publishes most of
 * them, as they are assigned, into static display settings on shared unit and preference classes,
 * so the last assigned value is the one the rest of the program formats with. The parameterless
 * constructor assigns defaults through the properties, and the XML constructor chains to it before
 * overriding values from stored elements, so any missing element keeps a fallback. ToXElement
 * writes every property back under the element names the XML constructor reads, giving a round
 * trip. Changed is raised only when a caller invokes NotifyChanged, never by the setters
 * themselves.
 */
namespace ElleVo.Configuration
{
   using System;
   using System.Xml.Linq;

   using Common.Coordinates;
   using Common.Extensions;
   using Common.SeaWaterCalcs;
   using Common.Time;
   using Common.Units;

   /// <summary>
   /// Represents the system preferences.
   /// </summary>
   public class Preferences
   {
      // User unit of measures.
      private readonly LengthUnit DefaultDistanceUoM;
      /// <summary>
      /// DefaultDistanceUoM has no initializer, so the default distance unit is the type's default
      /// value; the same holds for the waypoint and elevation defaults below.
      /// </summary>
      private LengthUnit distanceUoM;

      private readonly LengthUnit DefaultWaypointDistanceUoM;
      private LengthUnit waypointDistanceUoM;

      private readonly LengthUnit DefaultDisplayElevationUoM;
      private LengthUnit displayElevationUoM;

      /// <summary>
      /// Read from SpeedPreferences when this instance is constructed, so it is the shared default
      /// speed unit rather than the current display choice.
      /// </summary>
      private readonly SpeedUnit DefaultSpeedUoM = SpeedPreferences.DefaultDisplaySpeedUoM;
      private SpeedUnit speedUoM;

      /// <summary>
      /// Has no matching Default field; both constructors use SpeedUnit.MetersPerSecond directly as
      /// its starting and fallback value.
      /// </summary>
      private SpeedUnit soundVelocityUoM;

      // User unit of measure formats.
      private readonly string DefaultDistanceFormat = "#,##0.000 u";
      /// <summary>
      /// In "#,##0.000 u" the u is the character the DistanceFormat setter removes to derive the
      /// value-only format, so the full format and the value format are kept in step from this one
      /// string.
      /// </summary>
      private string distanceFormat;

      private readonly string DefaultWaypointDistanceFormat = "#,##0.000 u";
      private string waypointDistanceFormat;

      private readonly string DefaultElevationFormat = "#,##0.000 u";
      private string elevationFormat;

      private readonly string DefaultSpeedFormat = SpeedPreferences.DefaultDisplaySpeedFormat;
      private string speedFormat;

      /// <summary>
      /// Used only as the XML fallback; the parameterless constructor takes
      /// Angle.DefaultDisplayFormat instead, so the two paths can start from different angle
      /// formats.
      /// </summary>
      private readonly string DefaultAngleFormat = "d.ddd°";
      private string angleFormat;

      private readonly string DefaultGeodeticCoordinateFormat = "i d° mm.mmmm'";
      private string geodeticCoordinateFormat;

      /// <summary>
      /// The three date and time defaults come from DateTimePreferences, and their setters write
      /// back into the same class.
      /// </summary>
      private readonly string DefaultTimeDisplayFormat = DateTimePreferences.DefaultTimeDisplayFormat;
      private string timeDisplayFormat;

      private readonly string DefaultDateDisplayFormat = DateTimePreferences.DefaultDateDisplayFormat;
      private string dateDisplayFormat;

      private readonly DateTimeKind DefaultDateTimeKindDisplay = DateTimePreferences.DefaultDateTimeKindDisplay;
      private DateTimeKind dateTimeKindDisplay;

      /// <summary>
      /// Mutable static with no initializer; assigning it before a Preferences is built changes the
      /// entry format every later instance starts with and falls back to.
      /// </summary>
      public static CoordinateEntryFormat DefaultDefaultCoordinateEntryFormat;
      private CoordinateEntryFormat defaultCoordinateEntryFormat;

      /// <summary>
      /// Reads ForcePreferences.DisplayForceUoM, which the ForceUoM setter writes, so the default
      /// is whatever force unit was current when this instance was created.
      /// </summary>
      private readonly ForceUnit DefaultForceUoM = Common.Units.ForcePreferences.DisplayForceUoM;
      private ForceUnit forceUoM;

      /// <summary>
      /// Like the acceleration and angular velocity fields below, has no Default field; its
      /// starting value is read from the shared display setting at construction.
      /// </summary>
      private TorqueUnit torqueUnit;

      /// <summary>
      /// Neither this default nor DefaultGravityEquation has an initializer, so both are the type's
      /// default value.
      /// </summary>
      private readonly PressureToDepthMethod DefaultPressureToDepthMethod;
      private PressureToDepthMethod pressureToDepthMethod;

      /// <summary>
      /// The parameterless constructor never assigns gravityEquation, so it keeps the type's
      /// default value, which equals DefaultGravityEquation.
      /// </summary>
      private readonly GravityEquation DefaultGravityEquation;
      private GravityEquation gravityEquation;

      private readonly bool DefaultApplyAtmosphericPressure = true;
      private bool applyAtmosphericPressure;

      private readonly PressureUnit DefaultPressureUoM = PressurePreferences.DefaultDisplayPressureUoM;
      private readonly string DefaultPressureFormat = PressurePreferences.DefaultDisplayPressureFormat;
      private PressureUnit pressureUoM;
      private string pressureFormat;

      private readonly DensityUnit DefaultDensityUoM = DensityPreferences.DefaultDisplayDensityUoM;
      private readonly string DefaultDensityFormat = DensityPreferences.DefaultDisplayDensityFormat;
      private DensityUnit densityUoM;
      private string densityFormat;

      private LinearAccelerationUnit linearAccelerationUoM;
      private string linearAccelerationFormat;

      private AngularVelocityUnit angularVelocityUoM;
      private string angularVelocityFormat;

      private AngularAccelerationUnit angularAccelerationUoM;
      private string angularAccelerationFormat;

      private readonly TemperatureUnit DefaultTemperatureUnit = TemperaturePreferences.DefaultDisplayTemperatureUoM;
      private readonly string DefaultTemperatureFormat = TemperaturePreferences.DefaultDisplayTemperatureFormat;
      private TemperatureUnit temperatureUoM;
      private string temperatureFormat;

      private readonly ConductivityUnit DefaultConductivityUnit = ConductivityPreferences.DefaultDisplayConductivityUoM;
      private readonly string DefaultConductivityFormat = ConductivityPreferences.DefaultDisplayConductivityFormat;
      private ConductivityUnit conductivityUoM;
      private string conductivityFormat;

      /// <summary>
      /// Builds the default preference set; since most assignments go through the properties,
      /// constructing an instance also overwrites the shared display settings with these defaults.
      /// </summary>
      public Preferences()
      {
         // Assigned via the property, not the field, so the setter also copies the unit into the
         // static Length settings.
         this.DistanceUoM = this.DefaultDistanceUoM;
         this.WaypointDistanceUoM = this.DefaultWaypointDistanceUoM;
         this.DisplayElevationUoM = this.DefaultDisplayElevationUoM;

         this.SpeedUoM = this.DefaultSpeedUoM;
         this.SoundVelocityUoM = SpeedUnit.MetersPerSecond;

         // The format setters strip u and U to also publish value-only formats, so these must be
         // non-null strings.
         this.DistanceFormat = this.DefaultDistanceFormat;
         this.WaypointDistanceFormat = this.DefaultWaypointDistanceFormat;
         this.ElevationFormat = this.DefaultElevationFormat;
         // speedFormat starts null, so this first assignment passes the setter's change check and
         // is published, unless the default itself is null.
         this.SpeedFormat = this.DefaultSpeedFormat;
         // Angle.DefaultDisplayFormat is also written by the AngleFormat setter, so a new instance
         // inherits the angle format left by the last instance rather than DefaultAngleFormat.
         this.AngleFormat = Angle.DefaultDisplayFormat;
         this.GeodeticCoordinateFormat = this.DefaultGeodeticCoordinateFormat;
         this.DefaultCoordinateEntryFormat = DefaultDefaultCoordinateEntryFormat;

         this.TimeDisplayFormat = this.DefaultTimeDisplayFormat;
         this.DateDisplayFormat = this.DefaultDateDisplayFormat;
         this.DateTimeKindDisplay = this.DefaultDateTimeKindDisplay;

         this.ForceUoM = this.DefaultForceUoM;

         // Writes the field directly, skipping the setter; the value was just read from
         // TorquePreferences, so there is nothing new to publish.
         this.torqueUnit = Common.Units.TorquePreferences.DisplayTorqueUnit;

         // These two settings are only stored on this instance; no shared setting receives them.
         this.PressureToDepthMethod = this.DefaultPressureToDepthMethod;
         this.ApplyAtmosphericPressure = this.DefaultApplyAtmosphericPressure;

         this.PressureUoM = this.DefaultPressureUoM;
         this.PressureFormat = this.DefaultPressureFormat;

         this.DensityUoM = this.DefaultDensityUoM;
         this.DensityFormat = this.DefaultDensityFormat;

         // The acceleration and angular velocity fields are seeded from the current static display
         // settings and written directly, so the shared values stay as they were.
         this.linearAccelerationUoM = LinearAcceleration.DisplayUoM;
         this.linearAccelerationFormat = LinearAcceleration.DisplayFormat;

         this.angularVelocityUoM = AngularVelocity.DisplayUoM;
         this.angularVelocityFormat = AngularVelocity.DisplayFormat;

         this.angularAccelerationUoM = AngularAcceleration.DisplayUoM;
         this.angularAccelerationFormat = AngularAcceleration.DisplayFormat;

         this.TemperatureUoM = this.DefaultTemperatureUnit;
         this.TemperatureFormat = this.DefaultTemperatureFormat;

         this.ConductivityUoM = this.DefaultConductivityUnit;
         this.ConductivityFormat = this.DefaultConductivityFormat;
      }

      /// <summary>
      /// Loads preferences saved by ToXElement; : this() runs first so every property already holds
      /// a default before any element is read.
      /// </summary>
      internal Preferences(XElement element)
         : this()
      {
         // A null element yields an instance identical to the parameterless constructor's,
         // defaults published.
         if (element == null)
         {
            return;
         }

         // Integer codes for the three length units are read first; the explicit int? conversion
         // gives null when the element is absent and throws if its text is not an integer.
         int? element_DistanceUoMCode = (int?)element.Element("DistanceUoMCode");
         int? element_WaypointDistanceUoMCode = (int?)element.Element("WaypointDistanceUoMCode");
         int? element_DisplayElevationUoMCode = (int?)element.Element("DisplayElevationUoMCode");

         // A present deprecated code is applied after the named element, so when a file has both,
         // e.g. DistanceUoM and DistanceUoMCode, the code wins.
         this.DistanceUoM = element.GetElementValue("DistanceUoM", this.DistanceUoM);
         if (element_DistanceUoMCode != null)  // deprecated
         {
            // The stored integer is cast to LengthUoMCode and then converted to a LengthUnit
            // before it goes through the setter.
            this.DistanceUoM = ((LengthUoMCode)element_DistanceUoMCode.Value).ToLengthUnit();
         }

         this.WaypointDistanceUoM = element.GetElementValue("WaypointDistanceUoM", this.WaypointDistanceUoM);
         if (element_WaypointDistanceUoMCode != null)  // deprecated
         {
            this.WaypointDistanceUoM = ((LengthUoMCode)element_WaypointDistanceUoMCode.Value).ToLengthUnit();
         }

         this.DisplayElevationUoM = element.GetElementValue("DisplayElevationUoM", this.DisplayElevationUoM);
         if (element_DisplayElevationUoMCode != null)  // deprecated
         {
            this.DisplayElevationUoM = ((LengthUoMCode)element_DisplayElevationUoMCode.Value).ToLengthUnit();
         }

         // From here most fallbacks use the Default* fields; after this() they equal the current
         // values, so a missing element leaves the setting unchanged.
         this.SpeedUoM = element.GetElementValue("SpeedUoM", this.DefaultSpeedUoM);
         this.SoundVelocityUoM = element.GetElementValue("SoundVelocityUoM", SpeedUnit.MetersPerSecond);

         this.DistanceFormat = element.GetElementValue("DistanceFormat", this.DefaultDistanceFormat);
         // Falls back to the current value rather than the Default field, which after this() is
         // the same string.
         this.WaypointDistanceFormat = element.GetElementValue("WaypointDistanceFormat", this.WaypointDistanceFormat);
         this.ElevationFormat = element.GetElementValue("ElevationFormat", this.DefaultElevationFormat);
         this.SpeedFormat = element.GetElementValue("SpeedFormat", this.DefaultSpeedFormat);
         // Falls back to DefaultAngleFormat, not to the value this() read from Angle, so a file
         // without AngleFormat resets the angle format to "d.ddd°".
         this.AngleFormat = element.GetElementValue("AngleFormat", this.DefaultAngleFormat);
         this.GeodeticCoordinateFormat = element.GetElementValue("GeodeticCoordinateFormat", this.DefaultGeodeticCoordinateFormat);
         // Falls back to the static default-default, so changing that static before loading
         // affects files lacking this element.
         this.DefaultCoordinateEntryFormat = element.GetElementValue("DefaultCoordinateEntryFormat", DefaultDefaultCoordinateEntryFormat);

         this.TimeDisplayFormat = element.GetElementValue("TimeDisplayFormat", this.DefaultTimeDisplayFormat);
         this.DateDisplayFormat = element.GetElementValue("DateDisplayFormat", this.DefaultDateDisplayFormat);
         this.DateTimeKindDisplay = element.GetElementValue("DateTimeKindDisplay", this.DefaultDateTimeKindDisplay);

         this.ForceUoM = element.GetElementValue("ForceUoM", this.DefaultForceUoM);

         // Falls back to the value this() read from TorquePreferences, so a missing element keeps
         // the current shared torque unit.
         this.TorqueUnit = element.GetElementValue("TorqueUnit", this.torqueUnit);

         this.PressureToDepthMethod = element.GetElementValue("PressureToDepthMethod", this.DefaultPressureToDepthMethod);
         this.ApplyAtmosphericPressure = element.GetElementValue("ApplyAtmosphericPressure", this.DefaultApplyAtmosphericPressure);

         this.PressureUoM = element.GetElementValue("PressureUoM", this.DefaultPressureUoM);
         this.PressureFormat = element.GetElementValue("PressureFormat", this.DefaultPressureFormat);

         this.DensityUoM = element.GetElementValue("DensityUoM", this.DefaultDensityUoM);
         this.DensityFormat = element.GetElementValue("DensityFormat", this.DefaultDensityFormat);

         // These six fall back to the values seeded from the static display settings, so missing
         // elements leave those settings as they were.
         this.LinearAccelerationUoM = element.GetElementValue("LinearAccelerationUoM", this.linearAccelerationUoM);
         this.LinearAccelerationFormat = element.GetElementValue("LinearAccelerationFormat", this.linearAccelerationFormat);

         this.AngularVelocityUoM = element.GetElementValue("AngularVelocityUoM", this.angularVelocityUoM);
         this.AngularVelocityFormat = element.GetElementValue("AngularVelocityFormat", this.angularVelocityFormat);

         this.AngularAccelerationUoM = element.GetElementValue("AngularAccelerationUoM", this.angularAccelerationUoM);
         this.AngularAccelerationFormat = element.GetElementValue("AngularAccelerationFormat", this.angularAccelerationFormat);

         // The only place GravityEquation is assigned during construction; like
         // PressureToDepthMethod it is kept on this instance only.
         this.GravityEquation = element.GetElementValue("GravityEquation", this.DefaultGravityEquation);

         this.TemperatureUoM = element.GetElementValue("TemperatureUoM", this.DefaultTemperatureUnit);
         this.TemperatureFormat = element.GetElementValue("TemperatureFormat", this.DefaultTemperatureFormat);

         this.ConductivityUoM = element.GetElementValue("ConductivityUoM", this.DefaultConductivityUnit);
         this.ConductivityFormat = element.GetElementValue("ConductivityFormat", this.DefaultConductivityFormat);
      }

      #region Public Properties.

      /// <summary>
      /// Gets or sets the length/distance unit of measure.
      /// </summary>
      public LengthUnit DistanceUoM
      {
         get
         {
            return this.distanceUoM;
         }

         set
         {
            this.distanceUoM = value;
            // Publishing here is what makes the choice take effect for Length formatting
            // everywhere, not just on this object.
            Length.DistanceUnitOfMeasureCode = this.distanceUoM;
         }
      }

      /// <summary>
      /// Same pattern as DistanceUoM: store, then copy to the shared waypoint distance unit on
      /// Length.
      /// </summary>
      public LengthUnit WaypointDistanceUoM
      {
         get
         {
            return this.waypointDistanceUoM;
         }

         set
         {
            this.waypointDistanceUoM = value;
            Length.WaypointDistanceUnitOfMeasureCode = this.waypointDistanceUoM;
         }
      }

      /// <summary>
      /// Gets or sets the display elevation unit of measure.
      /// </summary>
      public LengthUnit DisplayElevationUoM
      {
         get
         {
            return this.displayElevationUoM;
         }

         set
         {
            this.displayElevationUoM = value;
            // Publishes to Length, so the elevation unit is shared state as well.
            Length.DisplayElevationUnitOfMeasureCode = this.displayElevationUoM;
         }
      }

      /// <summary>
      /// Gets or sets the speed (e.g., velocity) unit of measure for displaying to the user.
      /// </summary>
      public SpeedUnit SpeedUoM
      {
         get
         {
            return this.speedUoM;
         }

         set
         {
            this.speedUoM = value;
            // Every assignment publishes, even one that repeats the current unit.
            SpeedPreferences.DisplaySpeedUoM = this.speedUoM;
         }
      }

      /// <summary>
      /// Gets or sets the speed unit of measure specifically for displaying sound velocity.
      /// </summary>
      public SpeedUnit SoundVelocityUoM
      {
         get
         {
            return this.soundVelocityUoM;
         }

         set
         {
            this.soundVelocityUoM = value;
            // Kept apart from SpeedUoM, so sound velocity can be shown in a different unit from
            // other speeds.
            SpeedPreferences.DisplaySoundVelocityUoM = this.soundVelocityUoM;
         }
      }

      /// <summary>
      /// Gets or sets the length/distance display format.
      /// </summary>
      public string DistanceFormat
      {
         get
         {
            return this.distanceFormat;
         }

         internal set
         {
            this.distanceFormat = value;
            Length.DisplayDistanceFormat = this.distanceFormat;
            // Derives a number-only format by turning every u or U into a space and removing
            // whitespace, e.g. "#,##0.000 u" becomes "#,##0.000 " and then "#,##0.000"; any u or U
            // elsewhere in the string is removed too.
            Length.DisplayDistanceValueFormat = this.distanceFormat.Replace('U', ' ').Replace('u', ' ').RemoveWhitespace();
         }
      }

      public string WaypointDistanceFormat
      {
         get
         {
            return this.waypointDistanceFormat;
         }

         internal set
         {
            this.waypointDistanceFormat = value;
            Length.DisplayWaypointDistanceFormat = this.waypointDistanceFormat;
            // Same derivation as DistanceFormat, published to the waypoint fields on Length.
            Length.DisplayWaypointDistanceValueFormat = this.waypointDistanceFormat.Replace('U', ' ').Replace('u', ' ').RemoveWhitespace();
         }
      }

      /// <summary>
      /// Gets or sets the display format for elevation.
      /// </summary>
      public string ElevationFormat
      {
         get
         {
            return this.elevationFormat;
         }

         internal set
         {
            this.elevationFormat = value;
            Length.DisplayElevationFormat = this.elevationFormat;
            // Same derivation, published to the elevation fields on Length.
            Length.DisplayElevationValueFormat = this.elevationFormat.Replace('U', ' ').Replace('u', ' ').RemoveWhitespace();
         }
      }

      /// <summary>
      /// Gets or sets the speed (e.g., velocity) display format.
      /// </summary>
      public string SpeedFormat
      {
         get
         {
            return this.speedFormat;
         }

         internal set
         {
            // Publishes only on change, so assigning the string already stored does not rewrite
            // SpeedPreferences.DisplaySpeedFormat even if that static was altered elsewhere.
            if (value != this.speedFormat)
            {
               this.speedFormat = value;
               SpeedPreferences.DisplaySpeedFormat = this.speedFormat;
            }
         }
      }

      /// <summary>
      /// Gets or sets the angle display format.
      /// </summary>
      public string AngleFormat
      {
         get
         {
            return this.angleFormat;
         }

         internal set
         {
            this.angleFormat = value;
            // Writing DefaultDisplayFormat as well as DisplayFormat means the next parameterless
            // constructor starts from this format.
            Angle.DefaultDisplayFormat = this.angleFormat;
            Angle.DisplayFormat = this.angleFormat;
         }
      }

      /// <summary>
      /// Gets or sets the display format for geodetic coordinates.
      /// </summary>
      public string GeodeticCoordinateFormat
      {
         get
         {
            return this.geodeticCoordinateFormat;
         }

         internal set
         {
            this.geodeticCoordinateFormat = value;
            // Latitude and Longitude share this one format string.
            Latitude.DefaultDisplayFormat = this.geodeticCoordinateFormat;
            Longitude.DefaultDisplayFormat = this.geodeticCoordinateFormat;
         }
      }

      /// <summary>
      /// Gets or sets the time display format.
      /// </summary>
      public string TimeDisplayFormat
      {
         get
         {
            return this.timeDisplayFormat;
         }

         // Unlike most format setters this one is public, so code outside the assembly can change
         // it, and the shared date-time setting, directly.
         set
         {
            this.timeDisplayFormat = value;
            DateTimePreferences.DisplayTimeFormat = this.timeDisplayFormat;
         }
      }

      /// <summary>
      /// Gets or sets the date display format.
      /// </summary>
      public string DateDisplayFormat
      {
         get
         {
            return this.dateDisplayFormat;
         }

         set
         {
            this.dateDisplayFormat = value;
            DateTimePreferences.DisplayDateFormat = this.dateDisplayFormat;
         }
      }

      /// <summary>
      /// Gets or sets the DateTimeKind to use when displaying a date and\or time.
      /// </summary>
      public DateTimeKind DateTimeKindDisplay
      {
         get
         {
            return this.dateTimeKindDisplay;
         }

         set
         {
            this.dateTimeKindDisplay = value;
            // Shared with DateTimePreferences, so the kind applies to all date and time display.
            DateTimePreferences.DateTimeKindDisplay = this.dateTimeKindDisplay;
         }
      }

      /// <summary>
      /// Gets or sets the default coordinate entry format.
      /// </summary>
      public CoordinateEntryFormat DefaultCoordinateEntryFormat
      {
         get
         {
            return this.defaultCoordinateEntryFormat;
         }

         internal set
         {
            this.defaultCoordinateEntryFormat = value;
            // Publishes the raw value, which is the same as the stored field.
            CoordinatePreferences.DefaultCoordinateEntryFormat = value;
         }
      }

      /// <summary>
      /// Gets or sets the force unit of measure.
      /// </summary>
      public ForceUnit ForceUoM
      {
         get
         {
            return this.forceUoM;
         }

         set
         {
            this.forceUoM = value;
            ForcePreferences.DisplayForceUoM = this.forceUoM;
         }
      }

      public TorqueUnit TorqueUnit
      {
         get
         {
            return this.torqueUnit;
         }

         set
         {
            this.torqueUnit = value;
            // Publishes to TorquePreferences, which the parameterless constructor also reads for
            // its starting value.
            TorquePreferences.DisplayTorqueUnit = this.torqueUnit;
         }
      }

      /// <summary>
      /// Gets or sets the pressure to depth method.
      /// </summary>
      public PressureToDepthMethod PressureToDepthMethod
      {
         get
         {
            return this.pressureToDepthMethod;
         }

         set
         {
            // Plain storage: no shared setting is updated, so other code sees this only through
            // this instance.
            this.pressureToDepthMethod = value;
         }
      }

      /// <summary>
      /// Gets or sets the gravity equation.
      /// </summary>
      public GravityEquation GravityEquation
      {
         get
         {
            return this.gravityEquation;
         }

         set
         {
            // Plain storage like PressureToDepthMethod.
            this.gravityEquation = value;
         }
      }

      /// <summary>
      /// Gets or sets a value indicating whether atmospheric pressure is applied.
      /// </summary>
      /// <value>
      /// True if atmo pressure is applied.
      /// </value>
      public bool ApplyAtmosphericPressure
      {
         get
         {
            return this.applyAtmosphericPressure;
         }

         set
         {
            // Plain storage; the parameterless constructor and the XML fallback both start it at
            // true.
            this.applyAtmosphericPressure = value;
         }
      }

      public PressureUnit PressureUoM
      {
         get
         {
            return this.pressureUoM;
         }

         set
         {
            this.pressureUoM = value;
            // Publishes every assignment, with no change check.
            PressurePreferences.DisplayPressureUoM = this.pressureUoM;
         }
      }

      public string PressureFormat
      {
         get
         {
            return this.pressureFormat;
         }

         internal set
         {
            // Change check as in SpeedFormat; a repeated string is not republished.
            if (value != this.pressureFormat)
            {
               this.pressureFormat = value;
               PressurePreferences.DisplayPressureFormat = this.pressureFormat;
            }
         }
      }

      /// <summary>
      /// Gets or sets the Density unit of display measure.
      /// </summary>
      public DensityUnit DensityUoM
      {
         get
         {
            return this.densityUoM;
         }

         set
         {
            this.densityUoM = value;
            // Publishes every assignment to DensityPreferences.
            DensityPreferences.DisplayDensityUoM = this.densityUoM;
         }
      }

      /// <summary>
      /// Gets or sets the Density unit of display format string.
      /// </summary>
      public string DensityFormat
      {
         get
         {
            return this.densityFormat;
         }

         internal set
         {
            // Change check as in SpeedFormat; the first assignment from null is always published
            // unless the string is null.
            if (value != this.densityFormat)
            {
               this.densityFormat = value;
               DensityPreferences.DisplayDensityFormat = this.densityFormat;
            }
         }
      }

      /// <summary>
      /// Gets or sets the LinearAcceleration display unit.
      /// </summary>
      public LinearAccelerationUnit LinearAccelerationUoM
      {
         get
         {
            return this.linearAccelerationUoM;
         }

         set
         {
            this.linearAccelerationUoM = value;
            // The XML constructor assigns through this setter, so loading publishes the stored
            // unit.
            LinearAcceleration.DisplayUoM = this.linearAccelerationUoM;
         }
      }

      /// <summary>
      /// Gets or sets the LinearAcceleration display format.
      /// </summary>
      public string LinearAccelerationFormat
      {
         get
         {
            return this.linearAccelerationFormat;
         }

         internal set
         {
            // The parameterless constructor writes the field directly, so this setter is first
            // used by the XML constructor.
            if (value != this.linearAccelerationFormat)
            {
               this.linearAccelerationFormat = value;
               LinearAcceleration.DisplayFormat = this.linearAccelerationFormat;
            }
         }
      }

      /// <summary>
      /// Gets or sets the AngularVelocity display unit.
      /// </summary>
      public AngularVelocityUnit AngularVelocityUoM
      {
         get
         {
            return this.angularVelocityUoM;
         }

         set
         {
            this.angularVelocityUoM = value;
            AngularVelocity.DisplayUoM = this.angularVelocityUoM;
         }
      }

      /// <summary>
      /// Gets or sets the AngularVelocity display format.
      /// </summary>
      public string AngularVelocityFormat
      {
         get
         {
            return this.angularVelocityFormat;
         }

         internal set
         {
            if (value != this.angularVelocityFormat)
            {
               this.angularVelocityFormat = value;
               // Only publishes when the string differs from the stored one.
               AngularVelocity.DisplayFormat = this.angularVelocityFormat;
            }
         }
      }

      /// <summary>
      /// Gets or sets the AngularAcceleration display unit.
      /// </summary>
      public AngularAccelerationUnit AngularAccelerationUoM
      {
         get
         {
            return this.angularAccelerationUoM;
         }

         set
         {
            this.angularAccelerationUoM = value;
            // Publishes every assignment to AngularAcceleration.
            AngularAcceleration.DisplayUoM = this.angularAccelerationUoM;
         }
      }

      /// <summary>
      /// Gets or sets the AngularAcceleration display format.
      /// </summary>
      public string AngularAccelerationFormat
      {
         get
         {
            return this.angularAccelerationFormat;
         }

         internal set
         {
            if (value != this.angularAccelerationFormat)
            {
               this.angularAccelerationFormat = value;
               // Only publishes when the string differs from the stored one.
               AngularAcceleration.DisplayFormat = this.angularAccelerationFormat;
            }
         }
      }


      /// <summary>
      /// Gets or sets the Temperature unit of display measure.
      /// </summary>
      public TemperatureUnit TemperatureUoM
      {
         get
         {
            return this.temperatureUoM;
         }

         set
         {
            this.temperatureUoM = value;
            // Publishes every assignment to TemperaturePreferences.
            TemperaturePreferences.DisplayTemperatureUoM = this.temperatureUoM;
         }
      }

      /// <summary>
      /// Gets or sets the Temperature unit of display format string.
      /// </summary>
      public string TemperatureFormat
      {
         get
         {
            return this.temperatureFormat;
         }

         internal set
         {
            // Change check as in the other format setters.
            if (value != this.temperatureFormat)
            {
               this.temperatureFormat = value;
               TemperaturePreferences.DisplayTemperatureFormat = this.temperatureFormat;
            }
         }
      }


      /// <summary>
      /// Gets or sets the Conductivity unit of display measure.
      /// </summary>
      public ConductivityUnit ConductivityUoM
      {
         get
         {
            return this.conductivityUoM;
         }

         set
         {
            this.conductivityUoM = value;
            // Publishes every assignment to ConductivityPreferences.
            ConductivityPreferences.DisplayConductivityUoM = this.conductivityUoM;
         }
      }

      /// <summary>
      /// Gets or sets the Conductivity unit of display format string.
      /// </summary>
      public string ConductivityFormat
      {
         get
         {
            return this.conductivityFormat;
         }

         internal set
         {
            // Change check as in the other format setters.
            if (value != this.conductivityFormat)
            {
               this.conductivityFormat = value;
               ConductivityPreferences.DisplayConductivityFormat = this.conductivityFormat;
            }
         }
      }

      #endregion

      /// <summary>
      /// Notifies listeners of changes to the system preferences.
      /// </summary>
      public void NotifyChanged()
      {
         // Copying the delegate to a local means an unsubscribe between the null check and the
         // call cannot leave a null handler to invoke.
         EventHandler handler = this.Changed;
         if (handler != null)
         {
            // Setters never call this, so a caller must invoke NotifyChanged once after changing
            // preferences for listeners to hear of it.
            try
            {
               // Any exception from a handler is swallowed; as with any multicast delegate,
               // handlers after the one that threw are not called.
               handler(this, EventArgs.Empty);
            }
            catch
            {
            }
         }
      }

      /// <summary>
      /// Occurs when any of the system preferences have been changed.
      /// </summary>
      public event EventHandler Changed;

      /// <summary>
      /// Writes only the current element names, never the deprecated integer codes, so saving a
      /// file that used codes stores named values instead.
      /// </summary>
      internal XElement ToXElement(XName name)
      {
         // Every element written here has a matching read in the XML constructor; the reader looks
         // elements up by name, so their order here does not matter.
         return new XElement(name
            , new XElement("DistanceUoM", this.DistanceUoM)
            , new XElement("WaypointDistanceUoM", this.WaypointDistanceUoM)
            , new XElement("DisplayElevationUoM", this.DisplayElevationUoM)
            , new XElement("SpeedUoM", this.SpeedUoM)
            , new XElement("SoundVelocityUoM", this.SoundVelocityUoM)
            , new XElement("DistanceFormat", this.DistanceFormat)
            , new XElement("WaypointDistanceFormat", this.WaypointDistanceFormat)
            , new XElement("ElevationFormat", this.ElevationFormat)
            , new XElement("SpeedFormat", this.SpeedFormat)
            , new XElement("AngleFormat", this.AngleFormat)
            , new XElement("GeodeticCoordinateFormat", this.GeodeticCoordinateFormat)
            , new XElement("DefaultCoordinateEntryFormat", this.DefaultCoordinateEntryFormat)

            , new XElement("TimeDisplayFormat", this.TimeDisplayFormat)
            , new XElement("DateDisplayFormat", this.DateDisplayFormat)
            , new XElement("DateTimeKindDisplay", this.DateTimeKindDisplay)

            , new XElement("ForceUoM", this.ForceUoM)

            , new XElement("TorqueUnit", this.TorqueUnit)

            , new XElement("PressureToDepthMethod", this.PressureToDepthMethod)
            , new XElement("ApplyAtmosphericPressure", this.ApplyAtmosphericPressure)

            , new XElement("PressureUoM", this.PressureUoM)
            , new XElement("PressureFormat", this.PressureFormat)

            , new XElement("DensityUoM", this.DensityUoM)
            , new XElement("DensityFormat", this.DensityFormat)

            , new XElement("LinearAccelerationUoM", this.LinearAccelerationUoM)
            , new XElement("LinearAccelerationFormat", this.LinearAccelerationFormat)

            , new XElement("AngularVelocityUoM", this.AngularVelocityUoM)
            , new XElement("AngularVelocityFormat", this.AngularVelocityFormat)

            , new XElement("AngularAccelerationUoM", this.AngularAccelerationUoM)
            , new XElement("AngularAccelerationFormat", this.AngularAccelerationFormat)

            , new XElement("GravityEquation", this.GravityEquation)

            , new XElement("TemperatureUoM", this.TemperatureUoM)
            , new XElement("TemperatureFormat", this.TemperatureFormat)

            , new XElement("ConductivityUoM", this.ConductivityUoM)
            , new XElement("ConductivityFormat", this.ConductivityFormat));
      }
   }
}
