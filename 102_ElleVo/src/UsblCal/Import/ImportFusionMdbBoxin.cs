using System.Data.OleDb;
using System.IO;
using System.Threading.Tasks;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using ElleVo.UsblCal.Models;

namespace ElleVo.UsblCal.Import
{
    partial class ImportUsblCal
    {
        /// <summary>
        /// Reads the beacons boxed in by a Fusion project database (*.mdb, through the Jet OLE DB
        /// provider) into a finalized calibration that holds no database of its own: each row of
        /// the box-in table becomes a beacon reference starting at the boxed-in position. The table
        /// and column names are not taken from a document of the format: table BoxIn with
        /// BeaconName, Address, Latitude, Longitude (degrees, WGS84), Elevation, SigmaEast,
        /// SigmaNorth, SigmaElevation (metres).
        /// </summary>
        private static async Task<UsblCalibration> ImportFusionMdbBoxinFile(string fileName)
        {
            var config = new UsblCalProcessingConfig
            {
                Name = Path.GetFileNameWithoutExtension(fileName),
                IsFinalized = true
            };
            using (var connection = new OleDbConnection($"Provider=Microsoft.Jet.OLEDB.4.0;Data Source={fileName}"))
            {
                await connection.OpenAsync();
                using (var command = new OleDbCommand(
                           "SELECT BeaconName, Address, Latitude, Longitude, Elevation, SigmaEast, SigmaNorth, SigmaElevation FROM BoxIn",
                           connection))
                using (var reader = await command.ExecuteReaderAsync())
                {
                    while (await reader.ReadAsync())
                    {
                        config.BeaconReferences.Add(new BeaconReferenceConfig
                        {
                            Name = reader.GetString(0),
                            Address = reader.GetString(1),
                            StartingBeaconGeo2D = new Geographic2D(Latitude.FromDegrees(reader.GetDouble(2)), Longitude.FromDegrees(reader.GetDouble(3))),
                            StartingBeaconElevation = Length.FromMetres(reader.GetDouble(4)),
                            StartingBeaconSigmaEast = Length.FromMetres(reader.GetDouble(5)),
                            StartingBeaconSigmaNorth = Length.FromMetres(reader.GetDouble(6)),
                            StartingBeaconSigmaElevation = Length.FromMetres(reader.GetDouble(7))
                        });
                    }
                }
            }
            return new LocalUsblCalFactory(null, 0).Create(config);
        }
    }
}
