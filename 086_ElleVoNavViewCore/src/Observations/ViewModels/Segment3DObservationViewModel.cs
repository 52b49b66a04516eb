/*
 * Presents a Segment3DToSegment3DObservation as display strings in three groups: range and bearing
 * under "Segment-to-Segment", then the northing, easting, depth and altitude under "Segment 1 CPA"
 * and under "Segment 2 CPA". Every property formats its value through an extension method on each
 * read, so the display shows formatted text rather than unit objects.
 */
using System.ComponentModel;
using ElleVo.Common.Units;

namespace ElleVo.NavViewCore.Observations.ViewModels
{
    [DisplayName("3D Segment to 3D Segment")]
    public class Segment3DObservationViewModel : ObservationViewModel
    {
        public Segment3DObservationViewModel(Segment3DToSegment3DObservation observation)
            : base(observation)
        {
        }

        /// <summary>
        /// This accessor is named SegmentToSegmentObservation rather than after its type. It yields
        /// null if the held observation is any other type, and every property below would then
        /// throw.
        /// </summary>
        private Segment3DToSegment3DObservation SegmentToSegmentObservation =>
            observation as Segment3DToSegment3DObservation; 
        
        [Category("Segment-to-Segment")]
        public string Range => SegmentToSegmentObservation.Range.ToDistanceString();

        [Category("Segment-to-Segment")]
        public string Bearing => SegmentToSegmentObservation.Bearing.ToDisplayAngleString();

        [Category("Segment 1 CPA")]
        public string S1Northing => SegmentToSegmentObservation.S1Projected3D.Northing.ToProjected2DString();

        [Category("Segment 1 CPA")]
        public string S1Easting => SegmentToSegmentObservation.S1Projected3D.Easting.ToProjected2DString();

        /// <summary>
        /// Depth and altitude both use ToElevationString, while northing and easting use
        /// ToProjected2DString, so vertical and horizontal values follow separate formats.
        /// </summary>
        [Category("Segment 1 CPA")]
        public string S1Depth => SegmentToSegmentObservation.S1Projected3D.Depth.ToElevationString();  
        
        [Category("Segment 1 CPA")]
        public string S1Altitude => SegmentToSegmentObservation.S1Altitude.ToElevationString();  
        
        [Category("Segment 2 CPA")]
        public string S2Northing => SegmentToSegmentObservation.S2Projected3D.Northing.ToProjected2DString();

        [Category("Segment 2 CPA")]
        public string S2Easting => SegmentToSegmentObservation.S2Projected3D.Easting.ToProjected2DString();

        [Category("Segment 2 CPA")]
        public string S2Depth => SegmentToSegmentObservation.S2Projected3D.Depth.ToElevationString();  
        
        [Category("Segment 2 CPA")]
        public string S2Altitude => SegmentToSegmentObservation.S2Altitude.ToElevationString();
        
        /// <summary>
        /// A null or other-typed argument is ignored.
        /// </summary>
        public override void Update(Observation observation)
        {
            if (observation is Segment3DToSegment3DObservation obs)
            {
                this.Observation = obs;
            }
        }
    }
}
