using System;
using ElleVo.Common.Commands;
using ElleVo.Common.ViewModel;
using ElleVo.DataArchive.Models;

namespace ElleVo.DataArchive.ViewModels
{
    /// <summary>
    /// View model for showing a row of status information about an observation collector,
    /// shown while a data archive is running.
    /// </summary>
    class ObservationCollectorViewModel : ViewModelBase
    {
        public ObservationCollectorViewModel(IObservationCollector observationCollector)
        {
            if (observationCollector == null) throw new ArgumentNullException();
            this.observationCollector = observationCollector;
        }
        private readonly IObservationCollector observationCollector;

        /// <summary>
        /// The name of the observation collector
        /// </summary>
        public string Name 
        {
            get
            {
                var name = new System.Text.StringBuilder();
                // Indent two spaces per tree level so the rows look like a hierarchy.
                for (var i = 0; i < observationCollector.DataSource.Level; i++)
                {
                    name.Append("  ");
                }

                name.Append(observationCollector.Name);
                return name.ToString();
            }
        }

        private int accepted;
        /// <summary>
        /// The number of observations accepted
        /// </summary>
        public int Accepted 
        {
            get { return accepted; } 
            set
            {
                if (value != accepted)
                {
                    accepted = value;
                    RaisePropertyChanged("Accepted");
                }
            }
        }

        private int rejected;
        /// <summary>
        /// The number of observations rejected
        /// </summary>
        public int Rejected 
        {
            get { return rejected; } 
            set
            {
                if (value != rejected)
                {
                    rejected = value;
                    RaisePropertyChanged("Rejected");
                }
            }
        }

        private int filtered;
        /// <summary>
        /// The number of observations filtered (and discarded without storage)
        /// </summary>
        public int Filtered 
        {
            get { return filtered; } 
            set
            {
                if (value != filtered)
                {
                    filtered = value;
                    RaisePropertyChanged("Filtered");
                }
            }
        }

        /// <summary>
        /// Called periodically to update the count.  This must be called
        /// on the main UI thread.
        /// </summary>
        public void UpdateData()
        {
            // Copies the counts from the collector; each setter raises a change only when its
            // value changed.
            Accepted = observationCollector.Accepted;
            Rejected = observationCollector.Rejected;
            Filtered = observationCollector.Filtered;
        }
    }
}
