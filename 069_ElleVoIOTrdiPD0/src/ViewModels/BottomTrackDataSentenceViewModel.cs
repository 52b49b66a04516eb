/*
 * Presents one bottom-track sentence as display strings. Each public getter reads a field of the
 * wrapped sentence through typedDataSentence and formats it on demand, so nothing is cached.
 * Update swaps in a newer bottom-track sentence, and every getter reflects it on its next read.
 */
using ElleVo.IO.TrdiPd0.Models;
using ElleVo.NavViewCore.Observations.ViewModels;
using System.ComponentModel;

namespace ElleVo.IO.TrdiPD0.ViewModels
{
    [DisplayName("Bottom Track Data")]
    public class BottomTrackDataSentenceViewModel : DataSentenceViewModel
    {
        public BottomTrackDataSentenceViewModel(BottomTrackDataSentence model)
            : base(model, null)
        {
            
        }

        /// <summary>
        /// The four velocity getters format Beam1Velocity to Beam4Velocity with one shared speed
        /// formatter, so all beams display alike.
        /// </summary>
        [Category("Data")]
        [DisplayName("Velocity1")]
        [Description("Velocity1")]
        public string Velocity1
        { get { return typedDataSentence.Beam1Velocity.ToSpeedDisplayString(); } }

        [Category("Data")]
        [DisplayName("Velocity2")]
        [Description("Velocity2")]
        public string Velocity2
        { get { return typedDataSentence.Beam2Velocity.ToSpeedDisplayString(); } }

        [Category("Data")]
        [DisplayName("Velocity3")]
        [Description("Velocity3")]
        public string Velocity3
        { get { return typedDataSentence.Beam3Velocity.ToSpeedDisplayString(); } }

        [Category("Data")]
        [DisplayName("Velocity4")]
        [Description("Velocity4")]
        public string Velocity4
        { get { return typedDataSentence.Beam4Velocity.ToSpeedDisplayString(); } }

        [Category("Data")]
        [DisplayName("ReferenceFrame")]
        [Description("Reference")]
        public string Reference
        { get { return typedDataSentence.CoordSysType.ToString(); } }

        /// <summary>
        /// Re-casts the base DataSentence on each read; the constructor and Update here only ever
        /// store a BottomTrackDataSentence, and the getters rely on that.
        /// </summary>
        private BottomTrackDataSentence typedDataSentence
        {
            get { return DataSentence as BottomTrackDataSentence; }
        }

        public override void Update(ElleVo.NavViewCore.Observations.DataSentence dataSentence)
        {
            // Sentences of any other type are ignored, and the current data stays displayed.
            if (dataSentence is BottomTrackDataSentence e)
            {
                DataSentence = e;
            }
        }

        public override string Name 
        {
            get { return "Bottom Track Data"; }
        }
    }
}
