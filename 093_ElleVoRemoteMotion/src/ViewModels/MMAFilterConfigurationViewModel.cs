/*
 * Edits the period of a modified moving average strategy by holding a copy that the constructor
 * fills, HasChanges compares, SaveChanges writes into the wrapped strategy and RevertChanges
 * refills.
 */
using ElleVo.Common.Filters;

namespace ElleVo.RemoteMotion.ViewModels
{
    internal class MMAFilterConfigurationViewModel : FilterConfigurationViewModel
    {
        #region Private members and constructor

        private MMAFilterStrategy filterStrategy;

        private int period;

        public MMAFilterConfigurationViewModel(MMAFilterStrategy filterStrategy)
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

        public int Period
        {
            get { return period; }
            set
            {
                // Notifies only on a real change, so RevertChanges with an unchanged period raises
                // no event.
                if (period != value)
                {
                    period = value;
                    NotifyOfPropertyChange(nameof(Period));
                }
            }
        }

        #endregion

        #region Public methods

        private void UpdateFromModel()
        {
            Period = filterStrategy.Period;
        }

        public override bool HasChanges()
        {
            return !(filterStrategy.Period == Period);
        }

        public override void SaveChanges()
        {
            // Changes the wrapped strategy object itself, which may be the very one the
            // calculation model already holds.
            filterStrategy.Period = Period;
        }

        public override void RevertChanges()
        {
            UpdateFromModel();
        }

        #endregion
    }
}
