/*
 * Presents one velocity sentence as display strings. The four velocity getters format AvgVelocity1
 * to AvgVelocity4 with the speed formatter, and Reference prints the coordinate-system type.
 * Values are read from the wrapped sentence on every access, and Update replaces that sentence
 * when a newer VelocityDataSentence arrives.
 */
using ElleVo.IO.TrdiPd0.Models;
using ElleVo.NavViewCore.Observations.ViewModels;
using System.ComponentModel;

namespace ElleVo.IO.TrdiPD0.ViewModels
{
    [DisplayName("Velocity Data")]
    public class VelocityDataSentenceViewModel : DataSentenceViewModel
    {
        public VelocityDataSentenceViewModel(VelocityDataSentence model)
            : base(model, null)
        {
            
        }

        [Category("Data")]
        [DisplayName("Velocity1")]
        [Description("Velocity1")]

        public string Velocity1
        { get { return typedDataSentence.AvgVelocity1.ToSpeedDisplayString(); } }

        [Category("Data")]
        [DisplayName("Velocity2")]
        [Description("Velocity2")]
        public string Velocity2
        { get { return typedDataSentence.AvgVelocity2.ToSpeedDisplayString(); } }

        [Category("Data")]
        [DisplayName("Velocity3")]
        [Description("Velocity3")]
        public string Velocity3
        { get { return typedDataSentence.AvgVelocity3.ToSpeedDisplayString(); } }

        [Category("Data")]
        [DisplayName("Velocity4")]
        [Description("Velocity4")]
        public string Velocity4
        { get { return typedDataSentence.AvgVelocity4.ToSpeedDisplayString(); } }

        /// <summary>
        /// Formatted the same way as BottomTrackDataSentenceViewModel.Reference, so both parts show
        /// their frame alike.
        /// </summary>
        [Category("Data")]
        [DisplayName("ReferenceFrame")]
        [Description("Reference")]
        public string Reference
        { get { return typedDataSentence.CoordSysType.ToString(); } }

        /// <summary>
        /// Cast on each access; the constructor and Update here store only a VelocityDataSentence,
        /// and the getters assume that.
        /// </summary>
        private VelocityDataSentence typedDataSentence
        {
            get { return DataSentence as VelocityDataSentence; }
        }

        public override void Update(ElleVo.NavViewCore.Observations.DataSentence dataSentence)
        {
            // Any other type is ignored, and the last velocity sentence stays displayed.
            if (dataSentence is VelocityDataSentence e)
            {
                DataSentence = e;
            }
        }

        public override string Name
        {
            get { return "Velocity Data"; }
        }
    }
}
