/*
 * Edit screen for a BoresightAngles object. It keeps working copies of the three angles, edits
 * them through properties that raise change notifications, and writes them back to the model only
 * in SaveChanges. RevertChanges reloads the copies from the model, and HasChanges compares the
 * copies against it.
 */
using ElleVo.Common.Units;
using ElleVo.Framework;

namespace ElleVo.NavViewCore.Sensors.ViewModels
{
    public class BoresightAnglesViewModel : SaveableScreen
    {
        /// <summary>
        /// The edited model, which only SaveChanges modifies.
        /// </summary>
        private readonly BoresightAngles angles;
        private Angle beta;
        private Angle alpha;
        private Angle gamma;

        public BoresightAnglesViewModel(BoresightAngles angles) : base(DialogButtons.OkCancel) {
            this.angles = angles;
            // Fills the working values from the model so the copies start equal to it.
            RevertChanges();
        }

        public Angle Beta {
            get { return beta; }
            set {
                beta = value;
                NotifyOfPropertyChange("Beta");
            }
        }

        public Angle Alpha {
            get { return alpha; }
            set {
                alpha = value;
                NotifyOfPropertyChange("Alpha");
            }
        }

        public Angle Gamma {
            get { return gamma; }
            set {
                gamma = value;
                NotifyOfPropertyChange("Gamma");
            }
        }


        public override bool HasChanges() {
            // True as soon as any one working angle differs from the model.
            return Beta != angles.Beta || Alpha != angles.Alpha || Gamma != angles.Gamma;
        }

        public override void SaveChanges() {
            angles.Beta = Beta;
            angles.Alpha = Alpha;
            angles.Gamma = Gamma;
        }

        public override void RevertChanges() {
            // Goes through the property setters so bound views are notified of the reverted
            // values.
            Beta = angles.Beta;
            Alpha = angles.Alpha;
            Gamma = angles.Gamma;
        }
    }
}
