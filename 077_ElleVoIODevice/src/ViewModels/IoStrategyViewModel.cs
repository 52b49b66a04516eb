/*
 * Presents one IoStrategy for display, caching its channel's config string and open state when
 * constructed and refreshing them afterwards. The config string follows the strategy's
 * ConfigurationChanged event, subscribed on initialize and removed on close, while the open state
 * and recording flag refresh only when Update is called, as DeviceViewModel.Update does for each
 * strategy. Remote data toggling is forwarded to the channel when it implements
 * IRemoteableIoChannel. ShowIo opens a stream window and tracks its attached view, so only one
 * such window is open at a time.
 */
using System;
using System.Windows;
using ElleVo.Common;
using ElleVo.IODevice.IO;
using ElleVo.IODevice.IO.ViewModels;
using Caliburn.Micro;
using ElleVo.Common.Extensions;

namespace ElleVo.IODevice.ViewModels
{
    /// <summary>
    /// Presents the status of a single device I/O strategy.
    /// </summary>
    public class IoStrategyViewModel : Screen
    {
        /// <summary>
        /// Initialize a new instance of the <see cref="IoStrategyViewModel"/> class.
        /// </summary>
        public IoStrategyViewModel(IoStrategy ioStrategy)
        {
            if (ioStrategy == null)
                throw new ArgumentNullException();
            IoStrategy = ioStrategy;

            // The strategy must already have a channel, because these lines dereference IOChannel
            // without a null check.
            iOConfigString = IoStrategy.IOChannel.ConfigString;
            isCommsOpen = IoStrategy.IOChannel.IsOpen;
            // The channel is captured once here, so IsRemoteable and IsRemoteActive keep referring
            // to the channel present at construction, even if the strategy's IOChannel is later
            // replaced.
            remoteableIoChannel = IoStrategy.IOChannel as IRemoteableIoChannel;
            IsRemoteable = remoteableIoChannel != null;
        }


        /// <summary>
        /// Gets the corresponding device strategy.
        /// </summary>
        public IoStrategy IoStrategy { get; private set; }


        private IRemoteableIoChannel remoteableIoChannel;
        private bool isCommsOpen;
        /// <summary>
        /// Gets or sets a value indicating whether comms is open.
        /// </summary>
        public bool IsCommsOpen
        {
            get
            {
                return isCommsOpen;
            }
            set
            {
                if (value != isCommsOpen)
                {
                    isCommsOpen = value;
                    NotifyOfPropertyChange("IsCommsOpen");
                }
            }
        }

        private string iOConfigString;
        /// <summary>
        /// Gets or sets the I/O channel configuration string (defines the underlying comms channel).
        /// </summary>
        public string IoConfigString
        {
            get
            {
                return iOConfigString;
            }
            set
            {
                if (value != iOConfigString)
                {
                    iOConfigString = value;
                    NotifyOfPropertyChange("IoConfigString");
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether device recording is enabled.
        /// </summary>
        public bool IsRecordingEnabled
        {
            get
            {
                return IoStrategy.IsRecordingEnabled;
            }
            set
            {
                if (value != IoStrategy.IsRecordingEnabled)
                {
                    IoStrategy.IsRecordingEnabled = value;
                    NotifyOfPropertyChange("IsRecordingEnabled");
                }
            }
        }

        public bool IsRemoteable { get; }

        public bool IsRemoteActive
        {
            get
            {
                return remoteableIoChannel?.IsRemoteDataEnabled ?? false;
            }
            set
            {
                // Setting the value the channel already reports does nothing and raises no
                // notification.
                if (value == IsRemoteActive)
                    return;
                if (value)
                {
                    remoteableIoChannel?.ConnectRemote();
                }
                else
                {
                    // This branch is reached only when IsRemoteActive was true, which requires a
                    // non-null remoteableIoChannel.
                    remoteableIoChannel.DisconnectRemote();
                }

                // The notification goes through the application dispatcher via
                // InvokeWithoutBlocking instead of being raised inline from the setter.
                Application.Current.Dispatcher.InvokeWithoutBlocking(() =>
                {
                    NotifyOfPropertyChange("IsRemoteActive");
                });
            }
        }

        protected override void OnInitialize()
        {
            // The subscription is removed only when the screen is closed, so a deactivation
            // without close keeps the config string following the strategy.
            IoStrategy.ConfigurationChanged += IoStrategy_ConfigurationChanged;
            base.OnInitialize();
        }

        private void IoStrategy_ConfigurationChanged(object sender, EventArgs e)
        {
            IoConfigString = IoStrategy.IOChannel.ConfigString;
        }

        protected override void OnDeactivate(bool close)
        {
            if (close)
            {
                IoStrategy.ConfigurationChanged -= IoStrategy_ConfigurationChanged;
            }
            base.OnDeactivate(close);
        }

        /// <summary>
        /// Updates the view model data.
        /// </summary>
        public void Update()
        {
            IsCommsOpen = IoStrategy.IOChannel.IsOpen;
            // IsRecordingEnabled reads straight from the strategy and has no backing field, so
            // this notification is what lets the view pick up values changed elsewhere.
            NotifyOfPropertyChange("IsRecordingEnabled");
        }

        /// <summary>
        /// Invoke the configuration dialog for the associated device I/O.
        /// </summary>
        public void ConfigureIo()
        {
            // The dialog is built with the default DialogButtons.None.
            var viewModel = new ConfigureIoStrategyViewModel(IoStrategy);
            IoC.Get<IWindowManager>().ShowDialog(viewModel, null, null);
        }

        public bool CanConfigureIo => Security.IsSupervisor;

        public void ShowIo()
        {
            if (!CanShowIo)
                return;
            var viewModel = new StreamResourceViewModel(IoStrategy.IOChannel.StreamResource);
            // ViewAttached records the window's view and Deactivated clears it, which drives
            // CanShowIo.
            viewModel.ViewAttached += OnIoViewAttached;
            viewModel.Deactivated += OnIoDeactivated;
            IoC.Get<IWindowManager>().ShowWindow(viewModel, null, null);
        }

        /// <summary>
        /// For example, after ShowIo the view attaches, ioView is set and CanShowIo becomes false,
        /// so a second ShowIo returns early until that window deactivates.
        /// </summary>
        public bool CanShowIo => IoStrategy.CanShowIoView && ioView == null;

        private object ioView;

        private void OnIoViewAttached(object sender, ViewAttachedEventArgs e)
        {
            ioView = e.View;
            NotifyOfPropertyChange(() => CanShowIo);
        }

        private void OnIoDeactivated(object sender, DeactivationEventArgs e)
        {
            ioView = null;
            NotifyOfPropertyChange(() => CanShowIo);
        }
    }
}
