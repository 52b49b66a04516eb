/*
 * Feeds Winfrog text through ImportWFData.Read and turns one 902 record into epoch observations
 * with EpochObservationsFrom902. Lines of other record types are not counted, a 902 record that is
 * too short is reported by its line number, and empty input yields no records.
 */
using System;
using System.IO;
using ElleVo.UsblCal.Import;
using Xunit;

namespace ElleVo.UsblCal.Tests
{
    /// <summary>
    /// The Winfrog calibration file's USBL records (902), as ImportWFData reads them.
    /// </summary>
    public class WinfrogImportTests
    {
        /// <summary>
        /// The first 902 record lists two systems, each a name and three offsets, then one LOP with
        /// a system number and an address; the second record stops after two zero counts.
        /// </summary>
        private const string File =
            "901,header line of another record type\n" +
            "902,1709294400.5,57.5,-2.25,1.2,135.0,0.8,-1.1,1205,10.0,-20.0,100.0,0.3,0.4,0.5,2,GPS,1.0,2.0,3.0,USBL,0.0,0.0,-5.0,1,0,DGPS1\n" +
            "902,1709294401.5,57.5001,-2.2501,1.1,136.0,0.7,-1.0,1205,11.0,-19.0,100.5,0.3,0.4,0.5,0,0\n";

        [Fact]
        public void RecordsBecomeArchiveRowsAtTheirTime()
        {
            var data = ImportWFData.Read(new StringReader(File));

            Assert.Equal(2, data.Count);
            Assert.Equal("GPS", data[0].Systems[0].Name);
            Assert.Equal(-5.0, data[0].Systems[1].ZOff);
            Assert.Equal("DGPS1", data[0].Lops[0].Address);
            Assert.Equal(0, data[0].Lops[0].SystemNum);

            // The trailing numbers are data source ids for the observations: the asserts show
            // heading taking the second and USBL the fifth.
            var epoch = ImportWFData.EpochObservationsFrom902(data[0], 1, 2, 3, 4, 5);
            // The .5 fraction of the record's time field arrives as 500 ms.
            var time = new DateTime(2024, 3, 1, 12, 0, 0, 500, DateTimeKind.Utc);
            Assert.Equal(time, epoch.Usbl.UtcTime);
            Assert.Equal(time, epoch.Geo.UtcTime);
            Assert.Equal("1205", epoch.Usbl.Code);
            Assert.Equal(100.0, epoch.Usbl.Z);
            Assert.Equal(0.4, epoch.Usbl.SigmaY);
            Assert.Equal(5, epoch.Usbl.DataSourceId);
            Assert.Equal(57.5, epoch.Geo.Latitude);
            Assert.Equal(4326, epoch.Geo.CrsCode);
            Assert.Equal(135.0, epoch.Hdg.Heading);
            Assert.Equal(2, epoch.Hdg.DataSourceId);
            Assert.Equal(-1.1, epoch.Pr.Roll);
        }

        [Fact]
        public void ShortRecordNamesItsLine()
        {
            var ex = Assert.Throws<InvalidDataException>(() => ImportWFData.Read(new StringReader("902,1709294400\n902,1,2\n")));
            Assert.Contains("line 1", ex.Message);
        }

        [Fact]
        public void FileWithoutRecordsGivesNone()
        {
            Assert.Empty(ImportWFData.Read(new StringReader("")));
        }
    }
}
