/*
 * Edits one pitch/roll source. On top of the base fields, it holds pitch and roll C-O corrections
 * and their sigmas, loaded from the source's Configuration whenever the source is assigned.
 * Corrections are normalized when set, and sigmas are made positive and clamped to 0–10 degrees,
 * so the stored values may differ from what was entered. Save writes them into the configuration
 * as new Angle objects, CanSave compares them with it, and Revert reloads only those that differ.
 * The WithSigma strings join each correction with its sigma for display.
 */
using System;
using System.Windows;
using ElleVo.Calculations.Models;
using ElleVo.Common;
using ElleVo.Common.Commands;
using ElleVo.Common.ViewModel;
using ElleVo.Common.Helpers;
using ElleVo.Common.Units;
using ElleVo.MathEx;
using ElleVo.NavViewCore.Observations;
using Rect = System.Windows.Rect;

namespace ElleVo.Calculations.ViewModels
{
    public class EditPitchRollSourceViewModel : EditObservationSourceViewModel<PitchRollObservation>
    {

        public EditPitchRollSourceViewModel(PitchRollSource pitchRollSource) : base(pitchRollSource)
        {

        }

        public PitchRollSource PitchRollSource
        {
            // A typed view of the base source; it is null when the source is not a
            // PitchRollSource.
            get { return ObservationSource as PitchRollSource; }
        }

        private Angle pitchCMinusO;
        public Angle CMinusO
        {
            get { return pitchCMinusO; }
            set
            {
                // The raw value is compared before it is normalized, so a value that normalizes to
                // the stored angle still raises a change notice.
                if (value != pitchCMinusO)
                {
                    pitchCMinusO = value.Normalize();
                    OnPropertyChanged("CMinusO");
                }
            }
        }

        private Angle sigmaPitchCMinusO;
        public Angle SigmaCMinusO
        {
            get { return sigmaPitchCMinusO; }
            set
            {
                if (value != sigmaPitchCMinusO)
                {
                    // Made positive and then held within 0° to 10°; for example, 15° is stored as
                    // 10°.
                    sigmaPitchCMinusO = MathHelpers.Clamp(value.NormalizePositive(), Angle.FromDegrees(0), Angle.FromDegrees(10));
                    RaisePropertyChanged("SigmaCMinusO");
                }
            }
        }

        public string CMinusOWithSigma
        {
            get
            {
                // With an empty sigma only the correction is shown; otherwise the text is
                // value±sigma, with the unit string taken from the sigma.
                if (SigmaCMinusO == Angle.Empty)
                {
                    return CMinusO.ToDisplayAngleString();
                }
                return string.Format("{0}±{1}", CMinusO.ToDisplayAngleValueString(), SigmaCMinusO.ToDisplayAngleString());
            }
        }

        private Angle rollCMinusO;
        public Angle CMinusO1
        {
            get { return rollCMinusO; }
            set
            {
                if (value != rollCMinusO)
                {
                    rollCMinusO = value.Normalize();
                    OnPropertyChanged("CMinusO1");
                }
            }
        }

        private Angle sigmaRollCMinusO;
        public Angle SigmaCMinusO1
        {
            get { return sigmaRollCMinusO; }
            set
            {
                if (value != sigmaRollCMinusO)
                {
                    sigmaRollCMinusO = MathHelpers.Clamp(value.NormalizePositive(), Angle.FromDegrees(0), Angle.FromDegrees(10));
                    RaisePropertyChanged("SigmaCMinusO1");
                }
            }
        }

        public string CMinusO1WithSigma
        {
            get
            {
                if (SigmaCMinusO1 == Angle.Empty)
                {
                    return CMinusO1.ToDisplayAngleString();
                }
                return string.Format("{0}±{1}", CMinusO1.ToDisplayAngleValueString(), SigmaCMinusO1.ToDisplayAngleString());
            }
        }

        /// <summary>
        /// Runs from the base constructor through the ObservationSource setter. Loading goes
        /// through the properties, so normalization and the sigma clamp apply to configuration
        /// values as well.
        /// </summary>
        protected override void OnObservationSourceChanged()
        {
            CMinusO = new Angle(PitchRollSource.Configuration.PitchCorrection);
            CMinusO1 = new Angle(PitchRollSource.Configuration.RollCorrection);
            SigmaCMinusO = new Angle(PitchRollSource.Configuration.PitchCorrectionSigma);
            SigmaCMinusO1 = new Angle(PitchRollSource.Configuration.RollCorrectionSigma);
        }

        public override void Save()
        {
            base.Save();

            // Runs after base.Save, so the shared fields and the corrections are written in the
            // same call.
            PitchRollSource.Configuration.PitchCorrection = new Angle(pitchCMinusO);
            PitchRollSource.Configuration.RollCorrection = new Angle(rollCMinusO);
            PitchRollSource.Configuration.PitchCorrectionSigma = new Angle(sigmaPitchCMinusO);
            PitchRollSource.Configuration.RollCorrectionSigma = new Angle(sigmaRollCMinusO);
        }

        public override bool CanSave
        {
            // A stored sigma outside 0–10° loads clamped, so it differs from the configuration and
            // CanSave is true straight away.
            get { return base.CanSave || pitchCMinusO != PitchRollSource.Configuration.PitchCorrection || rollCMinusO != PitchRollSource.Configuration.RollCorrection || sigmaPitchCMinusO != PitchRollSource.Configuration.PitchCorrectionSigma || sigmaRollCMinusO != PitchRollSource.Configuration.RollCorrectionSigma; }
        }

        /// <summary>
        /// Reset goes through the setters, so normalization and clamping are applied again to the
        /// configuration values.
        /// </summary>
        public override void Revert()
        {
            base.Revert();

            if (pitchCMinusO != PitchRollSource.Configuration.PitchCorrection)
            {
                CMinusO = new Angle(PitchRollSource.Configuration.PitchCorrection);
            }
            if (rollCMinusO != PitchRollSource.Configuration.RollCorrection)
            {
                CMinusO1 = new Angle(PitchRollSource.Configuration.RollCorrection);
            }

            if (sigmaPitchCMinusO != PitchRollSource.Configuration.PitchCorrectionSigma)
            {
                SigmaCMinusO = new Angle(PitchRollSource.Configuration.PitchCorrectionSigma);
            }
            if (sigmaRollCMinusO != PitchRollSource.Configuration.RollCorrectionSigma)
            {
                SigmaCMinusO1 = new Angle(PitchRollSource.Configuration.RollCorrectionSigma);
            }
        }
    }
}
