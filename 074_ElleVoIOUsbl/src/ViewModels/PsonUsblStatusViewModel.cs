/*
 * Keeps a rolling list of the most recent PSONUSBL sentences for display. The constructor
 * subscribes to the strategy's data source, each arriving PSONUSBL sentence is wrapped in a row
 * view model and appended, and the oldest rows are dropped beyond 100. Disposal removes the
 * subscription, so the view model must be disposed to stop receiving sentences.
 */
using Caliburn.Micro;
using ElleVo.Common.ViewModel;
using ElleVo.IO.Usbl.DataSentences;
using ElleVo.IO.Usbl.Models;
using ElleVo.NavViewCore.Observations.Events;
using System.Windows;
using System.Windows.Threading;

namespace ElleVo.IO.Usbl.ViewModels
{
    class PsonUsblStatusViewModel : RealTimeUIViewModelBase
    {
        protected Dispatcher currentDispatcher;
        private PsonUsblDecodeStrategy strategy;

        public PsonUsblStatusViewModel(PsonUsblDecodeStrategy strategy)
        {
            this.strategy = strategy;
            if (Application.Current != null && Application.Current.Dispatcher != null)
            {
                currentDispatcher = Application.Current.Dispatcher;
            }

            ShortName = DisplayName = "PSONUSBL";

            Sentences = new BindableCollection<PsonUsblSentenceStatusViewModel>();
            // strategy.DataSource must already be non-null here; the subscription is the only way
            // rows get added.
            strategy.DataSource.NewDataSentence += OnNewDataSentence;
        }

        private void OnNewDataSentence(object sender, DataSentenceEventArgs e)
        {
            // Sentences of other types add no row.
            if (e.DataSentence is PsonUsblDataSentence psonUsblDataSentence)
            {
                Sentences.Add(new PsonUsblSentenceStatusViewModel(psonUsblDataSentence));
            }

            // Trimming removes from the front, so the list keeps the newest 100: after the 101st
            // sentence is added, index 0 is removed and the count returns to 100.
            while (Sentences.Count > 100)
            {
                Sentences.RemoveAt(0);
            }
        }

        public BindableCollection<PsonUsblSentenceStatusViewModel> Sentences { get; }

        /// <summary>
        /// Empty because rows are pushed by the NewDataSentence event instead of being refreshed on
        /// the base class's update cycle.
        /// </summary>
        protected override void UpdateData()
        {
        }

        protected override void OnDispose()
        {
            base.OnDispose();
            // The null check guards against a data source cleared after construction, since
            // unsubscribing would otherwise throw.
            if (strategy.DataSource != null)
            {   
                strategy.DataSource.NewDataSentence -= OnNewDataSentence;
            }
        }
    }

    class PsonUsblSentenceStatusViewModel : UsblDataSentenceViewModel
    {
        public PsonUsblSentenceStatusViewModel(PsonUsblDataSentence datasentence)
            : base(datasentence)
        {
            // ExpectedAccuracy is read once at construction, so each row keeps the value from its
            // own sentence.
            ExpectedAccuracy = datasentence.ExpectedAccuracy;
        }

        public Common.Units.Length ExpectedAccuracy { get; }
    }
}
