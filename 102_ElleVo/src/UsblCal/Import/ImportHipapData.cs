/*
 * Imports HiPAP text logs into a USBL calibration. It shows a progress dialog, then reads each
 * file line by line and pairs SNS attitude, PPQ accuracy and POP acoustic-fix sentences that share
 * a tag into epochs. Each epoch is stamped with the date from the latest ZDA sentence and the time
 * of day from its SNS sentence. The epochs and the last GPA and TDP sentences seen are stored
 * through CalDbHelpers. For each transponder code, a beacon reference is created whose starting
 * position comes from that code's first epoch. The parser classes split each sentence on commas
 * and read fields by fixed index, and a separate helper averages many epochs into a starting
 * beacon coordinate.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Caliburn.Micro;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Fixes;
using ElleVo.Common.Units;
using ElleVo.DataArchive.DataAccess;
using ElleVo.DataArchive.DataModels;
using ElleVo.Framework;
using ElleVo.Framework.ViewModels;
using ElleVo.Geodetics;
using ElleVo.UsblCal.DataAbstractionLayer;
using ElleVo.UsblCal.Models;
using ElleVo.UsblCal.RemoteControl;

namespace ElleVo.UsblCal.Import;

/// <summary>
/// Static entry points for importing HiPAP data and for turning parsed sentences into calibration
/// observations and settings.
/// </summary>
public class ImportHipapData
{
    /// <summary>
    /// Returns the updated calibration, even when no epoch was found. Returns null after any
    /// exception, which is shown in a message box. The cancellation token used for the database
    /// write and the epoch updates comes from the progress dialog's own source, which its cancel
    /// command triggers.
    /// </summary>
    public static async Task<UsblCalibration?> ImportHipapDataFile(
        IEnumerable<string> fileNames, IQueryableDataService dataService,
        UsblCalibration calibration, CancellationToken token,
        IProgress<string> progress)
    {
        var config = calibration.Config;
        // This flag is set on the config object that UpdateConfig writes back below, so it ends up
        // in the stored calibration.
        config.ApplyPitchRoll = true;
        // The dialog's cancel command cancels this source, and `using var` disposes it only after
        // the finally block has closed the dialog.
        using var cancellationTokenSource = new CancellationTokenSource();
        var cancellationToken = cancellationTokenSource.Token;
        var cancelCommand = new CancelCommand(cancellationTokenSource);
        var progressVM = new ProgressDialogViewModel(cancellationToken, cancelCommand)
        {
            DisplayName = "Import HiPap Cal File"
        };

        // Keys are window property names, so the progress window is kept out of the taskbar and
        // cannot be resized.
        var set = new Dictionary<string, object>()
        {
            { "ShowInTaskbar", false },
            { "ResizeMode", System.Windows.ResizeMode.NoResize }
        };

        // The window is shown non-modally, so the import below runs while it is open.
        IoC.Get<IWindowManager>().ShowWindow(progressVM, null, set);

        try
        {
            var hData = new List<HiPapData>();

            var stations = new StationDataConfig();

            // Converts from WGS84 to the working geographic CRS. The same reprojector is handed to
            // every UsblEpoch built below.
            var reprojector = ReprojectorFactory.CreateFromCrs(Geodesy.Instance.WGS84,
                Geodesy.Instance.Working.SourceGeographic2DCrs, Geodesy.Instance);


            // The calibration is named after the first file. For example, ".../cal01.txt" gives
            // "cal01". An empty file list throws here and ends in the catch.
            config.Name = Path.GetFileNameWithoutExtension(fileNames.First());
            // StationDataConfigList.First() is used later, so this new entry is the one used there
            // only if the list was empty.
            config.StationDataConfigList.Add(stations);

            // UpdateConfig runs before UpdateStationsFromConfig so the stations are rebuilt from
            // the config that includes the new station entry.
            calibration.UpdateConfig(config);
            calibration.UpdateStationsFromConfig();

            // These are declared outside the file loop, so the last GPA and TDP lines across all
            // files are the ones stored.
            GPAData? gpa = null;
            TDPData? tdp = null;
            //id of the transponder, first portion of $PSIMSNS and $PSIMPPQ must be the same also
            //each file
            foreach (var file in fileNames)
            using (var sr = new StreamReader(file))
            {
                // Pending messages are scoped to one file, so an SNS or PPQ at the end of one file
                // can never pair with a POP in the next.
                POPData? pop = null;
                SNSData? sns = null;
                PPQdata? ppq = null;

                // If a file reaches a complete epoch before any ZDA, reading fullTimeStamp.Value
                // throws, and the whole import returns null.
                DateTime? fullTimeStamp = null;
                //headers
                while (!sr.EndOfStream)
                {
                    // ReadLineAsync returns null only at end of stream, which the loop condition
                    // excludes, hence the null-forgiving operator.
                    var line = await sr.ReadLineAsync();

                    // Only the date part of a ZDA fix is used below; the time of day for each
                    // epoch comes from the SNS message. The talker prefix in the first three
                    // characters is skipped, so any talker's ZDA matches. A line shorter than
                    // three characters is not treated as a ZDA.
                    if (line!.Length >= 3 && line.Substring(3).StartsWith("ZDA"))
                    {
                        // Each new ZDA replaces the date, so epochs after a later ZDA take that
                        // ZDA's day.
                        fullTimeStamp = ParseZDA(line);
                    }

                    //installed offset
                    //statbd, fwd, + down
                    if (line.StartsWith("$PSIMGPA"))
                    {
                        // A later GPA line replaces an earlier one, and the same holds for TDP.
                        gpa = new GPAData(line);
                    }
                    if (line.StartsWith("$PSIMTDP"))
                    {
                        tdp = new TDPData(line);
                    }
                    //vessel attitude
                    if (line.StartsWith("$PSIMSNS"))
                    {
                        // SNS, PPQ and POP are handled as exclusive branches. A newer SNS silently
                        // replaces an unmatched older one.
                        sns = new SNSData(line);
                    }    //accuracy of acoustic fix
                    else if (line.StartsWith("$PSIMPPQ"))
                    {
                        ppq = new PPQdata(line);
                    } //acoustic fix
                    else if (line.StartsWith("$PSIMPOP"))
                    {
                        pop = new POPData(line);
                        // An epoch is built only when the POP, PPQ and SNS tags all match. A POP
                        // that arrives without a PPQ and SNS before it is skipped.
                        if (ppq != null && sns != null && pop.Tag == ppq.Tag && pop.Tag == sns.Tag)
                        {
                            // For example, a ZDA day combined with an SNS time of 12:30:05.250
                            // gives that day at 12:30:05.250. The kind is Utc only when the SNS
                            // parameter bit for UTC time is set.
                            var hiPapData = new HiPapData(
                                new DateTime(fullTimeStamp.Value.Year, fullTimeStamp.Value.Month, fullTimeStamp.Value.Day,
                                    sns!.MessageTime.Hours, sns.MessageTime.Minutes, sns.MessageTime.Seconds,
                                    sns.MessageTime.Milliseconds, sns.IsTimeUtc ? DateTimeKind.Utc : DateTimeKind.Local),
                                pop, sns, ppq);
                            hData.Add(hiPapData);
                            // Clearing all three makes each sentence contribute to at most one
                            // epoch.
                            pop = null;
                            sns = null;
                            ppq = null;
                        }
                    }
                }
                sns = null;
                ppq = null;
            }

            // With no epochs, nothing is stored and no beacon reference is added, but the
            // calibration is still returned.
            if (hData.Any())
            {
                var firstEpoch = hData.First();
                // The stored GPA and TDP values may be null when the files held no such lines.
                await CalDbHelpers.AddHipapData(hData, gpa, tdp, dataService, calibration, progress, cancellationToken);
                var code = firstEpoch.Ppq.Tp_code;

                // Each distinct PPQ transponder code, compared as an exact case-sensitive string,
                // yields one new BeaconReferenceConfig. The query is deferred and is enumerated
                // once by the loop.
                var connections = hData.Select(s => s.Ppq.Tp_code).Distinct().Select(s => BeaconReference(s));
                foreach (var beaconReferenceConfig in connections)
                {
                    var br = new BeaconReference(beaconReferenceConfig);
                    // Uses the earliest stored epoch for this code. Data source ids are all 0
                    // because these observations only seed the starting position.
                    var ss = EpochFromHiPapData(hData.First(s => s.Ppq.Tp_code == beaconReferenceConfig.Address),
                        0, 0, 0, 0, 0);
                    // Update computes BeaconGeo2D and BeaconElevation from the USBL, position,
                    // elevation, heading and pitch/roll observations of that single epoch.
                    var firstCal = new UsblEpoch(calibration, br, ss.Usbl.ExFromDb(), ss.Geo.ToObs(), ss.Elev.ToObs(),
                        ss.Hdg.ToObs(), ss.Pr.ToObs(), calibration.Config.StationDataConfigList.First(),
                        reprojector);
                    await firstCal.Update(cancellationToken, progress);
                    beaconReferenceConfig.StartingBeaconGeo2D = new Geographic2D(firstCal.BeaconGeo2D);
                    beaconReferenceConfig.StartingBeaconElevation = new Length(firstCal.BeaconElevation);
                    // A fixed 50 m sigma on every axis marks the single-epoch starting position as
                    // loose.
                    beaconReferenceConfig.StartingBeaconSigmaEast = Length.FromMetres(50);
                    beaconReferenceConfig.StartingBeaconSigmaNorth = Length.FromMetres(50);
                    beaconReferenceConfig.StartingBeaconSigmaElevation = Length.FromMetres(50);

                    calibration.Config.BeaconReferences.Add(beaconReferenceConfig);
                    // Each reference is added both to the in-memory config and to the database
                    // context, and both are saved by the single SaveChangesAsync call below.
                    dataService.Context.CalBeaconReferences.Add(beaconReferenceConfig.ToDb(1));
                }
                await dataService.Context.SaveChangesAsync(cancellationToken);
                // The runtime list is rebuilt from the whole config list, so references already in
                // the config are recreated alongside the new ones.
                calibration.BeaconReferences.Clear();
                calibration.BeaconReferences.AddRange(
                    calibration.Config.BeaconReferences.Select(s => new BeaconReference(s)));
            }

            return calibration;
        }
        catch (Exception e)
        {
            // Cancellation from the dialog also lands here as an exception, so it too shows a
            // message and returns null.
            MessageBox.Show(e.Message);
        }
        finally
        {
            // The dialog is closed on success, on failure and on cancellation alike.
            progressVM.TryClose();
        }

        return null;
    }

    /// <summary>
    /// The transponder code serves as both name and address. The address is what the import matches
    /// against Ppq.Tp_code.
    /// </summary>
    private static BeaconReferenceConfig BeaconReference(string tpCode)
    {
        return new BeaconReferenceConfig()
        {
            Name = tpCode,
            Address = tpCode
        };
    }

    /// <summary>
    /// Sets every epoch's observed beacon to the selected beacon and recomputes it, which changes
    /// the passed epochs. It then averages the beacon positions and elevations into a new starting
    /// coordinate for the selected beacon. Horizontal sigma is a fixed 50 m, while vertical sigma
    /// is the spread of the elevations. It always returns the calibration it was given.
    /// </summary>
    public static async Task<UsblCalibration?> StartingBeaconCoordinateFromEpochData(List<UsblEpoch> epochs,
        UsblCalibration calibration, IProgress<string> progress, CancellationToken cancellationToken)
    {
        // X is longitude and Y is latitude, both in radians, which is why point.X and point.Y are
        // swapped when building loc below.
        var fix = new XYFix<Geographic2D>(s => s.Lon.Radians, s => s.Lat.Radians);

        var elevationFix = new Fix<Length>(s => s.Metres);

        foreach (var usblEpoch in epochs)
        {
            usblEpoch.ObservedBeacon = calibration.SelectedBeacon;
            await usblEpoch.Update(cancellationToken, progress);
            fix.Add(usblEpoch.BeaconGeo2D);
            elevationFix.Add(usblEpoch.BeaconElevation);
        }

        var point = fix.Average();

        var meanElev = elevationFix.Average();

        // The averaged position is in WGS84 and is converted to the working CRS before being
        // stored.
        var loc = new Geographic2D(Latitude.FromRadians(point.Y), Longitude.FromRadians(point.X), GeodeticConstants.WGS84Geo2DCrsCode);

        var beaconRef = new BeaconReferenceConfig(calibration.SelectedBeacon.Config);
        beaconRef.StartingBeaconGeo2D = Geodesy.Instance.WGS84.ToWorking(loc);
        beaconRef.StartingBeaconSigmaEast = Length.FromMetres(50);
        beaconRef.StartingBeaconSigmaNorth = Length.FromMetres(50);
        beaconRef.StartingBeaconElevation = Length.FromMetres(meanElev);
        // The elevation sigma is measured from the epochs themselves, unlike the fixed horizontal
        // sigmas.
        beaconRef.StartingBeaconSigmaElevation = Length.FromMetres(elevationFix.StandardDeviation());

        calibration.SelectedBeacon.UpdateConfig(beaconRef);

        return calibration;
    }

    /// <summary>
    /// Builds the five observations of one epoch, all stamped with the same UtcTime. The caller
    /// supplies the data source ids. The antenna position comes from POPData.AntennaGeo2D, which
    /// POPData assigns only for radian-format POP lines.
    /// </summary>
    public static UsblEpochObservations EpochFromHiPapData(HiPapData data, int geoDataSourceId, int hdgDataSourceId,
        int prDataSourceId, int elevDataSourceId, int usblDataSourceId)
    {
        var timet = data.UtcTime;

        var hdg = new HeadingObs
        {
            UtcTime = timet,
            Heading = data.Sns.VesselHeading.DecimalDegrees,
            DataSourceId = hdgDataSourceId
        };

        var pr = new PitchRollObs
        {
            UtcTime = timet,
            Pitch = data.Sns.VesselPitch.DecimalDegrees,
            Roll = data.Sns.VesselRoll.DecimalDegrees,
            DataSourceId = prDataSourceId
        };

        // Elevation falls back to 0 when the SNS heave field was empty and so never set.
        var elev = new ElevationObs
        {
            UtcTime = timet,
            DataSourceId = elevDataSourceId,
            Elevation = data.Sns.VesselHeave.IsValid ? data.Sns.VesselHeave.Metres : 0
        };

        var geo2d = new Geographic2DObs()
        {
            UtcTime = timet,
            DataSourceId = geoDataSourceId,
            CrsCode = GeodeticConstants.WGS84Geo2DCrsCode,
            Latitude = data.Pop.AntennaGeo2D.Lat.DecimalDegrees,
            Longitude = data.Pop.AntennaGeo2D.Lon.DecimalDegrees
        };

        // Position comes from the POP starboard, forward and down values. The sigmas come from the
        // PPQ square roots of variance.
        var usblObs = new UsblObs()
        {
            UtcTime = timet,
            DataSourceId = usblDataSourceId,
            Code = data.Pop.Tp_code,
            X = data.Pop.UsblObservation.X.Metres,
            Y = data.Pop.UsblObservation.Y.Metres,
            Z = data.Pop.UsblObservation.Z.Metres,
            SigmaX = data.Ppq.StandardDeviation.X.Metres,
            SigmaY = data.Ppq.StandardDeviation.Y.Metres,
            SigmaZ = data.Ppq.StandardDeviation.Z.Metres
        };

        return new UsblEpochObservations(usblObs, geo2d, hdg, pr, elev);
    }

    /// <summary>
    /// The offset goes to the first reference system. With none configured, the null-forgiving
    /// dereference throws.
    /// </summary>
    public static UsblCalibration? ApplyGpaData(GPAData data, UsblCalibration cal)
    {
        cal.Config.ReferenceSystems.FirstOrDefault()!.Offsets = new Engineering3D(data.InstalledOffset);
        return cal;
    }

    public static UsblCalibration? ApplyTDPData(TDPData data, UsblCalibration cal)
    {
        // TransducerOffset is left null by TDPData when its horizontal fields are empty.
        cal.Config.UsblLeverArm = new Engineering3D(data.TransducerOffset);
        return cal;
    }

    /// <summary>
    /// Expects fields of the form ",hhmmss[.fff],dd,mm,yyyy". For example, "123005.25" gives
    /// 12:30:05 and 250 ms. The result has DateTimeKind.Unspecified.
    /// </summary>
    public static DateTime ParseZDA(string line)
    {
        // Split the NMEA ZDA line into its constituent components
        string[] zDAComponents = line.Split(',');

        // Extract individual time and date components
        int hour = int.Parse(zDAComponents[1].Substring(0, 2));
        int minute = int.Parse(zDAComponents[1].Substring(2, 2));
        int second = int.Parse(zDAComponents[1].Substring(4, 2));
        // The fraction is truncated, not rounded. For example, ".1234" gives 123.4, which becomes
        // 123 ms.
        int millisecond = zDAComponents[1].Length > 6
            ? (int)(double.Parse(zDAComponents[1].Substring(6), CultureInfo.InvariantCulture) * 1000)
            : 0;
        // Fields 2, 3 and 4 are day, month and year, in that order.
        int day = int.Parse(zDAComponents[2]);
        int month = int.Parse(zDAComponents[3]);
        int year = int.Parse(zDAComponents[4]);

        // Create a new DateTime object to represent the parsed time
        return new DateTime(year, month, day, hour, minute, second, millisecond);
    }

    /// <summary>
    /// Sniffs at most the first ten lines. Any read error counts as not a HiPAP file.
    /// </summary>
    public static bool IsHiPAPFile(string fileName)
    {
        var filtered = new List<string>();
        try
        {
            using (var sr = new StreamReader(fileName))
            {
                // A file shorter than ten lines is still accepted if the short sample contains all
                // four markers.
                for (int i = 0; !sr.EndOfStream && i < 10; i++)
                {
                    filtered.Add(sr.ReadLine()!);
                }
            }
        }
        catch
        {
            return false;
        }

        if (!filtered.Any())
            return false;

        // ZDA may appear anywhere in a line. The three PSIM sentences must start their line.
        if (!filtered.Any(s => s.Contains("ZDA")))
            return false;

        if (!filtered.Any(s => s.StartsWith("$PSIMPOP")))
            return false;

        if (!filtered.Any(s => s.StartsWith("$PSIMPPQ")))
            return false;

        if (!filtered.Any(s => s.StartsWith("$PSIMSNS")))
            return false;

        return true;
    }
}

/// <summary>
/// Parses a PPQ sentence by fixed comma positions. A line with fewer than eleven fields throws.
/// </summary>
public class PPQdata
{
    /*
         The PPQ message specifies the accuracy of individual acoustic fixes, it is compatible with Kongsberg Simrad PPQ (v. 1.05). Each PPQ message is preceding a corresponding single POP (8.5) message, using a matching value in the TAG field to associate the two.  
        
        $PSIMPPQ,<1>,<2>,<3>,<4>,<5>,<6>,<7>,<8>,<9>,<10><CR><LF> 

        <1> TP-code: Transponder code.  
        <2> TAG: Transaction number matching the corresponding message POP. Range 00–99. 
        <3> HiPAP signal: HiPAP signal level, unit: dB re 1 μPa @ 1 m.  Accepts SL-1 and SL. Set to -1 if not available. 
        <4> HiPAP noise: HiPAP noise level, unit: dB re 1 μPa @ 1 m. Set to -1 if not available. 
        <5> North variance: Estimated variance on measured north position 
        <6> East variance: Estimated variance on measured east position 
        <7> Depth variance: Estimated variance on measured depth 
        <8> N E covariance: Estimated covariance between north and east position 
        <9> N D covariance: Estimated covariance between north and depth position 
        <10> E D covariance: Estimated covariance between east and depth position 
     */

    public PPQdata(string line)
    {
        var spl = line.Split(',');
        Tp_code = spl[1];
        Tag = int.Parse(spl[2]);
        HiPAP_signal = double.Parse(spl[3], CultureInfo.InvariantCulture);
        HiPAP_noise = double.Parse(spl[4], CultureInfo.InvariantCulture);
        North_var = double.Parse(spl[5], CultureInfo.InvariantCulture);
        East_var = double.Parse(spl[6], CultureInfo.InvariantCulture);
        Depth_var = double.Parse(spl[7], CultureInfo.InvariantCulture);
        North_East_covar = double.Parse(spl[8], CultureInfo.InvariantCulture);
        North_Depth_covar = double.Parse(spl[9], CultureInfo.InvariantCulture);
        East_Depth_covar = double.Parse(spl[10], CultureInfo.InvariantCulture);

        // Each sigma is the square root of a variance. For example, an east variance of 0.04 gives
        // X = 0.2 m. X is east, Y is north and Z is depth, and the covariances are kept but not
        // used here.
        StandardDeviation = new Engineering3D();
        StandardDeviation.X = Length.FromMetres(Math.Sqrt(East_var));
        StandardDeviation.Y = Length.FromMetres(Math.Sqrt(North_var));
        StandardDeviation.Z = Length.FromMetres(Math.Sqrt(Depth_var));
    }

    public string Tp_code { get; private set; }
    public int Tag { get; private set; }
    public double HiPAP_signal { get; private set; }
    public double HiPAP_noise { get; private set; }
    public double North_var { get; private set; }
    public double East_var { get; private set; }
    public double Depth_var { get; private set; }
    public Engineering3D StandardDeviation { get; private set; }
    public double North_East_covar { get; private set; }
    public double North_Depth_covar { get; private set; }
    public double East_Depth_covar { get; private set; }
}

/// <summary>
/// Parses a POP acoustic fix by fixed comma positions.
/// </summary>
public class POPData
{
    public enum PopFormat
    {
        Utm = 0,
        Rad = 1
    }

    public POPData(string line)
    {
        var spl = line.Split(',');

        this.Tp_code = spl[1];
        this.Status = spl[2] == "A"; //A	Acoustic position OK,  V	Acoustic position not required
        this.Tag = int.Parse(spl[3]);
        // Only a lowercase "r" selects radians. Any other value is treated as UTM.
        this.UTM_or_rad = spl[4] == "r" ? PopFormat.Rad : PopFormat.Utm;

        // Fields 5 and 6 are skipped.
        this.Geographical_North = double.Parse(spl[7], CultureInfo.InvariantCulture);
        this.Geographical_East = double.Parse(spl[8], CultureInfo.InvariantCulture);
        this.SSBL_Fwd = double.Parse(spl[9], CultureInfo.InvariantCulture);
        this.SSBL_Stbd = double.Parse(spl[10], CultureInfo.InvariantCulture);
        this.SSBL_Down = double.Parse(spl[11], CultureInfo.InvariantCulture);

        // In UTM format AntennaGeo2D is never assigned, because these values are not converted.
        if (this.UTM_or_rad == PopFormat.Rad)
        {
            AntennaGeo2D = new Geographic2D(Latitude.FromRadians(Geographical_North),
                Longitude.FromRadians(Geographical_East), GeodeticConstants.WGS84Geo2DCrsCode);
        }

        // Built as starboard, forward, down, which reorders fields 10, 9 and 11 into X, Y and Z.
        UsblObservation = new Engineering3D(Length.FromMetres(SSBL_Stbd),
            Length.FromMetres(SSBL_Fwd), Length.FromMetres(SSBL_Down));
    }

    public string Tp_code { get; private set; }

    public bool Status { get; private set; }

    public int Tag { get; private set; }

    public PopFormat UTM_or_rad { get; private set; }

    public double Geographical_North { get; private set; }

    public double Geographical_East { get; private set; }

    public double SSBL_Fwd { get; private set; }
    public double SSBL_Stbd { get; private set; }
    public double SSBL_Down { get; private set; }

    public Geographic2D AntennaGeo2D { get; private set; }

    public Engineering3D UsblObservation { get; private set; }
}

/// <summary>
/// Parses a GPA offset sentence by fixed comma positions.
/// </summary>
public class GPAData
{
    public Engineering3D InstalledOffset { get; private set; }
    public bool InstalledRollPitchCorrected { get; private set; }
    public Engineering3D CorrectedOffset { get; private set; }
    public bool CorectedRollPitchCorrected { get; private set; }

    public GPAData(string line)
    {
        string[] split = line.Split(',');

        // X is read from field 2, Y from field 1 and Z from field 3.
        InstalledOffset = new Engineering3D(Length.FromMetres(double.Parse(split[2], CultureInfo.InvariantCulture)),
            Length.FromMetres(double.Parse(split[1], CultureInfo.InvariantCulture)), Length.FromMetres(double.Parse(split[3], CultureInfo.InvariantCulture)));
        InstalledRollPitchCorrected = split[4].ToLower() == "y";
        CorrectedOffset = new Engineering3D();
        // Each corrected axis falls back to the installed value when its field is empty. X comes
        // from field 7, Y from field 6 and Z from field 8.
        CorrectedOffset.X = !String.IsNullOrEmpty(split[7]) ? Length.FromMetres(double.Parse(split[7], CultureInfo.InvariantCulture)) : InstalledOffset.X;
        CorrectedOffset.Y = !String.IsNullOrEmpty(split[6]) ? Length.FromMetres(double.Parse(split[6], CultureInfo.InvariantCulture)) : InstalledOffset.Y;
        CorrectedOffset.Z = !String.IsNullOrEmpty(split[8]) ? Length.FromMetres(double.Parse(split[8], CultureInfo.InvariantCulture)) : InstalledOffset.Z;
        // The corrected flag likewise falls back to the installed flag when field 9 is empty.
        CorectedRollPitchCorrected = !String.IsNullOrEmpty(split[9]) ? split[9].ToLower() == "y" : InstalledRollPitchCorrected;
    }
}

/// <summary>
/// Parses a TDP transducer sentence. Optional numeric fields become Invalid when empty, and the
/// line must have at least fourteen fields.
/// </summary>
public class TDPData
{
    public enum AlignmentOption
    {
        Initial,
        Calculated
    } 
    
    public string? Transceiver { get; set; }
    public string? Transducer { get; set; }
    public AlignmentOption Contents { get; set; }
    public Engineering3D? TransducerOffset { get; set; }
    public Angle RollInclination { get; set; }
    public Angle PitchInclination { get; set; }
    public Angle GearInclination { get; set; }
    public Speed TransducerSoundVelocity { get; set; }
    public Speed MeanSoundVelocity { get; set; }
    public Angle VRURotation { get; set; }
    public Angle GyroRotation { get; set; }

    public TDPData(string line)
    {
        string[] split = line.Split(',');

        Transceiver = split[1];
        Transducer = split[2];
        // Only "I" means Initial. Any other value, including an empty field, is Calculated.
        Contents = split[3] == "I" ? AlignmentOption.Initial : AlignmentOption.Calculated;

        // The offset is built only when both horizontal fields are present. Otherwise
        // TransducerOffset stays null.
        if (!String.IsNullOrEmpty(split[4]) && !String.IsNullOrEmpty(split[5]))
        {
            TransducerOffset = new Engineering3D();
            TransducerOffset.X = Length.FromMetres(double.Parse(split[5], CultureInfo.InvariantCulture)); 
            TransducerOffset.Y = Length.FromMetres(double.Parse(split[4], CultureInfo.InvariantCulture));
            // Field 6 is negated. For example, "3.2" becomes -3.2 m, and an empty field gives
            // Length.Empty.
            TransducerOffset.Z = !String.IsNullOrEmpty(split[6])
                ? Length.FromMetres(-(double.Parse(split[6], CultureInfo.InvariantCulture)))
                : Length.Empty;
        }
        
        // Each angle or speed is read in degrees or metres per second, or becomes Invalid when its
        // field is empty.
        RollInclination = !string.IsNullOrEmpty(split[7])
            ? Angle.FromDegrees(double.Parse(split[7], CultureInfo.InvariantCulture))
            : Angle.Invalid;
        PitchInclination = !string.IsNullOrEmpty(split[8])
            ? Angle.FromDegrees(double.Parse(split[8], CultureInfo.InvariantCulture))
            : Angle.Invalid;
        GearInclination = !string.IsNullOrEmpty(split[9])
            ? Angle.FromDegrees(double.Parse(split[9], CultureInfo.InvariantCulture))
            : Angle.Invalid;
        TransducerSoundVelocity = !string.IsNullOrEmpty(split[10])
            ? Speed.FromMetersPerSecond(double.Parse(split[10], CultureInfo.InvariantCulture))
            : Speed.Invalid;
        MeanSoundVelocity = !string.IsNullOrEmpty(split[11])
            ? Speed.FromMetersPerSecond(double.Parse(split[11], CultureInfo.InvariantCulture))
            : Speed.Invalid;
        VRURotation = !string.IsNullOrEmpty(split[12]) ? Angle.FromDegrees(double.Parse(split[12], CultureInfo.InvariantCulture)) : Angle.Invalid;
        GyroRotation = !string.IsNullOrEmpty(split[13]) ? Angle.FromDegrees(double.Parse(split[13], CultureInfo.InvariantCulture)) : Angle.Invalid;
    }
}
