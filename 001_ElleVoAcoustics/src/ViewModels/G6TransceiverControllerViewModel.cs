/*
 * Presents a transceiver controller to the UI: choosing the active transceiver, the common
 * interrogation signal, the latest command progress and a cancel action. Choices are written
 * straight into the shared controller and announced with NotifyChanged, and the controller's
 * Changed, OnProgress and CancellationTokenSourceChanged events flow back into the view model's
 * properties. Device-list events from the IoC device controller refresh the list and can
 * auto-select a newly added transceiver. A one-second DispatcherTimer polls the selected
 * transceiver's link and I/O flags. OnDispose undoes every subscription and disposes the current
 * status view model.
 */
using ElleVo.Acoustics.IO.G6Transceiver;
using ElleVo.Acoustics.Models;
using ElleVo.Common;
using ElleVo.Common.Commands;
using ElleVo.Common.Events;
using ElleVo.Common.Interfaces;
using ElleVo.Common.ViewModel;
using ElleVo.IODevice;
using ElleVo.IODevice.Events;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Input;
using System.Windows.Threading;

namespace ElleVo.Acoustics.ViewModels
{
    public class G6TransceiverControllerViewModel : ViewModelBase
    {
        #region Ctor

        /// <summary>
        /// Subscribes to the controller first, so any change the initial selection below triggers
        /// is already handled by this instance.
        /// </summary>
        public G6TransceiverControllerViewModel(G6TransceiverController transceiverController)
        {
            this.transceiverController = transceiverController;

            //Register for events
            transceiverController.CancellationTokenSourceChanged += OnCancellationTokenSourceChanged;
            transceiverController.OnProgress += OnProgress;
            transceiverController.Changed += OnTransceiverControllerChanged;

            // With no transceiver yet, the first one from the service locator is picked; if none
            // are registered, FirstOrDefault gives null and the selection stays empty.
            if (transceiverController.Transceiver == null)
            {
                SelectedTransceiver = AvailableTransceivers.FirstOrDefault();
            }

            // Assigns the field directly rather than through TransceiverStatusViewModel, so no
            // change notification is raised and no earlier view model is disposed here.
            if (transceiverController.Transceiver != null)
            {
                transceiverStatusViewModel = transceiverController.Transceiver.CommunicationSummaryViewModel;
            }

            // The comms and I/O flags are read from the transceiver rather than pushed by events,
            // so they are polled once a second; a DispatcherTimer ticks on the dispatcher thread,
            // where the bound property setters can run.
            timer = new DispatcherTimer() { Interval = TimeSpan.FromSeconds(1) };

            // The device controller is taken from the Caliburn.Micro container, not passed in, and
            // its handlers must be removed again in OnDispose.
            deviceController = Caliburn.Micro.IoC.Get<IDeviceController>();
            deviceController.CollectionChanged += DeviceCollectionsChanged;
            deviceController.DeviceModified += DeviceModified;

            timer.Tick += OnTimerTick;
            timer.Start();
        }
        #endregion

        #region ViewModelBase Methods

        /// <summary>
        /// Mirrors the constructor: every handler added there is removed here, so the controller
        /// and device controller keep no reference to this view model after disposal.
        /// </summary>
        protected override void OnDispose()
        {
            timer.Tick -= OnTimerTick;
            timer.Stop();

            deviceController.CollectionChanged -= DeviceCollectionsChanged;
            deviceController.DeviceModified -= DeviceModified;

            //De-register events
            transceiverController.CancellationTokenSourceChanged -= OnCancellationTokenSourceChanged;
            transceiverController.OnProgress -= OnProgress;
            transceiverController.Changed -= OnTransceiverControllerChanged;

            // This view model owns the status view model it currently holds, so it disposes it;
            // null-conditional because no transceiver may ever have been selected.
            transceiverStatusViewModel?.Dispose();
        }
        #endregion

        #region Event Handlers

        /// <summary>
        /// With no selection both flags fall back to false, so the view never shows a link state
        /// left over from an earlier transceiver.
        /// </summary>
        private void OnTimerTick(object sender, EventArgs e)
        {
            if (SelectedTransceiver != null)
            {
                IsCommsOpen = SelectedTransceiver.IsCommsOpen;
                IsIoOk = SelectedTransceiver.IsIoOk;
            }
            else
            {
                IsCommsOpen = false;
                IsIoOk = false;
            }
        }
        #endregion

        #region Properties

        /// <summary>
        /// Holds no state of its own: the getter and setter go to the controller, which stays the
        /// single place the selection lives.
        /// </summary>
        public IG6TransceiverControl SelectedTransceiver
        {
            get { return transceiverController.Transceiver; }
            set
            {
                // Only a real change is written and announced, which stops an assignment of the
                // same transceiver from raising Changed again.
                if (value != transceiverController.Transceiver)
                {
                    transceiverController.Transceiver = value;
                    transceiverController.NotifyChanged();
                    // Clearing the selection to null leaves the previous status view model in
                    // place; only a non-null transceiver replaces it.
                    if (transceiverController.Transceiver != null)
                    {
                        TransceiverStatusViewModel = transceiverController.Transceiver.CommunicationSummaryViewModel;
                    }
                }
            }
        }

        /// <summary>
        /// Queries the service locator on every read, so each access sees the current set of
        /// registered transceivers but also repeats the lookup.
        /// </summary>
        public IEnumerable<IG6TransceiverControl> AvailableTransceivers
        {
            get
            {
                return ControlServiceLocator.Instance.GetServices<IG6TransceiverControl>();
            }
        }

        public ViewModelBase TransceiverStatusViewModel
        {
            get { return transceiverStatusViewModel; }
            set
            {
                // Replacing the status view model disposes the old one first; assigning the same
                // instance is ignored, so the current one is not disposed while still shown.
                if (value != transceiverStatusViewModel)
                {
                    transceiverStatusViewModel?.Dispose();
                    transceiverStatusViewModel = value;
                    RaisePropertyChanged("TransceiverStatusViewModel");
                }
            }
        }

        public bool IsCommsOpen
        {
            get { return isCommsOpen; }
            set
            {
                if (isCommsOpen != value)
                {
                    isCommsOpen = value;
                    OnPropertyChanged("IsCommsOpen");
                }
            }
        }

        public bool IsIoOk
        {
            get { return isIoOk; }
            set
            {
                if (isIoOk != value)
                {
                    isIoOk = value;
                    OnPropertyChanged("IsIoOk");
                }
            }
        }

        /// <summary>
        /// Common Interrogation Signal that will be used for Common Range Measurements
        /// </summary>
        public CIS CommonInterrogationSignal
        {
            get { return transceiverController.CommonInterrogationSignal; }
            set
            {
                if (value != transceiverController.CommonInterrogationSignal)
                {
                    transceiverController.CommonInterrogationSignal = value;
                    transceiverController.NotifyChanged();
                }
            }
        }

        /// <summary>
        /// Union drops repeats across the two lists; Tuple equality compares both the signal and
        /// its label, so an entry is removed only when both match.
        /// </summary>
        public IEnumerable<Tuple<CIS, string>> AvailableCommonInterrogationSignals
        {
            get
            {
                return Enumerable.Union(IxmebexCommandLanguage.AvailableCommonInterrogationSignals, IxmebexCommandLanguage.AvailableWideband2PlusCommonInterrogationSignals);
            }
        }

        public CommandProgress CommandProgress
        {
            get { return commandProgress; }
            set
            {
                if (commandProgress != value)
                {
                    commandProgress = value;
                    OnPropertyChanged("CommandProgress");
                }
            }
        }
        #endregion

        #region Commands

        /// <summary>
        /// A new RelayCommand is built on each read; it can run only while a transceiver is
        /// selected.
        /// </summary>
        public ICommand ConfigureTransceiverCommand
        {
            get
            {
                return new RelayCommand(
                    param => ConfigureTransceiver(),
                    param => SelectedTransceiver != null);
            }
        }

        /// <summary>
        /// Opens the transceiver's configuration view model as a modal dialog through the
        /// Caliburn.Micro window manager.
        /// </summary>
        private void ConfigureTransceiver()
        {
            try
            {
                var viewModel = SelectedTransceiver.ConfigurationViewModel;
                Caliburn.Micro.IoC.Get<Caliburn.Micro.IWindowManager>().ShowDialog(viewModel);
            }
            catch (Exception ex)
            {
                // A failure to build or show the dialog is only written to trace output; the user
                // sees no error.
                System.Diagnostics.Trace.WriteLine(ex.Message);
            }
        }

        public ICommand CancelRequestCommand
        {
            get
            {
                if (cancelRequestCommand == null)
                {
                    cancelRequestCommand = new RelayCommand(
                        param => CancelRequest(),
                        param => CanCancelRequest);
                }
                return cancelRequestCommand;
            }
        }

        /// <summary>
        /// Copies the field to a local first, so a CancellationTokenSourceChanged event that swaps
        /// or clears it between the null check and Cancel cannot cause a null dereference.
        /// </summary>
        private void CancelRequest()
        {
            var cts = this.cts;
            cts?.Cancel();
        }

        /// <summary>
        /// Cancel is offered only while a source exists and has not been cancelled yet, so a second
        /// press after cancelling is disabled.
        /// </summary>
        private bool CanCancelRequest
        {
            get
            {
                var cts = this.cts;
                return cts != null && !cts.IsCancellationRequested;
            }
        }
        #endregion

        #region Event Handlers

        /// <summary>
        /// Changes made to the controller from elsewhere land here: the status view model follows
        /// the new transceiver and SelectedTransceiver is re-raised so bindings re-read it from the
        /// controller.
        /// </summary>
        private void OnTransceiverControllerChanged(object sender, EventArgs e)
        {
            if (transceiverController.Transceiver != null)
            {
                TransceiverStatusViewModel = transceiverController.Transceiver.CommunicationSummaryViewModel;
            }
            RaisePropertyChanged("SelectedTransceiver");
        }

        private void OnProgress(object sender, EventArgs<CommandProgress> e)
        {
            CommandProgress = e.Value;
        }

        /// <summary>
        /// Keeps only the latest source from the controller; CancelRequest and CanCancelRequest act
        /// on it.
        /// </summary>
        private void OnCancellationTokenSourceChanged(object sender, EventArgs<CancellationTokenSource> e)
        {
            cts = e.Value;
        }

        /// <summary>
        /// The list is always refreshed; auto-selection happens only when nothing is selected and
        /// the added device is a transceiver that is now last in the list, e.g. the first
        /// transceiver to appear after start-up with none available.
        /// </summary>
        private void DeviceCollectionsChanged(object sender, DeviceCollectionChangedEventArgs e)
        {
            RaisePropertyChanged("AvailableTransceivers");

            if (e.Device != null &&
                AvailableTransceivers.Count() > 0 &&
                e.Device is IG6TransceiverControl &&
                e.Device == AvailableTransceivers.LastOrDefault() &&
                SelectedTransceiver == null)
                SelectedTransceiver = AvailableTransceivers.Last();
        }

        /// <summary>
        /// A modified device may change how entries in the list and the current selection are
        /// shown, so both are re-raised.
        /// </summary>
        private void DeviceModified(object sender, EventArgs e)
        {
            RaisePropertyChanged("AvailableTransceivers");
            RaisePropertyChanged("SelectedTransceiver");
        }
        #endregion

        #region Fields

        //Model and ViewModel
        private readonly G6TransceiverController transceiverController;
        private ViewModelBase transceiverStatusViewModel;

        private IDeviceController deviceController;
        private DispatcherTimer timer;
        /// <summary>
        /// Set only from the controller's CancellationTokenSourceChanged event; null when no
        /// cancellable request has been reported.
        /// </summary>
        private CancellationTokenSource cts;
        private bool isCommsOpen;
        private bool isIoOk;
        private CommandProgress commandProgress;
        private RelayCommand cancelRequestCommand;
        #endregion
    }
}
