/*
 * Edits the gain of a fading memory strategy through a local copy that the constructor loads,
 * HasChanges compares, SaveChanges writes into the wrapped strategy and RevertChanges reloads.
 */
using ElleVo.Common.Filters;

namespace ElleVo.RemoteMotion.ViewModels
{
    internal class FMFilterConfigurationViewModel : FilterConfigurationViewModel
    {
        #region Private members and constructor

        private FMFilterStrategy filterStrategy;

        private double gain;

        public FMFilterConfigurationViewModel(FMFilterStrategy filterStrategy)
        {
            this.filterStrategy = filterStrategy;
            UpdateFromModel();
        }

        #endregion

        #region Public properties

        public override IFilterStrategy FilterStrategy
        {
            get { return filterStrategy; }
        }

        public double Gain
        {
            get { return gain; }
            set
            {
                // Doubles are compared exactly, so any difference, however small, raises a change
                // notification and makes HasChanges true.
                if (gain != value)
                {
                    gain = value;
                    NotifyOfPropertyChange(nameof(Gain));
                }
            }
        }

        #endregion

        #region Public methods

        private void UpdateFromModel()
        {
            Gain = filterStrategy.Gain;
        }

        public override bool HasChanges()
        {
            return !(filterStrategy.Gain == Gain);
        }

        public override void SaveChanges()
        {
            // Mutates the wrapped strategy in place; the parent dialog then passes that same
            // object to the calculation model when the type changed.
            filterStrategy.Gain = Gain;
        }

        public override void RevertChanges()
        {
            UpdateFromModel();
        }

        #endregion
    }
}
