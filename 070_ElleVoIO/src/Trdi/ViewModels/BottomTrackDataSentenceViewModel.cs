namespace ElleVo.IO.Trdi.ViewModels
{
    using ElleVo.IO.Trdi.Models;
    using ElleVo.NavViewCore.Observations;
    using ElleVo.NavViewCore.Observations.ViewModels;
    using System.ComponentModel;

    /// <summary>
    /// Property view of the bottom-track part of a PD0 ensemble: the four beam velocities and the
    /// coordinate system they are given in.
    /// </summary>
    [DisplayName("Bottom Track Data")]
    public class BottomTrackDataSentenceViewModel : DataSentenceViewModel
    {
        public BottomTrackDataSentenceViewModel(BottomTrackDataSentence model) : base(model)
        {
        }

        [Category("Data"), DisplayName("Velocity1"), Description("Velocity1")]
        public string Velocity1 => typedDataSentence.Beam1Velocity.ToSpeedDisplayString();

        [Category("Data"), DisplayName("Velocity2"), Description("Velocity2")]
        public string Velocity2 => typedDataSentence.Beam2Velocity.ToSpeedDisplayString();

        [Category("Data"), DisplayName("Velocity3"), Description("Velocity3")]
        public string Velocity3 => typedDataSentence.Beam3Velocity.ToSpeedDisplayString();

        [Category("Data"), DisplayName("Velocity4"), Description("Velocity4")]
        public string Velocity4 => typedDataSentence.Beam4Velocity.ToSpeedDisplayString();

        [Category("Data"), DisplayName("ReferenceFrame"), Description("Reference")]
        public string Reference => typedDataSentence.CoordSysType.ToString();

        private BottomTrackDataSentence typedDataSentence => DataSentence as BottomTrackDataSentence;

        /// <summary>
        /// Other sentence types are ignored, which keeps the last bottom-track reading on show.
        /// </summary>
        public override void Update(DataSentence dataSentence)
        {
            if (dataSentence is BottomTrackDataSentence @value)
            {
                DataSentence = @value;
            }
        }

        public override string Name => "Bottom Track Data";
    }
}
