using System.Windows.Media;
using Caliburn.Micro;
using ElleVo.IO.Lodestar.Models;

namespace ElleVo.IO.Lodestar.ViewModels
{
    /// <summary>
    /// A status page of one Lodestar system, refreshed on each dashboard tick through Update; the
    /// overall status is the summary image that each page works out.
    /// </summary>
    internal abstract class LodestarSystemStatusViewModel : Screen
    {
        /// <summary>
        /// The text a field shows until its first sentence arrives.
        /// </summary>
        public const string NoData = "No data";

        private ImageSource overallStatus = Images.UnknownImage;

        protected LodestarSystemStatusViewModel(LodestarSystem lodestarSystem)
        {
            LodestarSystem = lodestarSystem;
        }

        public LodestarSystem LodestarSystem { get; }

        public ImageSource OverallStatus
        {
            get => overallStatus;
            protected set
            {
                if (Equals(overallStatus, value)) return;
                overallStatus = value;
                NotifyOfPropertyChange(nameof(OverallStatus));
            }
        }

        public abstract void Update();
    }
}
