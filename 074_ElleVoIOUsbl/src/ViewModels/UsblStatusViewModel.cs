using System;
using System.Windows;
using System.Windows.Threading;
using Caliburn.Micro;
using ElleVo.Common.Units;
using ElleVo.Common.ViewModel;
using ElleVo.IO.Usbl.DataSentences;
using ElleVo.IO.Usbl.Models;
using ElleVo.NavViewCore.Observations.Events;

namespace ElleVo.IO.Usbl.ViewModels
{
    /// <summary>
    /// Keeps a live list of the most recent USBL sentences from a strategy's data source for
    /// display. It subscribes to NewDataSentence in the constructor and unsubscribes in OnDispose.
    /// Each USBL sentence is wrapped in a row view model that copies its values once, so rows do
    /// not change later.
    /// </summary>
    internal class UsblStatusViewModel : RealTimeUIViewModelBase
    {
        protected Dispatcher currentDispatcher;
        private UsblDecodeStrategy strategy;

        public UsblStatusViewModel(string name, UsblDecodeStrategy strategy)
        {
            this.strategy = strategy;
            if (Application.Current != null && Application.Current.Dispatcher != null)
            {
                this.currentDispatcher = Application.Current.Dispatcher;
            }

            ShortName = DisplayName = $@"{name} Status";
            Sentences = new BindableCollection<UsblDataSentenceViewModel>();
            strategy.DataSource.NewDataSentence += OnNewDataSentence;
        }

        private void OnNewDataSentence(object sender, DataSentenceEventArgs e)
        {
            var usblDataSentence = e.DataSentence as UsblDataSentence;
            // Sentences that are not UsblDataSentence are skipped, but the trim below still runs.
            if (usblDataSentence != null) Sentences.Add(new UsblDataSentenceViewModel(usblDataSentence));
            while (Sentences.Count > 100) Sentences.RemoveAt(0);
        }

        public BindableCollection<UsblDataSentenceViewModel> Sentences { get; }

        protected override void UpdateData()
        {
        }

        protected override void OnDispose()
        {
            base.OnDispose();
            // Detaching the handler stops the data source from calling into this view model after
            // disposal.
            if (strategy.DataSource != null) strategy.DataSource.NewDataSentence -= OnNewDataSentence;
        }
    }

    /// <summary>
    /// Immutable snapshot of one USBL sentence; all values are copied in the constructor from the
    /// sentence and its UsblData.
    /// </summary>
    internal class UsblDataSentenceViewModel : BindableObject
    {
        public UsblDataSentenceViewModel(UsblDataSentence datasentence)
        {
            MessageTime = datasentence.MessageTime;
            UtcTime = datasentence.UtcTime;

            Id = datasentence.Id;
            X = datasentence.UsblData.X;
            Y = datasentence.UsblData.Y;
            Z = datasentence.UsblData.Z;
            Range = datasentence.UsblData.Range;
            Bearing = datasentence.UsblData.Bearing;
            VesselHeading = datasentence.UsblData.VesselHeading;
            VesselPitch = datasentence.UsblData.VesselPitch;
            VesselRoll = datasentence.UsblData.VesselRoll;
        }

        public TimeSpan MessageTime { get; }
        public DateTime UtcTime { get; }

        public string Id { get; }

        public Length X { get; }

        public Length Y { get; }

        public Length Z { get; }

        public Length Range { get; }

        public Angle Bearing { get; }

        public Angle VesselHeading { get; }

        public Angle VesselPitch { get; }

        public Angle VesselRoll { get; }
    }
}
