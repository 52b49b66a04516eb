/*
 * Presents one MhiNavGpsDataSentence as a set of read-only string properties for a component-model
 * property view. The constructor passes the sentence and a HexDataToStringConverterStrategy to
 * DataSentenceViewModel, and later sentences arrive through Update, which stores only ones of the
 * MHI type. Each displayed property reads through MhiDataSentence, which casts the stored
 * DataSentence, and formats one field on every read, either with ToString or with a display-string
 * extension from the imported helper namespaces. The Category, DisplayName and Description
 * attributes decide how values are grouped, labelled and explained, while Browsable(false) keeps
 * the typed sentence and Name out of the list. Nothing is cached, so a value read after Update
 * comes from the newly stored sentence.
 */
using System.ComponentModel;
using ElleVo.Common.Helpers;
using ElleVo.Common.Time;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.IO.Gnss.MHI.ViewModels
{
  /// <summary>
  /// Labels the view model type as a whole when the component model describes it; Name below
  /// returns the same text from its own separate literal.
  /// </summary>
  [DisplayName("MHI Nav GPS")]
  class MhiDataSentenceViewModel : DataSentenceViewModel
  {
    /// <summary>
    /// Accepts only the MHI sentence type, so right after construction the cast in MhiDataSentence
    /// succeeds; each instance hands the base class its own new HexDataToStringConverterStrategy
    /// object.
    /// </summary>
    public MhiDataSentenceViewModel(MhiNavGpsDataSentence dataSentence)
      : base(dataSentence, new HexDataToStringConverterStrategy())
    {
    }

    /// <summary>
    /// Hidden from the property list so the grid does not show the sentence object itself; it is
    /// the typed access path used by every displayed getter below.
    /// </summary>
    [Browsable(false)]
    public MhiNavGpsDataSentence MhiDataSentence
    {
      // The as cast yields null rather than throwing when DataSentence is null or holds another
      // sentence type; every getter below dereferences this result, so each relies on the stored
      // sentence being an MhiNavGpsDataSentence.
      get { return DataSentence as MhiNavGpsDataSentence; }
    }

    /// <summary>
    /// Replaces the stored sentence only when the new one is of the MHI type; any other
    /// DataSentence, and null, fails the is test and is dropped without an error, leaving the
    /// previous sentence in place. For example, passing some other sentence subtype after an MHI
    /// one keeps the grid showing the earlier MHI values.
    /// </summary>
    public override void Update(DataSentence value)
    {
      if (value is MhiNavGpsDataSentence)
        DataSentence = value;
    }

    /// <summary>
    /// Hidden from the list; the returned text matches the class's DisplayName attribute, but the
    /// two are separate literals, so changing one does not change the other.
    /// </summary>
    [Browsable(false)]
    public override string Name
    {
      get { return @"MHI Nav GPS"; }
    }


    /// <summary>
    /// Status fields are shown through plain ToString; if the value is an enum that yields the
    /// member name, so the grid text follows the names in the sentence's types rather than the
    /// letters quoted in the descriptions.
    /// </summary>
    [Category("Status")]
    [DisplayName("Mode")]
    [Description(@"Mode: Options, Normal (4E), Test (84)")]
    public string Mode { get { return MhiDataSentence.Mode.ToString(); } }

    [Category(@"Time")]
    [DisplayName(@"Time")]
    [Description(@"Options, Precise Clock (P), CpuClock (L)")]
    public string TimeStatus { get { return MhiDataSentence.TimeStatus.ToString(); } }

    [Category(@"Time")]
    [DisplayName(@"Time Coordination")]
    [Description(@"Options, Adjustment (U), Unescecution (C)")]
    public string TimeCoordinationStatus { get { return MhiDataSentence.TimeCoordinationStatus.ToString(); } }

    [Category(@"Time")]
    [DisplayName(@"Time Setting")]
    [Description(@"Options, G: Gps base, C: CPU Base, M Manual Settings Base")]
    public string TimeSettingStatus { get { return MhiDataSentence.TimeSettingStatus.ToString(); } }

    /// <summary>
    /// The UTC and Local rows both go through ToDataTimeString and differ only in which of the
    /// sentence's two time values they read; no time zone conversion is done in this class.
    /// </summary>
    [Category(@"Time")]
    [DisplayName(@"UTC")]
    [Description(@"Sentence time in UTC")]
    public string SentenceUtcTime { get { return MhiDataSentence.SentenceUtcTime.ToDataTimeString(); } }

    [Category(@"Time")]
    [DisplayName(@"Local")]
    [Description(@"Sentence time in Local")]
    public string SentenceLocalTime { get { return MhiDataSentence.SentenceLocalTime.ToDataTimeString(); } }

    /// <summary>
    /// The F3 format always prints three decimal places, using the current culture's decimal
    /// separator; a value of 3600 is shown as 3600.000.
    /// </summary>
    [Category(@"Time")]
    [DisplayName(@"Time of Position Data")]
    [Description(@"UTC time in ms (0-86399)x1000")]
    public string TimeOfPositionStata { get { return MhiDataSentence.TimeOfPositionStata.ToString("F3"); } }

    /// <summary>
    /// No getter checks its matching status field, so a position, heading or speed is still
    /// formatted and shown when the status next to it reads Invalid.
    /// </summary>
    [Category(@"Location")]
    [DisplayName(@"Position Status")]
    [Description(@"Options, GPS, Estimated,Invalid, Gyro, Dead Reckoning")]
    public string PositionDataStatus { get { return MhiDataSentence.PositionDataStatus.ToString(); } }

    /// <summary>
    /// Latitude, longitude and the combined Location use their own ToString, so precision and
    /// notation shown here depend entirely on those types.
    /// </summary>
    [Category(@"Location")]
    [DisplayName(@"Latitude")]
    public string LatDeg { get { return MhiDataSentence.LatDeg.ToString(); } }

    [Category(@"Location")]
    [DisplayName(@"Longitude")]
    public string LonDeg { get { return MhiDataSentence.LonDeg.ToString(); } }

    [Category(@"Location")]
    [DisplayName(@"Location")]
    public string Location { get { return MhiDataSentence.Location.ToString(); } }

    /// <summary>
    /// Uses the same F3 format as the position time above, so both timestamps appear with three
    /// decimals and can be compared side by side.
    /// </summary>
    [Category(@"Orientation")]
    [DisplayName(@"Time of Compass Data")]
    [Description(@"UTC time in ms (0-86399)x1000")]
    public string TimeOfCompassData { get { return MhiDataSentence.TimeOfCompassData.ToString("F3"); } }

    [Category(@"Orientation")]
    [DisplayName(@"Gyro Selected")]
    [Description(@"Options: Gyro1, Gyro2, Invalid")]
    public string GyroSelected { get { return MhiDataSentence.GyroSelected.ToString(); } }

    [Category(@"Orientation")]
    [DisplayName(@"Compass Data Status")]
    [Description(@"Options: Compass, Manual, Invalid")]
    public string CompassDataStatus { get { return MhiDataSentence.CompassDataStatus.ToString(); } }

    /// <summary>
    /// Heading, pitch and roll go through ToDisplayAngleString, the same formatter used for wind
    /// directions, set and steering angles, so a change to it alters all of these rows together.
    /// </summary>
    [Category(@"Orientation")]
    [DisplayName(@"Heading")]
    [Description(@"")]
    public string Heading { get { return MhiDataSentence.Heading.ToDisplayAngleString(); } }

    [Category(@"Orientation")]
    [DisplayName(@"Pitch")]
    [Description(@"")]
    public string Pitch { get { return MhiDataSentence.Pitch.ToDisplayAngleString(); } }

    [Category(@"Orientation")]
    [DisplayName(@"Roll")]
    [Description(@"")]
    public string Roll { get { return MhiDataSentence.Roll.ToDisplayAngleString(); } }


    /// <summary>
    /// Angular rates use the general ToDisplayString rather than the angle formatter, so they are
    /// not formatted like the heading, pitch and roll rows above.
    /// </summary>
    [Category(@"Angular Rates")]
    [DisplayName(@"Yaw Rate")]
    [Description(@"")]
    public string YawRate { get { return MhiDataSentence.YawRate.ToDisplayString(); } }

    [Category(@"Angular Rates")]
    [DisplayName(@"Pitch Rate")]
    [Description(@"")]
    public string PitchRate { get { return MhiDataSentence.PitchRate.ToDisplayString(); } }

    [Category(@"Angular Rates")]
    [DisplayName(@"Roll Rate")]
    [Description(@"")]
    public string RollRate { get { return MhiDataSentence.RollRate.ToDisplayString(); } }


    /// <summary>
    /// Every speed-like value, including the north, east and vertical components, all wind speeds
    /// and drift, goes through ToSpeedDisplayString, so they share one formatter.
    /// </summary>
    [Category(@"Velocity")]
    [DisplayName(@"Ship Speed")]
    [Description(@"")]
    public string ShipSpeed { get { return MhiDataSentence.ShipSpeed.ToSpeedDisplayString(); } }

    /// <summary>
    /// Several categories reuse labels such as Status, Data Status and Update Status; rows stay
    /// distinguishable because the grid groups them under their Category, while the property names
    /// themselves remain unique.
    /// </summary>
    [Category(@"Velocity")]
    [DisplayName(@"Status")]
    [Description(@"Options: GPS, Manual, Invalid, Gyro")]
    public string VelocityDataStatus { get { return MhiDataSentence.VelocityDataStatus.ToString(); } }

    [Category(@"Velocity")]
    [DisplayName(@"North")]
    [Description(@"")]
    public string NorthVelocity { get { return MhiDataSentence.NorthVelocity.ToSpeedDisplayString(); } }

    [Category(@"Velocity")]
    [DisplayName(@"East")]
    [Description(@"")]
    public string EastVelocity { get { return MhiDataSentence.EastVelocity.ToSpeedDisplayString(); } }

    [Category(@"Velocity")]
    [DisplayName(@"Vertical")]
    [Description(@"")]
    public string VerticalVelocity { get { return MhiDataSentence.VerticalVelocity.ToSpeedDisplayString(); } }

    [Category(@"Water Depth")]
    [DisplayName(@"Status")]
    [Description(@"Options: Continuous, Single, Invalid")]
    public string WaterDepthDataStatus { get { return MhiDataSentence.WaterDepthDataStatus.ToString(); } }

    [Category(@"Water Depth")]
    [DisplayName(@"Update Status")]
    [Description(@"Options: Update, Hold")]
    public string WaterDepthUpdateStatus { get { return MhiDataSentence.WaterDepthUpdateStatus.ToString(); } }

    /// <summary>
    /// Depth is formatted with the elevation formatter and is shown whatever the two water depth
    /// status rows above say.
    /// </summary>
    [Category(@"Water Depth")]
    [DisplayName(@"Water Depth")]
    public string WaterDepth { get { return MhiDataSentence.WaterDepth.ToDisplayElevationString(); } }

    [Category(@"Distance")]
    [DisplayName(@"Distance")]
    [Description(@"Options: Update, Hold")]
    public string Distance { get { return MhiDataSentence.Distance.ToDistanceString(); } }

    [Category(@"Ownship Speed")]
    [DisplayName(@"Data Status")]
    [Description(@"Options: Bottom, Manual, Dummy, Invalid")]
    public string OwnshipSpeedDataStatus { get { return MhiDataSentence.OwnshipSpeedDataStatus.ToString(); } }

    [Category(@"Ownship Speed")]
    [DisplayName(@"Update Status")]
    [Description(@"Options: Update, Hold")]
    public string OwnshipSpeedUpdateStatus { get { return MhiDataSentence.OwnshipSpeedUpdateStatus.ToString(); } }

    [Category(@"True Wind")]
    [DisplayName(@"Data Status")]
    [Description(@"Options: Right, Left, Dummy, Invalid")]
    public string TrueWindDataStatus { get { return MhiDataSentence.TrueWindDataStatus.ToString(); } }

    [Category(@"True Wind")]
    [DisplayName(@"Update Status")]
    [Description(@"Options: Update, Hold")]
    public string TrueWindUpdateStatus { get { return MhiDataSentence.TrueWindUpdateStatus.ToString(); } }

    [Category(@"Relative Wind")]
    [DisplayName(@"Data Status")]
    [Description(@"Options: Right, Left, Dummy, Invalid")]
    public string RelativeWindDataStatus { get { return MhiDataSentence.RelativeWindDataStatus.ToString(); } }

    [Category(@"Relative Wind")]
    [DisplayName(@"Update Status")]
    [Description(@"Options: Update, Hold")]
    public string RelativeWindUpdateStatus { get { return MhiDataSentence.RelativeWindUpdateStatus.ToString(); } }

    [Category(@"Relative Wind")]
    [DisplayName(@"Direction")]
    [Description(@"")]
    public string RelativeWindDirection { get { return MhiDataSentence.RelativeWindDirection.ToDisplayAngleString(); } }

    [Category(@"Relative Wind")]
    [DisplayName(@"Speed")]
    [Description(@"")]
    public string RelativeWindSpeed { get { return MhiDataSentence.RelativeWindSpeed.ToSpeedDisplayString(); } }

    /// <summary>
    /// The two-minute direction average and its clockwise and counter-clockwise peaks are each read
    /// and formatted separately; this class does no averaging and only displays values the sentence
    /// already holds.
    /// </summary>
    [Category(@"Relative Wind")]
    [DisplayName(@"Direction 2 Minute Avg")]
    [Description(@"")]
    public string TwoMinuteAverageOfWindRelativeDirection { get { return MhiDataSentence.TwoMinuteAverageOfWindRelativeDirection.ToDisplayAngleString(); } }

    [Category(@"Relative Wind")]
    [DisplayName(@"Direction 2 Minute Avg (CW Peak)")]
    [Description(@"")]
    public string TwoMinuteAverageOfWindRelativeDirectionCwPeak { get { return MhiDataSentence.TwoMinuteAverageOfWindRelativeDirectionCwPeak.ToDisplayAngleString(); } }

    [Category(@"Relative Wind")]
    [DisplayName(@"Direction 2 Minute Avg (CCW Peak)")]
    [Description(@"")]
    public string TwoMinuteAverageOfWindRelativeDirectionCCwPeak { get { return MhiDataSentence.TwoMinuteAverageOfWindRelativeDirectionCCwPeak.ToDisplayAngleString(); } }

    [Category(@"Relative Wind")]
    [DisplayName(@"Speed 2 Minute Avg")]
    [Description(@"")]
    public string TwoMinuteAverageOfWindRelativeSpeed { get { return MhiDataSentence.TwoMinuteAverageOfWindRelativeSpeed.ToSpeedDisplayString(); } }

    [Category(@"Relative Wind")]
    [DisplayName(@"Speed 2 Minute Max")]
    [Description(@"")]
    public string TwoMinuteAverageOfWindRelativeSpeedMax { get { return MhiDataSentence.TwoMinuteAverageOfWindRelativeSpeedMax.ToSpeedDisplayString(); } }

    [Category(@"Relative Wind")]
    [DisplayName(@"Speed 2 Minute Min")]
    [Description(@"")]
    public string TwoMinuteAverageOfWindRelativeSpeedMin { get { return MhiDataSentence.TwoMinuteAverageOfWindRelativeSpeedMin.ToSpeedDisplayString(); } }

    /// <summary>
    /// Continues the True Wind group whose status rows appear earlier; the rows join one heading
    /// because the Category text matches exactly, not because of declaration order, so a typo in
    /// the category would split the group.
    /// </summary>
    [Category(@"True Wind")]
    [DisplayName(@"Direction")]
    [Description(@"")]
    public string TrueWindDirection { get { return MhiDataSentence.TrueWindDirection.ToDisplayAngleString(); } }

    [Category(@"True Wind")]
    [DisplayName(@"Direction 2 Minute Avg")]
    [Description(@"")]
    public string TwoMinuteAverageOfWindTrueDirection { get { return MhiDataSentence.TwoMinuteAverageOfWindTrueDirection.ToDisplayAngleString(); } }

    [Category(@"True Wind")]
    [DisplayName(@"Direction 2 Minute Avg (CW Peak)")]
    [Description(@"")]
    public string TwoMinuteAverageOfWindTrueDirectionCwPeak { get { return MhiDataSentence.TwoMinuteAverageOfWindTrueDirectionCwPeak.ToDisplayAngleString(); } }

    [Category(@"True Wind")]
    [DisplayName(@"Direction 2 Minute Avg (CCW Peak)")]
    [Description(@"")]
    public string TwoMinuteAverageOfWindTrueDirectionCCwPeak { get { return MhiDataSentence.TwoMinuteAverageOfWindTrueDirectionCCwPeak.ToDisplayAngleString(); } }

    [Category(@"True Wind")]
    [DisplayName(@"Speed 2 Minute Avg")]
    [Description(@"")]
    public string TwoMinuteAverageOfWindTrueSpeed { get { return MhiDataSentence.TwoMinuteAverageOfWindTrueSpeed.ToSpeedDisplayString(); } }

    [Category(@"True Wind")]
    [DisplayName(@"Speed 2 Minute Max")]
    [Description(@"")]
    public string TwoMinuteAverageOfWindTrueSpeedMax { get { return MhiDataSentence.TwoMinuteAverageOfWindTrueSpeedMax.ToSpeedDisplayString(); } }

    [Category(@"True Wind")]
    [DisplayName(@"Speed 2 Minute Min")]
    [Description(@"")]
    public string TwoMinuteAverageOfWindTrueSpeedMin { get { return MhiDataSentence.TwoMinuteAverageOfWindTrueSpeedMin.ToSpeedDisplayString(); } }

    [Category(@"True Wind")]
    [DisplayName(@"Speed")]
    [Description(@"")]
    public string TrueWindSpeed { get { return MhiDataSentence.TrueWindSpeed.ToSpeedDisplayString(); } }

    [Category(@"Set and Drift")]
    [DisplayName(@"Status")]
    [Description(@"Options: GPS, Manual, Invalid, Gyro")]
    public string SetAndDriftStatus { get { return MhiDataSentence.SetAndDriftStatus.ToString(); } }

    [Category(@"Set and Drift")]
    [DisplayName(@"Drift (Speed)")]
    [Description(@"")]
    public string Drift { get { return MhiDataSentence.Drift.ToSpeedDisplayString(); } }

    [Category(@"Set and Drift")]
    [DisplayName(@"Set (Direction)")]
    [Description(@"")]
    public string Set { get { return MhiDataSentence.Set.ToDisplayAngleString(); } }

    /// <summary>
    /// Rudder type and the per-side update and data statuses are plain ToString values, while the
    /// two steering angles below reuse the angle formatter.
    /// </summary>
    [Category(@"Rudder")]
    [DisplayName(@"Rudder Type")]
    [Description(@"Options: Rudder or Pod")]
    public string RudderType { get { return MhiDataSentence.RudderType.ToString(); } }

    [Category(@"Rudder")]
    [DisplayName(@"Left Update Status")]
    [Description(@"Options: Update or Hold")]
    public string LeftRudderAngleUpdateStatus { get { return MhiDataSentence.LeftRudderAngleUpdateStatus.ToString(); } }

    [Category(@"Rudder")]
    [DisplayName(@"Left Data Status")]
    [Description(@"Options: Valid or Invalid")]
    public string LeftRudderAngleDataStatus { get { return MhiDataSentence.LeftRudderAngleDataStatus.ToString(); } }

    [Category(@"Rudder")]
    [DisplayName(@"Right Update Status")]
    [Description(@"Options: Update or Hold")]
    public string RightRudderAngleUpdateStatus { get { return MhiDataSentence.RightRudderAngleUpdateStatus.ToString(); } }

    [Category(@"Rudder")]
    [DisplayName(@"Right Data Status")]
    [Description(@"Options: Valid or Invalid")]
    public string RightRudderAngleDataStatus { get { return MhiDataSentence.RightRudderAngleDataStatus.ToString(); } }

    [Category(@"Rudder")]
    [DisplayName(@"Left Steering Angle")]
    [Description(@"")]
    public string LeftSteeringAngle { get { return MhiDataSentence.LeftSteeringAngle.ToDisplayAngleString(); } }

    /// <summary>
    /// The trailing comma after the attribute inside the brackets is accepted by C# and adds no
    /// further attribute.
    /// </summary>
    [Category(@"Rudder")]
    [DisplayName(@"Right Steering Angle")]
    [Description(@""), ]
    public string RightSteeringAngle { get { return MhiDataSentence.RightSteeringAngle.ToDisplayAngleString(); } }
  }
}
