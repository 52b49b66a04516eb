/*
 * Presents one PD3 DVL record as text properties in a single PD3 category for a property grid.
 * Update swaps in each new TrdiPd3 and the private accessor casts it back, so every getter formats
 * the latest record on each read. Apart from time, temperature and reference frame, the values are
 * shown with plain ToString, without the unit helpers used by the PD0 view models.
 */
using System.ComponentModel;
using ElleVo.IO.Trdi.Models;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.IO.Trdi.ViewModels
{
    [DisplayName("TRDI DVL")]
    public class TRdiPd3ViewModel : DataSentenceViewModel
    {
        public TRdiPd3ViewModel(TrdiPd3 pd3)
            : base(pd3)
        {
        }

        /// <summary>
        /// Only a TrdiPd3 replaces the held sentence. Anything else is ignored and the previous
        /// record stays visible.
        /// </summary>
        public override void Update(NavViewCore.Observations.DataSentence dataSentence)
        {
            if (dataSentence is TrdiPd3 typedSentence)
            {
                DataSentence = typedSentence;
            }
        }

        /// <summary>
        /// Browsable(false) keeps this name out of a property grid while still overriding the base
        /// member.
        /// </summary>
        [Browsable(false)]
        public override string Name => "PD3 Velocity";

        /// <summary>
        /// Null when the held sentence is not a TrdiPd3. The getters below dereference it without a
        /// check, so they depend on Update storing only TrdiPd3 values.
        /// </summary>
        private TrdiPd3 TrdiPd3DataSentence => DataSentence as TrdiPd3;


        [Category("PD3")]
        [DisplayName("DVL Time")]
        [Description("Time of pings")]
        public string DvlTime
            => TrdiPd3DataSentence.Time.HasValue ? TrdiPd3DataSentence.Time.ToString() : "--";

        [Category("PD3")]
        [DisplayName("Temperature")]
        [Description("Temperature")]
        public string Temperature => $"{TrdiPd3DataSentence.Temperature:0.00}°";

        [Category("PD3")]
        [DisplayName("Heading")]
        [Description("Heading")]
        public string Heading => TrdiPd3DataSentence.Heading.ToString();

        [Category("PD3")]
        [DisplayName("Pitch")]
        [Description("Pitch")]
        public string Pitch => TrdiPd3DataSentence.Pitch.ToString();

        [Category("PD3")]
        [DisplayName("Roll")]
        [Description("Roll")]
        public string Roll => TrdiPd3DataSentence.Roll.ToString();

        [Category("PD3")]
        [DisplayName("Velocity Coordinate System")]
        [Description("Reference frame for velocity observations")]
        public string VelocityReferenceframe => TrdiPd3DataSentence.IsShipReference
        ? "Ship Reference"
        : "Earth Reference";

        [Category("PD3")]
        [DisplayName("X BottomV elocity")]
        [Description("X Velocity relative to bottom")]
        public string XBottomVelocity => TrdiPd3DataSentence.XBottomVelocity.ToString();

        [Category("PD3")]
        [DisplayName("Y Bottom Velocity")]
        [Description("Y Velocity relative to bottom")]
        public string YBottomVelocity => TrdiPd3DataSentence.YBottomVelocity.ToString();

        [Category("PD3")]
        [DisplayName("Z Bottom Velocity")]
        [Description("Z Velocity relative to bottom")]
        public string ZBottomVelocity => TrdiPd3DataSentence.ZBottomVelocity.ToString();

        [Category("PD3")]
        [DisplayName("X Water Velocity")]
        [Description("X Velocity relative to water column")]
        public string XWaterVelocity => TrdiPd3DataSentence.XWaterVelocity.ToString();

        [Category("PD3")]
        [DisplayName("Y Water Velocity")]
        [Description("Y Velocity relative to water column")]
        public string YWaterVelocity => TrdiPd3DataSentence.YWaterVelocity.ToString();

        [Category("PD3")]
        [DisplayName("Z Water Velocity")]
        [Description("Z Velocity relative to water column")]
        public string ZWaterVelocity => TrdiPd3DataSentence.ZWaterVelocity.ToString();

        [Category("PD3")]
        [DisplayName("Beam 1 Range")]
        [Description("Vertical range from ADCP to bottom of beam 1")]
        public string Beam1Range => TrdiPd3DataSentence.Beam1Range.ToString();

        [Category("PD3")]
        [DisplayName("Beam 2 Range")]
        [Description("Vertical range from ADCP to bottom of beam 2")]
        public string Beam2Range => TrdiPd3DataSentence.Beam2Range.ToString();

        [Category("PD3")]
        [DisplayName("Beam 3 Range")]
        [Description("Vertical range from ADCP to bottom of beam 3")]
        public string Beam3Range => TrdiPd3DataSentence.Beam3Range.ToString();

        [Category("PD3")]
        [DisplayName("Beam 4 Range")]
        [Description("Vertical range from ADCP to bottom of beam 4")]
        public string Beam4Range => TrdiPd3DataSentence.Beam4Range.ToString();

        [Category("PD3")]
        [DisplayName("Beam Average Range")]
        [Description("Average vertical range from ADCP to bottom of 4 beams")]
        public string BeamAverageRange => TrdiPd3DataSentence.BeamAvgRange.ToString();
    }
}
