/*
 * Edits the array origin position, depth and rotation of a PSIM LBP decode strategy. Assigning the
 * strategy loads its three values into the page, where edits stay local until SaveChanges writes
 * them back or RevertChanges reloads them. The origin is wrapped in a new Projected2D both on load
 * and on save, so the page and the strategy never hold the same Projected2D instance.
 */
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using ElleVo.Framework;
using ElleVo.Framework.ViewModels;
using ElleVo.IO.Usbl.Models;

namespace ElleVo.IO.Usbl.ViewModels
{
    public class ConfigurePsimLbpViewModel : ConfigurationPageViewModelBase
    {
        #region Fields

        private PsimLbpDecodeStrategy strategy;
        private Projected2D arrayOrignProjected2D;
        private Length arrayOriginDepth;
        private Angle arrayRotation;

        #endregion Fields

        #region Constructor & Destructor

        public ConfigurePsimLbpViewModel(UsblDecodeStrategy strategy, string displayName) : base()
        {
            // A strategy of another type casts to null, which equals the unset field, so the
            // setter loads nothing.
            Strategy = strategy as PsimLbpDecodeStrategy;
            DisplayName = displayName;
        }

        #endregion Constructor & Destructor

        #region Private Properties
        private PsimLbpDecodeStrategy Strategy
        {
            get
            {
                return strategy;
            }
            set
            {
                if (value != strategy)
                {
                    strategy = value;

                    // Loaded only when a different strategy is assigned; RevertChanges reloads the
                    // same three values directly.
                    ArrayOrignProjected2D = new Projected2D(strategy.ArrayOriginProjected2D);
                    ArrayOriginDepth = strategy.ArrayOriginDepth;
                    ArrayRotation = strategy.ArrayRotation;
                }
            }
        }
        #endregion Private Properties
        #region Public Properties
        public Projected2D ArrayOrignProjected2D
        {
            get
            {
                return arrayOrignProjected2D;
            }
            set
            {
                // Unlike depth and rotation, notifies on every assignment, including the same
                // instance.
                arrayOrignProjected2D = value;
                NotifyOfPropertyChange(nameof(ArrayOrignProjected2D));
            }
        }

        public Length ArrayOriginDepth
        {
            get
            {
                return arrayOriginDepth;
            }
            set
            {
                // Depth and rotation skip the notification when the new value compares equal.
                if (value != arrayOriginDepth)
                {
                    arrayOriginDepth = value;
                    NotifyOfPropertyChange(nameof(ArrayOriginDepth));
                }
            }
        }

        public Angle ArrayRotation
        {
            get
            {
                return arrayRotation;
            }
            set
            {
                if (value != arrayRotation)
                {
                    arrayRotation = value;
                    NotifyOfPropertyChange(nameof(ArrayRotation));
                }
            }
        }
        #endregion Public Properties
        #region Public methods
        public override bool IsValid()
        {
            return true;
        }
        public override void SaveChanges()
        {
            // A new instance again, so later edits to the page's origin object do not reach the
            // strategy through a shared instance.
            Strategy.ArrayOriginProjected2D = new Projected2D(ArrayOrignProjected2D);
            Strategy.ArrayOriginDepth = ArrayOriginDepth;
            Strategy.ArrayRotation = ArrayRotation;
        }

        public override void RevertChanges()
        {
            // Reload the page's values from the strategy, discarding any edits.
            ArrayOrignProjected2D = new Projected2D(strategy.ArrayOriginProjected2D);
            // Depth and rotation are assigned as they stand, through setters that notify only on
            // change.
            ArrayOriginDepth = strategy.ArrayOriginDepth;
            ArrayRotation = strategy.ArrayRotation;
        }
        #endregion Public methods
    }
}
