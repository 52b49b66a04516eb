/*
 * Builds a dialog that pairs each USBL observation with position, heading, pitch/roll and
 * elevation values at the same index and passes the records to a calibration acceptor. The
 * constructor picks the first formatter of each kind and a default beacon code, and the user may
 * change them through bindable properties. ExportCommand calls Export, which asks for confirmation
 * and opens a cancellable progress window. Export then awaits CollateData, which builds the
 * records, and hands them to CalDataAcceptor.AcceptData.
 */
using Caliburn.Micro;
using ElleVo.Common.Commands;
using ElleVo.DataArchive.Query.Models;
using ElleVo.Framework;
using ElleVo.Framework.ViewModels;
using ElleVo.NavViewCore.Observations;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace ElleVo.DataArchive.Query.ViewModels
{
    internal class UsblExportViewModel : SaveableScreen
    {
        private String calibrationName;

        private String beaconCode;

        private Geographic2DFormatter selectedGeo2D;
        private ElevationFormatter selectedElevation;
        private HeadingFormatter selectedHeading;
        private PitchRollFormatter selectedPitchRoll;
        private UsblFormatter selectedUsbl;

        private AsyncDelegateCommand exportCommand;

        public UsblExportViewModel(IEnumerable<Geographic2DFormatter> positionFormatters,
            IEnumerable<ElevationFormatter> elevationFormatters, IEnumerable<HeadingFormatter> headingFormatters,
            IEnumerable<PitchRollFormatter> pitchRollFormatters, IEnumerable<UsblFormatter> usblFormatters)
            : base(DialogButtons.Close)
        {
            this.DisplayName = "Export to USBL Cal";

            CalibrationName = "USBL Calibration";
            // Takes the first registered acceptor, or null if none is registered; a null acceptor
            // keeps CanExport false.
            CalDataAcceptor = IoC.GetAll<IAcceptUsblCalData>().FirstOrDefault();

            PositionFormatters = positionFormatters;
            this.ElevationFormatters = elevationFormatters;
            this.HeadingFormatters = headingFormatters;
            this.PitchRollFormatters = pitchRollFormatters;
            this.UsblFormatters = usblFormatters;


            // First() throws when a collection is empty, so every formatter collection must hold
            // at least one item.
            SelectedGeo2D = PositionFormatters.First();
            SelectedElevation = ElevationFormatters.First();
            SelectedPitchRoll = PitchRollFormatters.First();
            SelectedUsbl = UsblFormatters.First();
            SelectedHeading = HeadingFormatters.First();

            // Defaults to the code of the first USBL observation. An empty code makes CollateData
            // take every observation regardless of its code.
            if (SelectedUsbl != null && SelectedUsbl.Observations != null && SelectedUsbl.Observations.Any())
                beaconCode = this.SelectedUsbl.Observations.First().Code;
            else
                beaconCode = string.Empty;
        }

        public String CalibrationName
        {
            get { return this.calibrationName; }
            set
            {
                this.calibrationName = value;
                this.NotifyOfPropertyChange(() => CalibrationName);
            }
        }

        public String BeaconCode
        {
            get { return this.beaconCode; }
            set
            {
                this.beaconCode = value;
                this.NotifyOfPropertyChange(() => BeaconCode);
            }
        }

        /// <summary>
        /// Set in the constructor. Export reads its Name for the prompt and sends it the data.
        /// </summary>
        public IAcceptUsblCalData CalDataAcceptor { get; set; }

        public IEnumerable<Geographic2DFormatter> PositionFormatters { get; set; }

        public IEnumerable<ElevationFormatter> ElevationFormatters { get; set; }

        public IEnumerable<HeadingFormatter> HeadingFormatters { get; set; }

        public IEnumerable<PitchRollFormatter> PitchRollFormatters { get; set; }

        public IEnumerable<UsblFormatter> UsblFormatters { get; set; }

        public Geographic2DFormatter SelectedGeo2D
        {
            get { return this.selectedGeo2D; }
            set
            {
                this.selectedGeo2D = value;
                this.NotifyOfPropertyChange(() => SelectedGeo2D);
            }
        }

        public ElevationFormatter SelectedElevation
        {
            get { return this.selectedElevation; }
            set
            {
                this.selectedElevation = value;
                this.NotifyOfPropertyChange(() => SelectedElevation);
            }
        }

        public HeadingFormatter SelectedHeading
        {
            get { return this.selectedHeading; }
            set
            {
                this.selectedHeading = value;
                this.NotifyOfPropertyChange(() => SelectedHeading);
            }
        }

        public PitchRollFormatter SelectedPitchRoll
        {
            get { return this.selectedPitchRoll; }
            set
            {
                this.selectedPitchRoll = value;
                this.NotifyOfPropertyChange(() => SelectedPitchRoll);
            }
        }

        public UsblFormatter SelectedUsbl
        {
            get { return this.selectedUsbl; }
            set
            {
                this.selectedUsbl = value;
                this.NotifyOfPropertyChange(() => SelectedUsbl);
            }
        }

        /// <summary>
        /// Created on first access and reused after that. CanExport decides whether the bound
        /// control is enabled.
        /// </summary>
        public ICommand ExportCommand
        {
            get
            {
                if (exportCommand == null)
                {
                    exportCommand = new AsyncDelegateCommand(() => Export(), () => CanExport());
                }

                return exportCommand;
            }
        }

        /// <summary>
        /// Only a Yes answer runs the export; No and Cancel return without doing anything. The
        /// outer catch reports errors raised before the progress window opens, such as building the
        /// prompt when the selected USBL formatter has no observations.
        /// </summary>
        private async Task Export()
        {
            try
            {
                if (ElleVo.Framework.MessageBox.Show(
                        $"{CalDataAcceptor.Name} from {SelectedUsbl.Observations.Count} points. Do you wish to proceed?",
                        "Confirm", ElleVo.Framework.MessageBoxButton.YesNoCancel) == ElleVo.Framework.MessageBoxResult.Yes)
                {
                    // The token source outlives both awaits and the progress window's close, so
                    // the window's cancel command can signal the token for the whole operation.
                    using (var tokenSource = new CancellationTokenSource())
                    {
                        var cancellationToken = tokenSource.Token;

                        var cancelCommand = new CancelCommand(tokenSource);

                        ProgressDialogViewModel progressDialogViewModel = new ProgressDialogViewModel(cancellationToken, cancelCommand);
                        progressDialogViewModel.DisplayName = "Create Usbl Calibration";

                        IoC.Get<IWindowManager>().ShowWindow(progressDialogViewModel, null,
                            new System.Collections.Generic.Dictionary<string, object> { { "ShowInTaskbar", false }, { "ResizeMode", ResizeMode.NoResize } });

                        try
                        {
                            // The progress window's reporter receives messages from both the
                            // collation step and the acceptor.
                            List<IUsblCalData> data = await CollateData(SelectedUsbl, this.beaconCode, SelectedGeo2D, SelectedHeading, SelectedPitchRoll, SelectedElevation, progressDialogViewModel.Progress, cancellationToken);

                            await CalDataAcceptor.AcceptData(calibrationName, data, cancellationToken, progressDialogViewModel.Progress);

                        }
                        catch (Exception x)
                        {
                            // Errors from collation or acceptance are shown to the user instead of
                            // propagating. The finally block closes the progress window on
                            // success, on failure and after cancellation.
                            ElleVo.Framework.MessageBox.Show(x.Message, "Error");
                        }
                        finally
                        {
                            progressDialogViewModel.TryClose();
                        }
                    }
                }
            }
            catch (Exception x)
            {
                ElleVo.Framework.MessageBox.Show(x.Message, "Error");
            }
        }

        /// <summary>
        /// Keeps every observation whose code equals beaconCode, or all of them when beaconCode is
        /// null or empty. Index i reads the InterpolatedObsevations of every formatter, so those
        /// lists must be at least as long as usbl.Observations and aligned with it by index. For
        /// example, codes A, B and A with beacon A collect indices 0 and 2 and report "Epoch 1 of
        /// 3" and "Epoch 3 of 3".
        /// </summary>
        public static async Task<List<IUsblCalData>> CollateData(UsblFormatter usbl, String beaconCode, Geographic2DFormatter geo2D,
            HeadingFormatter heading, PitchRollFormatter pr, ElevationFormatter el,
            IProgress<string> progress, CancellationToken cancellationToken)
        {
            List<IUsblCalData> data = new List<IUsblCalData>();
            for (Int32 i = 0; i < usbl.Observations.Count; i++)
            {
                if (usbl.Observations[i].Code == beaconCode || String.IsNullOrEmpty(beaconCode))
                {
                    progress.Report(
                        $"Collating Observations at Epoch {i + 1} of {usbl.Observations.Count}");

                    // Cancellation is checked only for matching observations, after the progress
                    // report. It returns the records collected so far and throws no exception, so
                    // the caller still receives a partial list.
                    if (cancellationToken.IsCancellationRequested)
                    {
                        return data;
                    }

                    // Each task is awaited before the loop moves on, so the lambda sees the
                    // current value of i and no two tasks add to the list at the same time.
                    await Task.Run(() =>
                    {
                        UsblCalData col = new UsblCalData();
                        col.UsblObservation = usbl.InterpolatedObsevations[i];
                        col.PositionObservation = geo2D.InterpolatedObsevations[i];
                        col.PitchRollObservation = pr.InterpolatedObsevations[i];
                        col.HeadingObservation = heading.InterpolatedObsevations[i];
                        col.ElevationObservation = el.InterpolatedObsevations[i];
                        data.Add(col);
                    });
                }
            }

            return data;
        }


        /// <summary>
        /// Does not check the beacon code, the calibration name or whether any observations exist.
        /// </summary>
        public Boolean CanExport()
        {
            return
                this.CalDataAcceptor != null &&
                this.SelectedUsbl != null &&
                this.SelectedHeading != null &&
                this.SelectedGeo2D != null &&
                this.SelectedPitchRoll != null &&
                this.SelectedElevation != null;
        }

        /// <summary>
        /// Reports no unsaved changes, and SaveChanges and RevertChanges do nothing, so the
        /// Close-only dialog never asks the user to save.
        /// </summary>
        public override Boolean HasChanges()
        {
            return false;
        }

        public override void SaveChanges()
        {
        }

        public override void RevertChanges()
        {
        }
    }
}
