/*
 * Shows a SegmentTrackObservation's range, bearing, along-line and off-line values as formatted
 * strings in the "Segment Track" category.
 */
using System.ComponentModel;
using ElleVo.Common.Units;

namespace ElleVo.NavViewCore.Observations.ViewModels
{
    [DisplayName("Track to Segment")]
    public class SegmentTrackObservationViewModel : ObservationViewModel
    {
        public SegmentTrackObservationViewModel(SegmentTrackObservation observation)
            : base(observation)
        {
        }

        private SegmentTrackObservation SegmentTrackObservation =>
            observation as SegmentTrackObservation;
        
        /// <summary>
        /// Range, AlongLine and OffLine all go through ToDistanceString, and Bearing through
        /// ToDisplayAngleString; the text is recomputed on every read.
        /// </summary>
        [Category("Segment Track")]
        public string Range => SegmentTrackObservation.Range.ToDistanceString();

        [Category("Segment Track")]
        public string Bearing => SegmentTrackObservation.Bearing.ToDisplayAngleString();

        [Category("Segment Track")]
        public string AlongLine => SegmentTrackObservation.AlongLine.ToDistanceString();

        [Category("Segment Track")]
        public string OffLine => SegmentTrackObservation.OffLine.ToDistanceString();

        /// <summary>
        /// Assigns only a SegmentTrackObservation; null and other types are ignored.
        /// </summary>
        public override void Update(Observation observation)
        {
            if (observation is SegmentTrackObservation obs)
            {
                this.Observation = obs;
            }
        }
    }
}
