/*
 * Decodes $RFDAT sentences into MhiRovDataSentence objects and fans each one out to a vessel data
 * source and two target data sources, one for the ROV and one for GPS3, before handing it to the
 * base class's USBL processing. The constructor builds and attaches every child before any Decode
 * call, and PublishObservations then uses them without null checks. Decode returns false instead
 * of throwing when parsing or publishing fails.
 */
using System;
using System.Text;
using ElleVo.Acoustics;
using ElleVo.Acoustics.IO.Usbl;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.IO.Usbl.DataSentences;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.IO.Usbl.Models
{
    // Format 2.7.8
    // Frame Mode : ,01,
    // MHI square root
    // MBL

    // $RFDAT, 134640.0, 1,1, 0, 0, 27.2, 60.0, 28.0, 00, 2, 1,0.765,2,0,3231.851003,-07951.20342,10.0,447.4,852.2,87.4,
    // 1.2,-0.1,-0.3,31,1,
    // $RFDAT, 134645.7, 1,1, 6,22,  6.4, 60.0, 28.0, 01, 2, 1,0.791,2,0,3231.855230,-07951.20768, 0.6,141.0,685.1,82.9,
    // 2.0, 2.0, 6.0,32,1,

    /// <summary>
    ///     $RFDAT Message-Type Sentence:
    /// </summary>
    /// <remarks>
    ///     USBL target data
    /// </remarks>
    [Serializable]
    public class MhiRovDecodeStrategy : UsblDecodeStrategy, IUsblDeviceOffsets
    {
        #region Public Constructors

        public MhiRovDecodeStrategy(IUniqueName parent, IBeaconService beaconService)
            : base(parent, "MHI ROV", typeof(MhiRovDataSentence), beaconService)
        {
            SetMessageTimeDataAvailable(true);

            UsblDataSource = UsblDataSource.Create(Id, "USBL");
            DataSource.AddChild(UsblDataSource);

            // Child names are namespaced under the parent's Id, giving separate Vessel, ROV and
            // GPS3 sources built from MhiVesselDataSource and MhiDataSource.
            VesselDataSource = new MhiVesselDataSource(UniqueName.CreateForNamespace(parent.Id, "Vessel"));
            DataSource.AddChild(VesselDataSource);

            RovDataSource = new MhiDataSource(UniqueName.CreateForNamespace(parent.Id, "ROV"));
            DataSource.AddChild(RovDataSource);

            Gps3DataSource = new MhiDataSource(UniqueName.CreateForNamespace(parent.Id, "GPS3"));
            DataSource.AddChild(Gps3DataSource);

            PitchRollDataSource = DataSource.AddChild<PitchRollObservation>("Vessel Pitch-Roll");
            OperationalStatusDataSource = DataSource.AddChild<StringObservation>("OperationalStatus", "Operational Status");
        }

        #endregion Public Constructors

        /// <summary>
        /// Each access builds a new byte array from ASCII text; ", 1,1," is the text that follows
        /// the time field in the sample lines above.
        /// </summary>
        public static byte[] StartBytes => Encoding.ASCII.GetBytes(", 1,1,");
        /// <summary>
        /// Four spaces as ASCII bytes, also rebuilt on every access.
        /// </summary>
        public static byte[] EndBytes => Encoding.ASCII.GetBytes("    ");

        public MhiVesselDataSource VesselDataSource { get; }
        public MhiDataSource RovDataSource { get; }
        public MhiDataSource Gps3DataSource { get; }

        public DataSource<StringObservation> OperationalStatusDataSource { get; }

        #region Override Methods

        public override bool Decode(TimeSpan systemTime, string[] split, byte[] data)
        {
            try
            {
                var dataSentence = new MhiRovDataSentence(systemTime, split)
                {
                    Latency = ConfiguredLatency,
                    Data = data
                };

                // The configured latency is the default. When message time is in use, it is
                // replaced by a latency computed from systemTime and the sentence's own
                // MessageTime.
                if (UseMessageTimeData)
                {
                    dataSentence.Latency = NmeaSentence.LatencyFromMessageTime(systemTime, dataSentence.MessageTime);
                }

                PublishObservations(dataSentence);
                return true;
            }
            catch
            {
                // Any exception from parsing or publishing ends here as false; observations
                // published before the failure are not withdrawn.
                return false;
            }
        }

        #endregion Override Methods

        #region Private Methods

        private void PublishObservations(MhiRovDataSentence dataSentence)
        {
            if (dataSentence == null)
                return;

            // Vessel values go first, then operational status, ROV and GPS3. The base-class steps
            // run only after all MHI children have received this sentence.
            VesselDataSource.Publish(dataSentence);

            OperationalStatusDataSource.Publish(new StringObservation(dataSentence.ActualSystemTime, 
                                                                      dataSentence.OperationalStatus.ToString()));

            RovDataSource.PublishRov(dataSentence);

            Gps3DataSource.PublishGps3(dataSentence);

            ProcessAdditionalData(dataSentence);
            ProcessUsblData(dataSentence);
        }

        #endregion Private Methods
    }
}
