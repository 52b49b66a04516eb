/*
 * Turns a UsblCalibration and its station data into read-only, display-ready values for the
 * calibration report. DataSourceInfo gathers one summary object per sensor source.
 * ReportBoxinResult describes the box-in solution, ReportUsblCalResult the calibration
 * corrections, and ReportStationData a single station. Nearly every value is a string formatted
 * once in a constructor through the shared distance, angle, elevation and projected-coordinate
 * helpers, so later changes to the calibration are not reflected in an existing object. The
 * position-source and box-in constructors throw when their required input is missing.
 */
using System;
using System.Linq;
using ElleVo.UsblCal.LocalizedResources;
using ElleVo.UsblCal.Models;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.Geodetics.Extensions;
using System.Windows.Media;

namespace ElleVo.UsblCal.Reports.ViewModels
{
    /// <summary>
    /// All five source summaries are built from the same calibration at once, so a missing
    /// reference system makes the whole object fail through ReportPositionSourceInfo.
    /// </summary>
    public class DataSourceInfo
    {
        public DataSourceInfo(UsblCalibration cal)
        {
            PositionInfo = new ReportPositionSourceInfo(cal);
            ElevationInfo = new ReportElevationSourceInfo(cal);

            HeadingInfo = new ReportHeadingSourceInfo(cal);
            AttitudeInfo = new ReportAttitudeInfo(cal);
            UsblInfo = new ReportUsblSourceInfo(cal);
        }

        public ReportPositionSourceInfo PositionInfo { get; }

        public ReportElevationSourceInfo ElevationInfo { get; }

        public ReportHeadingSourceInfo HeadingInfo { get; }

        public ReportAttitudeInfo AttitudeInfo { get; }

        public ReportUsblSourceInfo UsblInfo { get; }
    }

    public class ReportPositionSourceInfo
    {
        public ReportPositionSourceInfo(UsblCalibration cal)
        {
            // Only the first configured reference system is reported and any others are ignored.
            // With none configured, the constructor throws ArgumentNullException carrying the
            // localized NoRefAvailable message.
            ReferenceSystemConfig? sys = cal.Config.ReferenceSystems.FirstOrDefault();
            if (sys == null)
            {
                throw new ArgumentNullException(nameof(sys), Strings.NoRefAvailable);
            }

            Name = sys.Name;
            XOffset = sys.Offsets.X.ToDistanceString();
            YOffset = sys.Offsets.Y.ToDistanceString();
            ZOffset = sys.Offsets.Z.ToDistanceString();
        }

        public string Name { get; }

        public string YOffset { get; }

        public string ZOffset { get; }

        public string XOffset { get; }
    }

    public class ReportHeadingSourceInfo
    {
        public ReportHeadingSourceInfo(UsblCalibration cal)
        {
            Name = cal.HeadingSystemDataSourceName;
            // The heading correction uses the same display angle helper as pitch, roll and the
            // calibration deltas.
            CMinusO = cal.HeadingCMinusO.ToDisplayAngleString();
        }

        public string Name { get; }

        public string CMinusO { get; }
    }

    public class ReportElevationSourceInfo
    {
        public ReportElevationSourceInfo(UsblCalibration cal)
        {
            Name = cal.ElevationSystemDataSourceName;

            XOffset = cal.ElevationSourceLeverArm.X.ToDistanceString();
            YOffset = cal.ElevationSourceLeverArm.Y.ToDistanceString();
            ZOffset = cal.ElevationSourceLeverArm.Z.ToDistanceString();

            // CMinusO is always an empty string here, so the elevation source shows no correction
            // value beside its lever-arm offsets.
            CMinusO = string.Empty;
        }

        public string Name { get; private set; }

        public string CMinusO { get; }

        public string XOffset { get; }

        public string YOffset { get; }

        public string ZOffset { get; }
    }

    public class ReportUsblSourceInfo
    {
        public ReportUsblSourceInfo(UsblCalibration cal)
        {
            Name = cal.UsblSystemDataSourceName;

            // Two separate vectors are reported and never combined: UsblSystemOffsets fills the
            // X/Y/Z offsets and UsblLeverArm fills the lever-arm fields.
            var offsets = cal.UsblSystemOffsets;
            XOffset = offsets.X.ToDistanceString();
            YOffset = offsets.Y.ToDistanceString();
            ZOffset = offsets.Z.ToDistanceString();

            var offsets2 = cal.UsblLeverArm;
            XLeverArm = offsets2.X.ToDistanceString();
            YLeverArm = offsets2.Y.ToDistanceString();
            ZLeverArm = offsets2.Z.ToDistanceString();
        }

        public string Name { get; }

        public string XOffset { get; }

        public string YOffset { get; }

        public string ZOffset { get; }

        public string XLeverArm { get; }

        public string YLeverArm { get; }

        public string ZLeverArm { get; }
    }

    public class ReportAttitudeInfo
    {
        public ReportAttitudeInfo(UsblCalibration cal)
        {
            Name = cal.PitchRollSystemDataSourceName;
            PitchCMinusO = cal.PitchCMinusO.ToDisplayAngleString();
            RollCMinusO = cal.RollCMinusO.ToDisplayAngleString();
        }

        public string Name { get; }

        public string PitchCMinusO { get; }

        public string RollCMinusO { get; }
    }

    public class ReportBoxinResult
    {
        public ReportBoxinResult(UsblCalibration cal)
        {
            BeaconReference? beacon = cal.SelectedBeacon;

            // Without a selected beacon there is nothing to report, and this throws
            // ArgumentNullException with no parameter name or message.
            if (beacon == null)
            {
                throw new ArgumentNullException();
            }

            BeaconName = beacon.Name;
            BeaconAddress = beacon.Config.Address;
            SlantRangeRms = cal.SlantRangeRms.ToDistanceString();
            // Unit variance is formatted with Length.DisplayDistanceValueFormat directly rather
            // than through ToDistanceString.
            BoxinUnitVariance = beacon.UnitVariance.ToString(Length.DisplayDistanceValueFormat);

            // Starting values
            Projected2D projectedStart = beacon.Config.StartingBeaconGeo2D.ToProjected2D();
            // The configured geographic start is projected so that its easting and northing can be
            // shown next to the raw latitude and longitude below.
            StartEasting = projectedStart.Easting.ToProjected2DString();
            StartNorthing = projectedStart.Northing.ToProjected2DString();
            StartElevation = beacon.Config.StartingBeaconElevation.ToElevationString();

            // Latitude and longitude use their own ToString rather than the shared display helpers
            // used for the other values.
            StartLatitude = beacon.Config.StartingBeaconGeo2D.Lat.ToString();
            StartLongitude = beacon.Config.StartingBeaconGeo2D.Lon.ToString();

            StartSigmaEast = beacon.Config.StartingBeaconSigmaEast.ToProjected2DString();
            StartSigmaNorth = beacon.Config.StartingBeaconSigmaNorth.ToProjected2DString();
            StartSigmaElevation = beacon.Config.StartingBeaconSigmaElevation.ToElevationString();

            // Boxin Result values
            Projected2D projectedEnd = beacon.ComputedBeaconGeo2D.ToProjected2D();
            // The computed position goes through the same projection as the start values, so start
            // and end eastings and northings can be compared directly.
            EndEasting = projectedEnd.Easting.ToProjected2DString();
            EndNorthing = projectedEnd.Northing.ToProjected2DString();
            EndElevation = beacon.ComputedBeaconElevation.ToElevationString();

            EndLatitude = beacon.ComputedBeaconGeo2D.Lat.ToString();
            EndLongitude = beacon.ComputedBeaconGeo2D.Lon.ToString();
            EndElevation = beacon.ComputedBeaconElevation.ToElevationString();

            EndSigmaEast = beacon.ComputedBeaconSigmaEast.ToProjected2DString();
            EndSigmaNorth = beacon.ComputedBeaconSigmaNorth.ToProjected2DString();
            EndSigmaElevation = beacon.ComputedBeaconSigmaElevation.ToElevationString();

            // From Error ellipse
            EndSemiMajor = beacon.ComputedBeaconErrorEllipse.SemiMajorAxis.ToProjected2DString();
            EndSemiMinor = beacon.ComputedBeaconErrorEllipse.SemiMinorAxis.ToProjected2DString();
            EndErrorEllipseAngle = beacon.ComputedBeaconErrorEllipse.Azimuth.ToDisplayAngleString();

            ShiftX = beacon.ShiftX.ToDistanceString();
            ShiftY = beacon.ShiftY.ToDistanceString();
            ShiftZ = beacon.ShiftZ.ToDistanceString();
        }

        public string BeaconName { get; }

        public string BeaconAddress { get; }

        #region Boxin Header data

        public string StartEasting { get; }

        public string StartNorthing { get; }

        public string StartElevation { get; }

        public string StartLatitude { get; }

        public string StartLongitude { get; }

        public string StartSigmaEast { get; }

        public string StartSigmaNorth { get; }

        public string StartSigmaElevation { get; }

        #endregion

        #region Boxin Results

        public string EndEasting { get; }

        public string EndNorthing { get; }

        public string EndElevation { get; }

        public string EndLatitude { get; }

        public string EndLongitude { get; }

        public string EndSigmaEast { get; }

        public string EndSigmaNorth { get; }

        public string EndSigmaElevation { get; }

        public string EndSemiMajor { get; }

        public string EndSemiMinor { get; }

        public string EndErrorEllipseAngle { get; }

        public string ShiftX { get; }

        public string ShiftY { get; }

        public string ShiftZ { get; }

        public string BoxinUnitVariance { get; }

        public string SlantRangeRms { get; }

        #endregion
    }

    public class ReportUsblCalResult
    {
        public ReportUsblCalResult(UsblCalibration cal)
        {
            DeltaH = cal.DeltaH.ToDisplayAngleString();
            DeltaP = cal.DeltaP.ToDisplayAngleString();
            DeltaR = cal.DeltaR.ToDisplayAngleString();
            // Scale is shown to five decimals and its sigma below to three; for example, 1.0023
            // becomes "1.00230".
            Scale = cal.Scale.ToString("0.00000");

            // Boxin positions
            BoxinEast = cal.SelectedBeacon.ComputedBeaconGeo2D.ToProjected2D().Easting.ToProjected2DString();
            BoxinNorth = cal.SelectedBeacon.ComputedBeaconGeo2D.ToProjected2D().Northing.ToProjected2DString();
            BoxinElevation = cal.SelectedBeacon.ComputedBeaconElevation.ToDisplayElevationString();

            // Sigmas
            SigmaDeltaH = cal.SigmaDeltaH.ToDisplayAngleString();
            SigmaDeltaP = cal.SigmaDeltaP.ToDisplayAngleString();
            SigmaDeltaR = cal.SigmaDeltaR.ToDisplayAngleString();
            SigmaScale = cal.SigmaScale.ToString("0.000");
        }

        public string DeltaH { get; }
        public string DeltaP { get; }
        public string DeltaR { get; }
        public string Scale { get; }
        public string BoxinEast { get; }
        public string BoxinNorth { get; }
        public string BoxinElevation { get; }
        public string SigmaDeltaH { get; }
        public string SigmaDeltaP { get; }
        public string SigmaDeltaR { get; }
        public string SigmaScale { get; }
    }

    public class ReportStationData
    {
        public ReportStationData(StationData station)
        {
            Name = station.Name;
            // The station colour is wrapped in a frozen brush, which WPF makes read-only and
            // allows threads other than the creating one to read.
            Colour = new SolidColorBrush(station.Color).GetAsFrozen() as SolidColorBrush;
            // A missing start or end time is shown as "--".
            StartTime = station.StartTime.HasValue ? station.StartTime.Value.ToUserString() : "--";
            EndTime = station.EndTime.HasValue ? station.EndTime.Value.ToUserString() : "--";
            NumberOfEpochs = station.NumberOfEpochs.ToString();
            // Used epochs are counted from the IsUsed flags in EpochsThisStation, while the total
            // comes from NumberOfEpochs, so the two counts come from different members.
            int numUsed = station.EpochsThisStation.Count(s => s.IsUsed);
            NumberUsedEpochs = numUsed.ToString();
            // The ratio is computed in double and rounded with F0, so 2 used of 3 gives 66.67 and
            // shows "67%". With NumberOfEpochs at zero the division does not throw but yields NaN
            // or infinity.
            PercentUsedEpochs = $"{numUsed / (double)station.NumberOfEpochs * 100.0:F0}%";
        }

        public string Name { get; }

        public Brush Colour { get; }

        public string StartTime { get; }

        public string EndTime { get; }

        public string NumberOfEpochs { get; }

        public string NumberUsedEpochs { get; }

        public string PercentUsedEpochs { get; }
    }
}
