/*
 * Shows several sound velocity profiles side by side in four multi-series charts (observed sound
 * velocity, calculated sound velocity, density, temperature) and can merge them into one binned
 * profile that is stored through the profile service. Chart building runs on the thread pool and
 * pushes each series into its chart through the UI dispatcher; an interlocked flag drops a rebuild
 * request while another is still running instead of queueing it. The save, revert and
 * change-tracking overrides do nothing, since the screen edits no state of its own.
 */
using ElleVo.Acoustics.Models;
using ElleVo.Common.Charts.ViewModels;
using ElleVo.Common.Commands;
using ElleVo.Common.Extensions;
using ElleVo.Framework;
using ElleVo.Framework.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Shell;
using System.Windows.Input;

namespace ElleVo.Acoustics.ViewModels
{
    class MultiSoundVelocityProfileViewModel : AsyncSaveableScreen
    {
        public MultiSoundVelocityProfileViewModel(IEnumerable<SoundVelocityProfile> profiles, 
            ISoundVelocityProfileService service,
            DialogButtons buttons = (DialogButtons.Save | DialogButtons.Apply | DialogButtons.Cancel)) : base(buttons)
        {
            DisplayName = "Multi Sound Velocities";
            this.profiles = profiles;
            this.service = service;

            // The first chart build starts in the background, so the dialog can open before the
            // series exist.
            Task.Run(new Action(() => UpdateChartAndData()));
        }

        #region Properties

        /// <summary>
        /// Each chart view model is created on first access and reused afterwards, so a rebuild
        /// clears and refills the same instance the view is bound to.
        /// </summary>
        public MultiSeriesViewModel ObservedSvViewModel
        {
            get
            {
                if (observedSvViewModel == null)
                {
                    observedSvViewModel = new MultiSeriesViewModel();
                }
                return observedSvViewModel;
            }
        }

        public MultiSeriesViewModel CalculatedSvViewModel
        {
            get
            {
                if (calculatedSvViewModel == null)
                {
                    calculatedSvViewModel = new MultiSeriesViewModel();
                }
                return calculatedSvViewModel;
            }
        }

        public MultiSeriesViewModel DensityViewModel
        {
            get
            {
                if (densityViewModel == null)
                {
                    densityViewModel = new MultiSeriesViewModel();
                }
                return densityViewModel;
            }
        }

        /// <summary>
        /// Backs the temperature chart, although its field is named averageeratureViewModel.
        /// </summary>
        public MultiSeriesViewModel TemperatureViewModel
        {
            get
            {
                if (averageeratureViewModel == null)
                {
                    averageeratureViewModel = new MultiSeriesViewModel();
                }
                return averageeratureViewModel;
            }
        }

        /// <summary>
        /// Safe to call from several threads: Exchange returns the previous flag, so only a caller
        /// that finds 0 builds the charts, and a call made while a build runs returns at once
        /// without rebuilding.
        /// </summary>
        private void UpdateChartAndData()
        {
            if (Interlocked.Exchange(ref isUpdating, 1) == 0)
            {

                try
                {
                    // Elevation is used only when every sample of every profile has a valid depth;
                    // one invalid depth anywhere switches every chart to pressure. An empty
                    // profile list passes All and gives elevation.
                    var yaxisOption = profiles.All(s => s.All(t => t.Depth.IsValid))
                        ? YAxisOption.Elevation
                        : YAxisOption.Pressure;

                    // Series collections are bound to the view, so they are cleared and filled on
                    // the dispatcher thread, never from this worker thread.
                    Application.Current.Dispatcher.InvokeIfRequired(() =>
                    {
                        CalculatedSvViewModel.SeriesSource.Clear();
                        ObservedSvViewModel.SeriesSource.Clear();
                        DensityViewModel.SeriesSource.Clear();
                        TemperatureViewModel.SeriesSource.Clear();
                    });

                    // Each profile adds one series to each of the four charts, named after the
                    // profile, so the charts' legends line up.
                    foreach (SoundVelocityProfile profile in profiles)
                    {
                        Application.Current.Dispatcher.InvokeIfRequired(() => { ObservedSvViewModel.SeriesSource.Add(new SoundVelocitySeriesViewModel(profile, yaxisOption, profile.Name)); });

                        Application.Current.Dispatcher.InvokeIfRequired(() => { CalculatedSvViewModel.SeriesSource.Add(new CalcSoundVelocitySeriesViewModel(profile, yaxisOption, profile.Name)); });

                        Application.Current.Dispatcher.InvokeIfRequired(() => { DensityViewModel.SeriesSource.Add(new DensitySeriesViewModel(profile, yaxisOption, profile.Name)); });

                        Application.Current.Dispatcher.InvokeIfRequired(() => { TemperatureViewModel.SeriesSource.Add(new TemperatureSeriesViewModel(profile, yaxisOption, profile.Name)); });
                    }
                }
                catch(Exception ex)
                {
                    // A failure leaves the charts partly filled and is only traced; the finally
                    // block still clears the flag so later updates can run.
                    System.Diagnostics.Trace.WriteLine(ex.Message);
                }
                finally
                {
                    Interlocked.Exchange(ref isUpdating, 0);
                }
            }

        }
        #endregion
        #region Commands

        public ICommand UpdateChartCommand
        {
            get
            {
                if (updateChartCommand == null)
                {
                    updateChartCommand = new AsyncDelegateCommand(async () =>
                       await UpdateChartAsync(),
                    () => CanUpdateChart());
                }
                return updateChartCommand;
            }
        }

        /// <summary>
        /// Runs the build on the thread pool; if a build is already running it returns at once and
        /// the charts keep that build's result.
        /// </summary>
        private async Task UpdateChartAsync()
        {
            await Task.Run(new Action(UpdateChartAndData));
        }

        public bool CanUpdateChart()
        {
            return true;
        }

        public ICommand AverageCommand
        {
            get
            {
                if (averageCommand == null)
                {
                    averageCommand = new AsyncDelegateCommand(async () =>
                        await Average(),
                    () => CanAverage());
                }
                return averageCommand;
            }
        }

        /// <summary>
        /// Nothing happens unless the binning setup dialog returns true; cancelling or closing it
        /// leaves the profiles untouched.
        /// </summary>
        private async Task Average()
        {
            var setup = new BinningSetupViewModel();
            var result = DialogHelper.ShowDialog(setup);

            if (result == true)
            {
                //
                // Create a cancellation token source.
                //
                using (var cts = new CancellationTokenSource())
                {
                    //
                    // Create a ProgressDialogViewModel to represent the activity.
                    // Use its token and cancel command.
                    //
                    var token = cts.Token;
                    // The cancel button of the progress window is tied to this source; the using
                    // block disposes the source only after the window has been closed in the
                    // finally block.
                    var cancelCommand = new ElleVo.Framework.ViewModels.CancelCommand(cts);
                    var progressVM = new ProgressDialogViewModel(token, cancelCommand);
                    progressVM.DisplayName = "Bin+Average Profiles";


                    try
                    {
                        // Get the WindowManager (a Caliburn.Micro service instance).
                        var windowMgr = Caliburn.Micro.IoC.Get<Caliburn.Micro.IWindowManager>();
                        // The progress window is shown modeless, without a taskbar entry and with
                        // a fixed size, so this method keeps running while the window is open.
                        Application.Current.Dispatcher.InvokeIfRequired(new Action(() =>
                        {
                            windowMgr.ShowWindow(progressVM, null, new Dictionary<string, object>
                            {
                                { "ShowInTaskbar", false },
                                { "ResizeMode", ResizeMode.NoResize }
                            });
                        }));

                        //Create my SVP that is a combined form of the SVPs passed to the VM:
                        //
                        progressVM.Progress.Report("Starting Binning Algorithm");
                        // Every sample from every input profile is appended into one profile named
                        // "Combined"; the inputs themselves are not changed.
                        var combinedProfile = new SoundVelocityProfile() { Name = "Combined" };
                        foreach (var profile in this.profiles)
                        {
                            combinedProfile.AddRange(profile);
                        }
                                                
                        //
                        //Create the new combined and binnned profile
                        //
                        SoundVelocityProfile newProfile = (setup.IsPressure)
                            ? SoundVelocityBinningService.ApplyBinning(combinedProfile, setup.BinningInterval)
                            : SoundVelocityBinningService.ApplyBinning(combinedProfile, setup.BinningDepth);

                        progressVM.Progress.Report("Binning Process Complete - saving to database");

                        // The binned profile is stored as a new profile through the service; it is
                        // not added to the charts shown here.
                        await this.service.AddSoundVelocityProfileAsync(newProfile);


                    }
                    catch (Exception ex)
                    {
                        // Failures in binning or saving are only traced, and the user sees just
                        // the progress window closing.
                        System.Diagnostics.Trace.WriteLine("Failed to average and bin Sound Velocity Profiles" + ex.Message);
                    }
                    finally
                    {
                        // Runs on success or failure, so the progress window is always closed.
                        progressVM.Progress.Report("Complete");
                        //
                        // Ensure dialog window closes.
                        //
                        progressVM.TryClose();
                    }
                }
            }
        }

        public bool CanAverage()
        {
            return true;
        }

        /// <summary>
        /// This screen has no editable state, so it never reports unsaved changes and the save and
        /// revert overrides below do nothing.
        /// </summary>
        public override bool HasChanges()
        {
            return false;
        }

        public override void SaveChanges()
        {
        }

        public override void RevertChanges()
        {
        }

        public override async Task SaveChangesAsync()
        {
        }

        #endregion

        #region Fields

        private readonly ISoundVelocityProfileService service;
        private IEnumerable<SoundVelocityProfile> profiles;
        private MultiSeriesViewModel observedSvViewModel;
        private MultiSeriesViewModel calculatedSvViewModel;
        private MultiSeriesViewModel densityViewModel;
        private MultiSeriesViewModel averageeratureViewModel;

        /// <summary>
        /// Update flag: 0 means idle, 1 means a chart build is running; it is changed only through
        /// Interlocked.Exchange.
        /// </summary>
        private Int32 isUpdating;

        private AsyncDelegateCommand updateChartCommand;
        private AsyncDelegateCommand averageCommand;

        #endregion        
    }
}
