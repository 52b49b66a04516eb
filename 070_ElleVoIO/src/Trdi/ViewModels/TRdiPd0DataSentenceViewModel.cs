/*
 * Shows a whole PD0 ensemble by exposing the view models of its sections as nested properties. The
 * fixed and variable leaders sit under Setup, and velocity and bottom track sit under Data. Update
 * swaps the ensemble, and each getter asks the current sections for their own view models.
 */
using System.ComponentModel;
using ElleVo.IO.Trdi.Models;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.IO.Trdi.ViewModels
{
    [DisplayName("TRDI PD0 DVL/ADCP")]
    public class TRdiPd0DataSentenceViewModel : DataSentenceViewModel
    {
        public TRdiPd0DataSentenceViewModel(TrdiPd0DataSentence pd4)
            : base(pd4)
        {
        }

        public override void Update(NavViewCore.Observations.DataSentence dataSentence)
        {
            if (dataSentence is TrdiPd0DataSentence typedSentence)
            {
                DataSentence = typedSentence;
            }
        }

        public override string Name => "TrdiPD0";

        [Category("Setup")]
        public DataSentenceViewModel FixLeaderViewModel => (DataSentence as TrdiPd0DataSentence).FixLeaderSentence.ViewModel;

        [Category("Setup")]
        public DataSentenceViewModel VarLeaderSentence => (DataSentence as TrdiPd0DataSentence).VarLeaderSentence.ViewModel;

        [Category("Data")]
        public DataSentenceViewModel VelocityViewModel => (DataSentence is TrdiPd0DataSentence && ((TrdiPd0DataSentence)DataSentence).VelocityDataSentence != null) ?
                ((TrdiPd0DataSentence)DataSentence).VelocityDataSentence.ViewModel : null;

        [Category("Data")]
        public DataSentenceViewModel BottomTrackViewModel => (DataSentence is TrdiPd0DataSentence && ((TrdiPd0DataSentence)DataSentence).BottomTrackDataSentence != null) ?
               ((TrdiPd0DataSentence)DataSentence).BottomTrackDataSentence.ViewModel : null;
    }
}
