/*
 * Edits the rejection multipliers of a KalmanRejectFilter, one per observation type, in a dialog
 * with OK, Cancel and Apply. All edits go to a private copy; HasChanges compares that copy with
 * the caller's filter, SaveChanges writes it back, and RevertChanges rebuilds the copy from the
 * filter. Each multiplier has a description that reads Accept All for 0 and otherwise names the
 * multiple of σ at which data is rejected.
 */
using Caliburn.Micro;
using ElleVo.Framework;
using ElleVo.IO.Lodestar.Config;

namespace ElleVo.IO.Lodestar.ViewModels
{
    class KalmanRejectFilterViewModel : SaveableScreen
    {
        private readonly KalmanRejectFilter model;
        /// <summary>
        /// Not readonly because RevertChanges replaces it with a fresh copy.
        /// </summary>
        private KalmanRejectFilter local;
        public KalmanRejectFilterViewModel(KalmanRejectFilter filter) : base(DialogButtons.OkCancelApply)
        {
            model = filter;
            // Copying means Cancel leaves the caller's filter untouched.
            local = new KalmanRejectFilter(model);
        }

        public BindableCollection<int> AvailableMultipliers { get; }

        /// <summary>
        /// Each setter notifies both the value and its description, since the description is
        /// derived from it; there is no equality check, so every assignment notifies.
        /// </summary>
        public int GPS
        {
            get => local.GPS;
            set
            {
                local.GPS = value;
                NotifyOfPropertyChange(nameof(GPS));
                NotifyOfPropertyChange(nameof(GpsDescription));
            }
        }

        /// <summary>
        /// For example 3 gives "Reject data at 3 x σ" and 0 gives "Accept All".
        /// </summary>
        public string GpsDescription => GPS == 0 ? "Accept All" : $"Reject data at {GPS} x σ";

        public int USBL
        {
            get => local.USBL;
            set
            {
                local.USBL = value;
                NotifyOfPropertyChange(nameof(USBL));
                NotifyOfPropertyChange(nameof(UsblDescription));
            }
        }

        public string UsblDescription => USBL == 0 ? "Accept All" : $"Reject data at {USBL} x σ";

        public int LBL
        {
            get => local.LBL;
            set
            {
                local.LBL = value;
                NotifyOfPropertyChange(nameof(LBL));
                NotifyOfPropertyChange(nameof(LblDescription));
            }
        }

        public string LblDescription => LBL == 0 ? "Accept All" : $"Reject data at {LBL} x σ";

        public int DVL
        {
            get => local.DVL;
            set
            {
                local.DVL = value;
                NotifyOfPropertyChange(nameof(DVL));
                NotifyOfPropertyChange(nameof(DvlDescription));
            }
        }

        public string DvlDescription => DVL == 0 ? "Accept All" : $"Reject data at {DVL} x σ";

        public int PRESS
        {
            get => local.PRESS;
            set
            {
                local.PRESS = value;
                NotifyOfPropertyChange(nameof(PRESS));
                NotifyOfPropertyChange(nameof(PressDescription));
            }
        }

        public string PressDescription => PRESS == 0 ? "Accept All" : $"Reject data at {PRESS} x σ";

        public int SUSBL
        {
            get => local.SUSBL;
            set
            {
                local.SUSBL = value;
                NotifyOfPropertyChange(nameof(SUSBL));
                NotifyOfPropertyChange(nameof(SUsblDescription));
            }
        }

        public string SUsblDescription => SUSBL == 0 ? "Accept All" : $"Reject data at {SUSBL} x σ";

        public int XPOS
        {
            get => local.XPOS;
            set
            {
                local.XPOS = value;
                NotifyOfPropertyChange(nameof(XPOS));
                NotifyOfPropertyChange(nameof(XPosDescription));
            }
        }

        public string XPosDescription => XPOS == 0 ? "Accept All" : $"Reject data at {XPOS} x σ";

        public int ZUPT
        {
            get => local.ZUPT;
            set
            {
                local.ZUPT = value;
                NotifyOfPropertyChange(nameof(ZUPT));
                NotifyOfPropertyChange(nameof(ZuptDescription));
            }
        }

        public string ZuptDescription => ZUPT == 0 ? "Accept All" : $"Reject data at {ZUPT} x σ";


        /// <summary>
        /// Depends on KalmanRejectFilter's Equals to compare the copy with the model.
        /// </summary>
        public override bool HasChanges() => !local.Equals(model);

        public override void SaveChanges()
        {
            // The model field is readonly, so the caller's instance is updated in place rather
            // than replaced.
            model.UpdateFrom(local);
        }

        public override void RevertChanges()
        {
            local = new KalmanRejectFilter(model);
            // Refresh notifies every property, so all values and descriptions are re-read from the
            // new copy.
            Refresh();
        }
    }
}
