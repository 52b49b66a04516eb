/*
 * Decodes PSONUSBL tracking sentences. The constructor builds two USBL child sources (one created
 * with raw set) plus vessel heading and pitch-roll children. Decode parses the split fields, may
 * replace the configured latency with one derived from the sentence's message time, and then runs
 * the base-class additional-data step followed by USBL processing.
 */
#region Using Directives

using System;
using ElleVo.Acoustics.IO.Usbl;
using ElleVo.Acoustics;
using ElleVo.Common.Interfaces;


using ElleVo.IO.Usbl.DataSentences;
using ElleVo.NavViewCore.Observations;

#endregion

namespace ElleVo.IO.Usbl.Models
{
    //LSBL
    //https://www.link-quest.com/html/lsbl_tm630.htm



    /// <summary>
    /// This is the Link Quest NexGen tracking sentence  
    /// </summary>
    /// <remarks>
    /// </remarks>
    public class PsonUsblDecodeStrategy : UsblDecodeStrategy, IUsblDeviceOffsets
    {
        public PsonUsblDecodeStrategy(IUniqueName parent, IBeaconService beaconService) : base(parent, "PSONUSBL", typeof(PsonUsblDataSentence), beaconService)
        {
            // Enables the message-time latency option for this sentence type.
            SetMessageTimeDataAvailable(true);

            UsblDataSource = UsblDataSource.Create(Id, "USBL");
            DataSource.AddChild(UsblDataSource);

            RawUsblDataSource = UsblDataSource.Create(Id, "USBL-RAW", raw:true);
            DataSource.AddChild(RawUsblDataSource);

            HeadingDataSource = DataSource.AddChild<HeadingObservation>("Vessel Heading");
            PitchRollDataSource = DataSource.AddChild<PitchRollObservation>("Vessel Pitch-Roll");
        }


        /// <summary>
        /// No header check is made here; parsing is left to the PsonUsblDataSentence constructor,
        /// and any exception thrown while parsing or publishing is swallowed and reported as false.
        /// </summary>
        public override bool Decode(TimeSpan systemTime, string[] split, byte[] data)
        {
            try
            {
                

                var dataSentence = new PsonUsblDataSentence(systemTime, split)
                {
                    Latency = ConfiguredLatency,
                    Data = data
                };

                
                if (UseMessageTimeData)
                {
                    // substitute corrected latency instead of configured latency - needed for Navigation data latency reporting
                    dataSentence.Latency = NmeaSentence.LatencyFromMessageTime(systemTime, dataSentence.MessageTime);
                }


                PublishObservations(dataSentence);

                return true;
            }
            catch
            {
            }

            return false;
        }


        private void PublishObservations(PsonUsblDataSentence dataSentence)
        {
            if (dataSentence is null) return;

            // Order matters: additional data is handled first, then the USBL position.
            ProcessAdditionalData(dataSentence, false);

            ProcessUsblData(dataSentence);

        }
    }
}
