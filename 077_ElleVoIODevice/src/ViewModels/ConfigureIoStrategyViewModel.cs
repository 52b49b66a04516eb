using System;
using System.Diagnostics;
using System.Linq;
using System.Linq.Expressions;
using System.Collections.Generic;
using System.Windows.Threading;
using Caliburn.Micro;
using ElleVo.Framework;
using ElleVo.IODevice.IO;
using ElleVo.IODevice.IO.ViewModels;


namespace ElleVo.IODevice.ViewModels
{
    /// <summary>
    /// Provides a UI to configure a single device I/O stream.
    /// </summary>
    public class ConfigureIoStrategyViewModel : SaveableScreen
    {
        #region Fields

        private readonly IoStrategy ioStrategy;
        private DispatcherTimer timer;

        private IOChannel ioChannel;
        private bool isCommsOpen;
        private IOChannelViewModel iOChannelViewModel;

        #endregion
        #region Constructors

        /// <summary>
        /// Initialize a new instance of the <see cref="ConfigureIoStrategyViewModel"/> class.
        /// </summary>
        /// <param name="ioStrategy"><see cref="IoStrategy"/> to configure.</param>
        /// <param name="dialogButtons">The dialog buttons to show on the view.</param>
        public ConfigureIoStrategyViewModel(IoStrategy ioStrategy, DialogButtons dialogButtons = DialogButtons.None)
            : base(dialogButtons)
        {
            if (ioStrategy == null)
                throw new ArgumentNullException();
            this.ioStrategy = ioStrategy;
            DisplayName = "Configure I/O";

            UpdateFromModel(ioStrategy);
        }

        #endregion
        #region Public Properties

        /// <summary>
        /// Gets the IO strategy currently being edited.
        /// </summary>
        public IoStrategy IoStrategy => ioStrategy;


        /// <summary>
        /// Gets or sets the I/O channel associated with device I/O strategy.
        /// </summary>
        public IOChannel IOChannel
        {
            get
            {
                return ioChannel;
            }
            set
            {
                if (value != ioChannel)
                {
                    ioChannel = value;
                    NotifyOfPropertyChange("IOChannel");
                }
            }
        }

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

        /// <summary>
        /// Gets the list of supported types based on I/O strategy capability.
        /// </summary>
        public IEnumerable<Tuple<IOChannelType, string>> IOChannelTypeOptions
        {
            // Options follow the strategy's capability mask in a fixed order; a type whose flag is
            // clear is never offered.
            get
            {
                if (IoStrategy.IoChannelTypesMask.HasFlag(SupportedIOChannelTypes.Serial))
                    yield return Tuple.Create(IOChannelType.Serial, "Serial");
                if (IoStrategy.IoChannelTypesMask.HasFlag(SupportedIOChannelTypes.UdpClient))
                    yield return Tuple.Create(IOChannelType.UdpClient, "UDP Client");
                if (IoStrategy.IoChannelTypesMask.HasFlag(SupportedIOChannelTypes.TcpClient))
                    yield return Tuple.Create(IOChannelType.TcpClient, "TCP Client"); ;
                if (IoStrategy.IoChannelTypesMask.HasFlag(SupportedIOChannelTypes.TcpServer))
                    yield return Tuple.Create(IOChannelType.TcpServer, "TCP Server");
                if (IoStrategy.IoChannelTypesMask.HasFlag(SupportedIOChannelTypes.File))
                    yield return Tuple.Create(IOChannelType.File, "File");
                if (IoStrategy.IoChannelTypesMask.HasFlag(SupportedIOChannelTypes.ClientWebSocket))
                    yield return Tuple.Create(IOChannelType.ClientWebSocket, "Client Web Socket");
            }
        }

        /// <summary>
        /// Gets or sets the current I/O channel type.
        /// </summary>
        public IOChannelType CurrentIOChannelType
        {
            // Derived from the runtime type of the channel object; a null or unrecognised channel
            // reads as Unknown.
            get
            {
                if (IOChannel is SerialIOChannel)
                    return IOChannelType.Serial;
                if (IOChannel is UdpIOChannel)
                    return IOChannelType.UdpClient;
                if (IOChannel is TcpClientIOChannel)
                    return IOChannelType.TcpClient;
                if (IOChannel is TcpServerIOChannel)
                    return IOChannelType.TcpServer;
                if (IOChannel is FileIOChannel)
                    return IOChannelType.File;
                if (IOChannel is WebSocketClientIOChannel)
                    return IOChannelType.ClientWebSocket;
                return IOChannelType.Unknown;
            }
            set
            {
                try
                {
                    // Picking the type already in use keeps the current channel and its edits
                    // instead of creating a new one.
                    if (value != CurrentIOChannelType)
                    {
                        IOChannel = ioStrategy.CreateIOChannel(value);
                    }
                }
                catch (Exception ex)
                {
                    // After a failed create the old channel is kept and its view model is set
                    // again below.
                    MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
                // The channel's view model is swapped in and refreshed even when the type did not
                // change.
                IOChannelViewModel = IOChannel.ViewModel;
                IOChannelViewModel.Update();

                NotifyOfPropertyChange(() => IOChannel);
            }
        }

        /// <summary>
        /// Gets the type name of the current I/O channel.
        /// </summary>
        public string IOChannelTypeName
        {
            get
            {
                return IOChannel.TypeName;
            }
        }



        /// <summary>
        /// Gets or sets the View Model of the I/O channel associated with device I/O strategy.
        /// </summary>
        /// <remarks>
        /// This is the view model used to gather user input as to the I/O channel properties.
        /// </remarks>
        public IOChannelViewModel IOChannelViewModel
        {
            get
            {
                return iOChannelViewModel;
            }
            set
            {
                // The outgoing channel view model is deactivated before the new one is activated,
                // so only one is active at a time.
                iOChannelViewModel.TryDeactivate(true);
                iOChannelViewModel = value;
                iOChannelViewModel.TryActivate();
                NotifyOfPropertyChange("IOChannelViewModel");
                NotifyOfPropertyChange(() => IOChannelTypeName);
            }
        }

        public bool IsRecordingEnabled
        {
            // Reads and writes the strategy directly, so this toggle takes effect at once and is
            // not undone by Cancel or RevertChanges.
            get => ioStrategy.IsRecordingEnabled;
            set
            {
                if (value != ioStrategy.IsRecordingEnabled)
                {
                    ioStrategy.IsRecordingEnabled = value;
                    NotifyOfPropertyChange("IsRecordingEnabled");
                }
            }
        }

        #endregion
        #region Private Methods

        private void UpdateFromModel(IoStrategy value)
        {
            IOChannel = value.IOChannel;
            // A strategy with no channel leaves both the channel and its view model null.
            IOChannelViewModel = IOChannel?.ViewModel;
        }

        /// <summary>
        /// Initializes any resources or data associated with the screen.
        /// </summary>
        protected override void OnInitialize()
        {
            // Polls the channel's open state once a second on the UI thread, because the view
            // model is not told when the connection opens or closes.
            timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
            timer.Tick += DispatcherTimerTick;
            timer.Start();
            base.OnInitialize();
        }

        /// <summary>
        /// Invoked when the device screen should be deactivated.
        /// </summary>
        /// <param name="close">Indicated that the screen has been forceably closed..</param>
        protected override void OnDeactivate(bool close)
        {
            // The timer is only torn down on a real close; a plain deactivation leaves it ticking.
            if (close && timer != null)
            {
                timer.Tick -= DispatcherTimerTick;
                timer.Stop();
                timer = null;
            }
            base.OnDeactivate(close);
        }

        /// <summary>
        /// Updates the <see cref="IsCommsOpen"/> property
        /// from the IO channel <see cref="IOChannel.IsOpen"/> property.
        /// </summary>
        private void DispatcherTimerTick(object sender, EventArgs e)
        {
            IsCommsOpen = IOChannel != null && IOChannel.IsOpen;
        }

        #endregion
        #region Overrides

        /// <summary>
        /// Apply the I/O channel changes to the I/O strategy.
        /// </summary>
        public override void SaveChanges()
        {
            // Channel view model edits are saved first so the strategy receives a fully configured
            // channel.
            IOChannelViewModel?.SaveChanges();
            
            try
            {
                ioStrategy.UpdateIoChannel(IOChannel);
            }
            catch (Exception exc)
            {
                // A failure to swap the channel is only traced; the configuration-changed notice
                // is still raised.
                Trace.WriteLine(exc.Message);
            }

            ioStrategy.NotifyConfigurationChanged();
        }

        /// <summary>
        /// Gets a value indicating whether changes where made.
        /// </summary>
        public override bool HasChanges()
        {
            // A newly created channel counts as a change even if none of its settings were edited.
            if (IOChannel != ioStrategy.IOChannel)
            {
                return true;
            }
            return IOChannelViewModel != null && IOChannelViewModel.HasChanges();
        }

        /// <summary>
        /// Revert all non-saved changes back to the previous state.
        /// </summary>
        public override void RevertChanges()
        {
            // A channel created in this dialog but never saved is stopped, so it does not stay
            // open once the saved one is restored.
            if (IOChannel != ioStrategy.IOChannel)
            {
                IOChannel.Stop();
            }
            IOChannelViewModel?.RevertChanges();
            UpdateFromModel(ioStrategy);
        }

        #endregion

    }

}
