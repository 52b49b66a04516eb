/*
 * Edits one heading source: a heading correction (C-O), its sigma, and the strategy's own
 * configuration view model. The angles are copied from the source's configuration when the source
 * is set and written back on Save. CanSave and Revert compare the copies with that configuration.
 */
using ElleVo.Calculations.Models;
using ElleVo.Common.Helpers;
using ElleVo.Common.Units;
using ElleVo.Common.ViewModel;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.Calculations.ViewModels
{
    public class EditHeadingSourceViewModel : EditObservationSourceViewModel<HeadingObservation>
    {
        Angle cMinusO;
        Angle sigmaCMinusO;
        
        public EditHeadingSourceViewModel(HeadingSource headingSource)
            : base(headingSource)
        {
        }

        public HeadingSource HeadingSource
        {
            get { return ObservationSource as HeadingSource; }
        }

        public Angle CMinusO
        {
            get
            {
                return cMinusO;
            }
            set
            {
                if (value != cMinusO)
                {
                    // Stored normalized. The inequality test uses the raw value, so an
                    // unnormalized equivalent still reassigns the field and raises the
                    // notification.
                    cMinusO = value.Normalize();

                    OnPropertyChanged("CMinusO");
                }
            }
        }

        public Angle SigmaCMinusO
        {
            get
            {
                return sigmaCMinusO;
            }
            set
            {
                if (value != sigmaCMinusO)
                {
                    // Normalized, then clamped to the range from zero to 10 degrees; e.g. a value
                    // of 15° is stored as 10°.
                    sigmaCMinusO = MathHelpers.Clamp(value.Normalize(), Angle.Empty, Angle.FromDegrees(10));
                    RaisePropertyChanged("SigmaCMinusO");
                }
            }
        }

        public string CMinusOWithSigma
        {
            get
            {
                // With zero sigma only the correction is shown; otherwise it is shown as
                // value±sigma, with the unit text only on the sigma.
                if (SigmaCMinusO == Angle.Empty)
                {
                    return CMinusO.ToDisplayAngleString();
                }
                else
                {
                    return string.Format("{0}±{1}", CMinusO.ToDisplayAngleValueString(), SigmaCMinusO.ToDisplayAngleString());
                }
            }
        }

        public SaveableViewModelBase StrategyConfigViewModel
        {
            get; protected set;
        }

        protected override void OnObservationSourceChanged()
        {
            // Goes through the setters, so normalization and clamping also apply to the values
            // loaded from configuration.
            CMinusO = new Angle(HeadingSource.Configuration.HeadingCorrection);
            SigmaCMinusO = new Angle(HeadingSource.Configuration.SigmaHeadingCorrection);
            StrategyConfigViewModel = HeadingSource.ObservationStrategy.ViewModel;
        }

        public override void Save()
        {
            HeadingSource.Configuration.HeadingCorrection = new Angle(cMinusO);
            HeadingSource.Configuration.SigmaHeadingCorrection = new Angle(sigmaCMinusO);

            // The strategy's configuration is saved together with the angles and before base.Save.
            if (StrategyConfigViewModel != null)
            {
                StrategyConfigViewModel.Save();
            }

            base.Save();
        }

        public override bool CanSave
        {
            get
            {
                // True when the base has pending edits, either angle differs from the
                // configuration, or the strategy configuration has its own pending changes.
                return
                    base.CanSave ||
                    (cMinusO != HeadingSource.Configuration.HeadingCorrection) ||
                    (sigmaCMinusO != HeadingSource.Configuration.SigmaHeadingCorrection) ||
                    ((StrategyConfigViewModel != null) && StrategyConfigViewModel.CanSave);
            }
        }

        public override void Revert()
        {
            base.Revert();

            // Each angle is reset through its setter and only when it differs, so listeners are
            // notified only for values that change.
            if (cMinusO != HeadingSource.Configuration.HeadingCorrection)
            {
                CMinusO = new Angle(HeadingSource.Configuration.HeadingCorrection);
            }

            if (sigmaCMinusO != HeadingSource.Configuration.SigmaHeadingCorrection)
            {
                SigmaCMinusO = new Angle(HeadingSource.Configuration.SigmaHeadingCorrection);
            }
        }
    }
}
