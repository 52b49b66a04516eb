/*
 * Acts as the top-level view of one PD0 ensemble. It wraps a TrdiPd0DataSentence and, instead of
 * formatting values itself, hands out the view models of its parts: fixed leader, variable leader,
 * velocity and bottom track. A property display can then expand each one as a nested object.
 * Update swaps in a newer composite sentence.
 */
using System.ComponentModel;
using ElleVo.IO.TrdiPd0.Models;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.IO.TrdiPd0.ViewModels
{
    [DisplayName("TRDI PD0 DVL/ADCP")]
    public class TRdiPd0DataSentenceViewModel : DataSentenceViewModel
    {
        public TRdiPd0DataSentenceViewModel(TrdiPd0DataSentence pd4)
            : base(pd4, null)
        {
        }

        public override void Update(ElleVo.NavViewCore.Observations.DataSentence dataSentence)
        {
            if (dataSentence is TrdiPd0DataSentence e)
            {
                DataSentence = e;
            }
        }

        public override string Name
        { 
            get { return "TrdiPD0"; } 
        }

        /// <summary>
        /// The fixed and variable leader getters have no null check and assume the composite always
        /// carries both sentences.
        /// </summary>
        [Category("Setup")]
        public DataSentenceViewModel FixLeaderViewModel
        {
            get { return (DataSentence as TrdiPd0DataSentence).FixLeaderSentence.ViewModel; }
        }

        [Category("Setup")]
        public DataSentenceViewModel VarLeaderSentence
        {
            get { return (DataSentence as TrdiPd0DataSentence).VarLeaderSentence.ViewModel; }
        }

        [Category("Data")]
        public DataSentenceViewModel VelocityViewModel
        {
            get 
            {
                // Velocity and bottom-track parts are checked first: when the composite lacks one,
                // the property returns null instead of throwing.
                if (DataSentence is TrdiPd0DataSentence && (DataSentence as TrdiPd0DataSentence).VelocityDataSentence != null)
                    return (DataSentence as TrdiPd0DataSentence).VelocityDataSentence.ViewModel;
                else
                    return null;
            }
        }

        [Category("Data")]
        public DataSentenceViewModel BottomTrackViewModel
        {
            get
            {
                if (DataSentence is TrdiPd0DataSentence && (DataSentence as TrdiPd0DataSentence).BottomTrackDataSentence != null)
                    return (DataSentence as TrdiPd0DataSentence).BottomTrackDataSentence.ViewModel;
                else
                    return null;
            }
        }
    }
}
