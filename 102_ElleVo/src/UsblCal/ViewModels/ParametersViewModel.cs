/*
 * Edits a calibration's processing config and results on working instances built from the
 * calibration, so the calibration itself changes only on save or reset. Each bound property reads
 * and writes one of these working instances and raises its own change notification. HasChanges
 * compares the working instances with the calibration's. Reset pushes the edited config and empty
 * results into the calibration, reprocesses its epochs, then rebuilds the working instances from
 * the calibration. A statistics child screen is activated and deactivated together with this
 * screen.
 */
using ElleVo.Common.Commands;
using ElleVo.Common.ViewModel;
using ElleVo.Framework;
using ElleVo.UsblCal.Models;
using System;
using System.Security.Policy;
using System.Threading.Tasks;
using System.Windows.Input;

namespace ElleVo.UsblCal.ViewModels
{
    public class ParametersViewModel : AsyncSaveableScreen
    {
        private UsblCalProcessingResults results;
        private UsblCalProcessingConfig config;
        private UsblCalibration cal;
        private AsyncDelegateCommand resetCommand;

        public ParametersViewModel(UsblCalibration cal, DialogButtons buttons = DialogButtons.None) : base(buttons)
        {
            this.DisplayName = "Calibration Parameters";
            this.cal = cal;
            // The working instances are built from the calibration's own config and results, so
            // property edits reach the calibration only when it is saved or reset.
            results = new UsblCalProcessingResults(this.cal.Results);
            config = new UsblCalProcessingConfig(this.cal.Config);
            Stats = new CalibrationStatsViewModel(cal);

            this.IsReadOnly = false;
            this.ShowResetButton = true;

            RevertChanges();
        }

        protected override void OnActivate()
        {
            base.OnActivate();
            // Stats is not conducted by a Caliburn conductor, so this screen forwards its own
            // activation to it.
            Caliburn.Micro.ScreenExtensions.TryActivate(Stats);
        }

        protected override void OnDeactivate(bool close)
        {
            base.OnDeactivate(close);
            // The close flag is passed on so Stats is closed, not just deactivated, when this
            // screen closes.
            Caliburn.Micro.ScreenExtensions.TryDeactivate(Stats, close);
        }

        public CalibrationStatsViewModel Stats { get; set; }

        public bool ShowResetButton { get; set; }

        public bool IsReadOnly { get; set; }

        public ElleVo.Common.Units.Angle DeltaH
        {
            get { return results.DeltaH; }
            set
            {
                results.DeltaH = value;
                NotifyOfPropertyChange(nameof(DeltaH));
            }
        }

        public ElleVo.Common.Units.Angle DeltaP
        {
            get { return results.DeltaP; }
            set
            {
                results.DeltaP = value;
                NotifyOfPropertyChange(nameof(DeltaP));
            }
        }

        public ElleVo.Common.Units.Angle DeltaR
        {
            get { return results.DeltaR; }
            set
            {
                results.DeltaR = value;
                NotifyOfPropertyChange(nameof(DeltaR));
            }
        }

        /// <summary>
        /// Unlike the other properties this one edits the working config, not the working results,
        /// so it is the one setting that Reset carries into the calibration.
        /// </summary>
        public bool CalculateScale
        {
            get => config.CalculateScale;
            set
            {
                config.CalculateScale = value;
                NotifyOfPropertyChange(nameof(CalculateScale));
            }
        }

        public double Scale
        {
            get { return results.Scale; }
            set
            {
                results.Scale = value;
                NotifyOfPropertyChange(nameof(Scale));
            }
        }

        public ElleVo.Common.Units.Angle SigmaDeltaH
        {
            get { return results.SigmaDeltaH; }
            set
            {
                results.SigmaDeltaH = value;
                NotifyOfPropertyChange(nameof(SigmaDeltaH));
            }
        }

        public ElleVo.Common.Units.Angle SigmaDeltaP
        {
            get { return results.SigmaDeltaP; }
            set
            {
                results.SigmaDeltaP = value;
                NotifyOfPropertyChange(nameof(SigmaDeltaP));
            }
        }

        public ElleVo.Common.Units.Angle SigmaDeltaR
        {
            get { return results.SigmaDeltaR; }
            set
            {
                results.SigmaDeltaR = value;
                NotifyOfPropertyChange(nameof(SigmaDeltaR));
            }
        }

        public double SigmaScale
        {
            get { return results.SigmaScale; }
            set
            {
                results.SigmaScale = value;
                NotifyOfPropertyChange(nameof(SigmaScale));
            }
        }

        public ICommand ResetCommand
        {
            get
            {
                if (resetCommand == null)
                {
                    // Created lazily once; CanReset always returns true, so the command is never
                    // disabled.
                    resetCommand = new AsyncDelegateCommand(() => Reset(), () => CanReset());
                }
                return resetCommand;
            }
        }

        /// <summary>
        /// Order matters. The working results are replaced with a new instance and the edited
        /// config is written into the calibration first, so UpdateEpochs(true) reprocesses with the
        /// user's settings. NotifyChanged runs only after the awaited reprocessing finishes.
        /// RevertChanges then rebuilds both working instances from the calibration, so the screen
        /// shows what the reprocessing produced.
        /// </summary>
        private async Task Reset()
        {
            results = new UsblCalProcessingResults();

            cal.Config.UpdatePropertiesFrom(config);
            cal.UpdateResults(results);
            await cal.UpdateEpochs(true);
            cal.NotifyChanged();

            RevertChanges();
        }

        public bool CanReset()
        {
            return true;
        }

        /// <summary>
        /// Each working instance is compared with its counterpart in the calibration by Equals. A
        /// difference in either one counts as a change.
        /// </summary>
        public override bool HasChanges()
        {
            if (!config.Equals(cal.Config)) { return true; }
            if (!results.Equals(cal.Results)) { return true; }
            return false;
        }

        public override void SaveChanges()
        { }

        public override void RevertChanges()
        {
            config = new UsblCalProcessingConfig(cal.Config);
            results = new UsblCalProcessingResults(cal.Results);
            // Refresh raises change notifications for every property, so all bound values are
            // re-read after the working instances are replaced.
            Refresh();
        }

        /// <summary>
        /// The calibration is given newly constructed config and results objects built from the
        /// working ones, rather than the working objects themselves, and there is no await.
        /// </summary>
        public override async Task SaveChangesAsync()
        {
            cal.Config.UpdatePropertiesFrom(new UsblCalProcessingConfig(config));
            cal.UpdateResults(new UsblCalProcessingResults(results));
        }
    }
}
