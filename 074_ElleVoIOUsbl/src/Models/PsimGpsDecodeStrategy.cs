/*
 * Decodes PSIMGPS sentences into a geographic position and publishes it twice: once as received
 * and once converted to the working datum. Decode checks the header and builds the sentence with
 * the configured latency, or with a latency recomputed from the message UTC when message time is
 * in use, then hands it to PublishObservations. That method turns either a lat/lon pair or a grid
 * easting/northing into a Geographic2D, publishes an observation on each child data source,
 * attaches both to the sentence and finally raises the new-sentence notification.
 */
#region Using Directives

using System;
using System.Xml.Linq;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Units;
using ElleVo.Geodetics;


using ElleVo.IO.Usbl.DataSentences;
using ElleVo.NavViewCore.Observations;

#endregion

namespace ElleVo.IO.Usbl.Models
{
    public class PsimGpsDecodeStrategy : UsblDecodeStrategy
    {
        public PsimGpsDecodeStrategy(IUniqueName parent)
            : base(parent, "PSIMGPS", typeof(PsimGpsDataSentence), null)
        {
            // Marks this sentence type as carrying its own time so the message-time latency option
            // can be used; no beacon service is passed to the base.
            SetMessageTimeDataAvailable(true);

            // Two child sources hang under the strategy's data source: the position as received
            // and the working-datum position.
            InputGeographic2DDataSource = new DataSource<Geographic2DObservation>(UniqueName.CreateForNamespace(Id, "Input Geo2D", "Input Geo2D"));
            DataSource.AddChild(InputGeographic2DDataSource);

            WorkingGeographic2DDataSource = new DataSource<Geographic2DObservation>(UniqueName.CreateForNamespace(Id, "Working Geo2D", "WorkingGeo2D"));
            DataSource.AddChild(WorkingGeographic2DDataSource);
        }

        /// <summary>
        /// Both XML methods defer to the base, so this strategy persists no settings of its own.
        /// </summary>
        public override XElement ToXElement(XName name)
        {
            return base.ToXElement(name);
        }

        public override void FromXElement(XElement xElement)
        {
            base.FromXElement(xElement);
        }

        public DataSource<Geographic2DObservation> InputGeographic2DDataSource { get; protected set; }

        public DataSource<Geographic2DObservation> WorkingGeographic2DDataSource { get; protected set; }

        public override bool Decode(TimeSpan systemTime, string[] split, byte[] data)
        {
            // Any sentence whose first field does not end with "PSIMGPS" is rejected before
            // parsing.
            if (!split[0].EndsWith("PSIMGPS"))
                return false;

            PsimGpsDataSentence dataSentence = new PsimGpsDataSentence(systemTime, split)
            {
                Latency = ConfiguredLatency,
                Data = data
            };

            var messageTime = dataSentence.MessageUtc;
            // When enabled, latency becomes the difference between system time and the message UTC
            // instead of the fixed configured value.
            if (UseMessageTimeData)
            {
                // substitute corrected latency instead of configured latency - needed for Navigation data latency reporting
                dataSentence.Latency = NmeaSentence.LatencyFromMessageTime(systemTime, dataSentence.MessageUtc);
            }

            PublishObservations(systemTime, dataSentence);
            return true;
        }

        private void PublishObservations(TimeSpan systemTime, PsimGpsDataSentence dataSentence)
        {
            if (dataSentence != null)
            {
                Geographic2D GeoPosition = Geographic2D.Invalid;
                // For geographic sentences NorthField is latitude and EastField longitude;
                // otherwise both are metres in the configured projection and GridToGeo converts
                // them, easting passed first.
                if (dataSentence.IsGeographic)
                {
                    GeoPosition = new Geographic2D(dataSentence.NorthField, dataSentence.EastField);
                }
                else
                {
                    var p2d = new Projected2D(Length.FromMetres(dataSentence.EastField), Length.FromMetres(dataSentence.NorthField));
                    GeoPosition = ProjectedCrs.GridToGeo(p2d);

                }

                // Both sigmas are fixed at zero metres, and the timestamp is the sentence's
                // ActualSystemTime rather than the raw systemTime argument.
                var inputObs = new Geographic2DObservation(dataSentence.ActualSystemTime, GeoPosition,
                    Length.FromMetres(0), Length.FromMetres(0));
                InputGeographic2DDataSource.Publish(inputObs);
                dataSentence.Observations.Add(inputObs);

                // The working observation comes from the same GeoPosition and timestamp, so the
                // two published observations differ only by the datum conversion.
                var workingPosition = ProjectedCrs.ToWorking(GeoPosition);
                var workingObs = new Geographic2DObservation(dataSentence.ActualSystemTime, workingPosition, Length.FromMetres(0), Length.FromMetres(0));
                WorkingGeographic2DDataSource.Publish(workingObs);
                dataSentence.Observations.Add(workingObs);

                // Notification comes last so anything handling it finds both observations already
                // attached to the sentence.
                NotifyNewDataSentence(dataSentence);
            }
        }
    }
}
