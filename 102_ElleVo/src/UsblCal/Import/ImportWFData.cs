using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ElleVo.Common.Time;
using ElleVo.DataArchive.DataAccess;
using ElleVo.DataArchive.DataModels;
using ElleVo.UsblCal.Models;

namespace ElleVo.UsblCal.Import
{
    /// <summary>
    /// Reads the USBL records (type 902) of a Winfrog calibration file (*.cal) and stores them
    /// through CalDbHelpers.AddData, which splits them into stations.
    /// The record layout below is read from the callers (time as a Unix timestamp, the systems with
    /// their offsets, the LOPs naming a system by its index) and is not taken from a document of the
    /// format: one comma-separated line per record, other record types skipped:
    /// 902,time,latitude,longitude,elevation,heading,pitch,roll,beacon code,x,y,z,sigma x,sigma y,sigma z,
    /// system count,{name,x offset,y offset,z offset}...,LOP count,{system index,address}...
    /// Angles in degrees, lengths in metres, positions WGS84.
    /// </summary>
    public static class ImportWFData
    {
        public const string RecordType = "902";

        /// <summary>
        /// Seconds since 1970-01-01 UTC, with fractions.
        /// </summary>
        public static DateTime ConvertFromUnixTimestamp(double timestamp)
        {
            return timestamp.FromUnixTime();
        }

        public static async Task<UsblCalibration> ImportWFCalFile(string fileName, IQueryableDataService dataService,
            UsblCalibration calibration, CancellationToken cancellationToken, IProgress<string> progress)
        {
            progress.Report("Reading " + Path.GetFileName(fileName));
            List<WfType902Data> data;
            using (var reader = new StreamReader(fileName))
            {
                data = Read(reader);
            }
            if (data.Count == 0)
            {
                throw new InvalidDataException("No USBL records (902) in " + fileName);
            }

            var config = calibration.Config;
            config.Name = Path.GetFileNameWithoutExtension(fileName);
            foreach (var code in data.Select(s => s.BeaconCode).Distinct())
            {
                config.BeaconReferences.Add(new BeaconReferenceConfig { Name = code, Address = code });
            }
            calibration.UpdateConfig(config);

            progress.Report($"{data.Count} USBL records read");
            await CalDbHelpers.AddData(data, dataService, calibration, progress, cancellationToken);
            return calibration;
        }

        /// <summary>
        /// The 902 records of a file in file order; a 902 line that does not hold the layout throws
        /// with its line number.
        /// </summary>
        public static List<WfType902Data> Read(TextReader reader)
        {
            var result = new List<WfType902Data>();
            string line;
            var lineNumber = 0;
            while ((line = reader.ReadLine()) != null)
            {
                lineNumber++;
                var fields = line.Split(',').Select(s => s.Trim()).ToArray();
                if (fields.Length == 0 || fields[0] != RecordType)
                {
                    continue;
                }
                try
                {
                    result.Add(WfType902Data.Parse(fields));
                }
                catch (Exception ex) when (ex is FormatException || ex is IndexOutOfRangeException)
                {
                    throw new InvalidDataException($"Bad 902 record at line {lineNumber}: {ex.Message}", ex);
                }
            }
            return result;
        }

        /// <summary>
        /// The archive rows of one record, all at the record's time, against the given data source
        /// rows.
        /// </summary>
        public static UsblEpochObservations EpochObservationsFrom902(WfType902Data data, int geoDataSourceId, int hdgDataSourceId,
            int prDataSourceId, int elevDataSourceId, int usblDataSourceId)
        {
            var time = ConvertFromUnixTimestamp(data.Time);

            var hdg = new HeadingObs { UtcTime = time, Heading = data.Heading, DataSourceId = hdgDataSourceId };
            var pr = new PitchRollObs { UtcTime = time, Pitch = data.Pitch, Roll = data.Roll, DataSourceId = prDataSourceId };
            var elev = new ElevationObs { UtcTime = time, Elevation = data.Elevation, DataSourceId = elevDataSourceId };
            var geo2d = new Geographic2DObs
            {
                UtcTime = time,
                DataSourceId = geoDataSourceId,
                CrsCode = Geodetics.GeodeticConstants.WGS84Geo2DCrsCode,
                Latitude = data.Latitude,
                Longitude = data.Longitude
            };
            var usbl = new UsblObs
            {
                UtcTime = time,
                DataSourceId = usblDataSourceId,
                Code = data.BeaconCode,
                X = data.X,
                Y = data.Y,
                Z = data.Z,
                SigmaX = data.SigmaX,
                SigmaY = data.SigmaY,
                SigmaZ = data.SigmaZ
            };
            return new UsblEpochObservations(usbl, geo2d, hdg, pr, elev);
        }
    }

    /// <summary>
    /// One USBL record (type 902) of a Winfrog calibration file; see <see cref="ImportWFData"/>.
    /// </summary>
    public class WfType902Data
    {
        public double Time { get; set; }

        public double Latitude { get; set; }

        public double Longitude { get; set; }

        public double Elevation { get; set; }

        public double Heading { get; set; }

        public double Pitch { get; set; }

        public double Roll { get; set; }

        public string BeaconCode { get; set; }

        public double X { get; set; }

        public double Y { get; set; }

        public double Z { get; set; }

        public double SigmaX { get; set; }

        public double SigmaY { get; set; }

        public double SigmaZ { get; set; }

        public List<WfSystem> Systems { get; } = new List<WfSystem>();

        public List<WfLop> Lops { get; } = new List<WfLop>();

        public static WfType902Data Parse(string[] fields)
        {
            double D(int i) => double.Parse(fields[i], NumberStyles.Float, CultureInfo.InvariantCulture);
            var result = new WfType902Data
            {
                Time = D(1),
                Latitude = D(2),
                Longitude = D(3),
                Elevation = D(4),
                Heading = D(5),
                Pitch = D(6),
                Roll = D(7),
                BeaconCode = fields[8],
                X = D(9),
                Y = D(10),
                Z = D(11),
                SigmaX = D(12),
                SigmaY = D(13),
                SigmaZ = D(14)
            };
            var index = 15;
            var systemCount = int.Parse(fields[index++], CultureInfo.InvariantCulture);
            for (var i = 0; i < systemCount; i++, index += 4)
            {
                result.Systems.Add(new WfSystem { Name = fields[index], XOff = D(index + 1), YOff = D(index + 2), ZOff = D(index + 3) });
            }
            var lopCount = int.Parse(fields[index++], CultureInfo.InvariantCulture);
            for (var i = 0; i < lopCount; i++, index += 2)
            {
                result.Lops.Add(new WfLop { SystemNum = int.Parse(fields[index], CultureInfo.InvariantCulture), Address = fields[index + 1] });
            }
            return result;
        }
    }

    /// <summary>
    /// A positioning system of the vessel and its offsets from the reference point, in metres.
    /// </summary>
    public class WfSystem
    {
        public string Name { get; set; }

        public double XOff { get; set; }

        public double YOff { get; set; }

        public double ZOff { get; set; }
    }

    /// <summary>
    /// A line of position: the index of its system in the record's list, and its address.
    /// </summary>
    public class WfLop
    {
        public int SystemNum { get; set; }

        public string Address { get; set; }
    }
}
