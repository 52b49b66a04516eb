using ElleVo.Common.Units;
using ElleVo.Framework;
using System.Linq;

namespace ElleVo.IO.TrdiPD6.ViewModels
{
    /// <summary>
    /// Represents a configuration view model to configure the given TRDI PD6 Ethernet
    /// DVL BS strategy.
    /// </summary>
    public class TrdiPD6BSStrategyViewModel : SaveableScreen
    {
        // view model properties
        private TrdiPD6BSStrategy strategy;
        /// <summary>
        /// These fields hold edited values apart from the strategy until SaveChanges copies them
        /// over.
        /// </summary>
        private Angle mountingAngle;
        private Angle headingCorrection;
        private double scaleCorrection;

        /// <summary>
        /// Instantiates a new instance of the TrdiPD6BSStrategyViewModel class.
        /// </summary>
        /// <param name="strategy">The TRDI PD6 object to configure.</param>
        public TrdiPD6BSStrategyViewModel(TrdiPD6BSStrategy strategy)
            : base(DialogButtons.All)
        {
            // The strategy must be set before RevertChanges, which reads it to fill the fields.
            this.strategy = strategy;
            // On construction the fields start at their defaults, so every value that differs from
            // the strategy is loaded here.
            RevertChanges();
        }

        /// <summary>
        /// Returns the mounting angle.
        /// </summary>
        public Angle MountingAngle
        {
            get
            {
                return mountingAngle;
            }
            set
            {
                mountingAngle = value;
                NotifyOfPropertyChange("MountingAngle");
            }
        }

        /// <summary>
        /// Returns the heading correction.
        /// </summary>
        public Angle HeadingCorrection
        {
            get
            {
                return headingCorrection;
            }
            set
            {
                headingCorrection = value;
                NotifyOfPropertyChange("HeadingCorrection");
            }
        }

        /// <summary>
        /// Returns the scale correction.
        /// </summary>
        public double ScaleCorrection
        {
            get
            {
                return scaleCorrection;
            }
            set
            {
                scaleCorrection = value;
                NotifyOfPropertyChange("ScaleCorrection");
            }
        }

        #region Methods

        /// <summary>
        /// Returns true if this instance has changes; otherwise, returns false.
        /// </summary>
        /// <returns>True if there are changes; otherwise, false.</returns>
        public override bool HasChanges()
        {
            // Returns on the first difference; the order of the checks does not change the result.
            if (this.strategy.MountingAngle != MountingAngle)
                return true;

            if (this.strategy.HeadingCorrection != HeadingCorrection)
                return true;

            if (this.strategy.ScaleCorrection != ScaleCorrection)
                return true;

            return false;
        }

        /// <summary>
        /// Saves the changes made in the view model back to the underlying object.
        /// </summary>
        public override void SaveChanges()
        {
            // update the configuration options only if it changed
            if (this.strategy.MountingAngle != MountingAngle)
                this.strategy.MountingAngle = new Angle(MountingAngle);

            // update the configuration options only if it changed
            if (this.strategy.HeadingCorrection != HeadingCorrection)
                this.strategy.HeadingCorrection = new Angle(HeadingCorrection);

            // update the configuration option only if it changed
            if (this.strategy.ScaleCorrection != ScaleCorrection)
                this.strategy.ScaleCorrection = scaleCorrection;
        }

        /// <summary>
        /// Reverts all changes back to the source object.
        /// </summary>
        public override void RevertChanges()
        {
            // New Angle instances are made so that edits in the dialog never touch the strategy's
            // own Angle objects, and SaveChanges copies back the same way.
            if (this.strategy.MountingAngle != MountingAngle)
                MountingAngle = new Angle(this.strategy.MountingAngle);

            if (this.strategy.HeadingCorrection != HeadingCorrection)
                HeadingCorrection = new Angle(this.strategy.HeadingCorrection);

            // Scale is a double and is copied by value, so it needs no new instance.
            if (this.strategy.ScaleCorrection != ScaleCorrection)
                ScaleCorrection = this.strategy.ScaleCorrection;
        }

        #endregion
    }
}
