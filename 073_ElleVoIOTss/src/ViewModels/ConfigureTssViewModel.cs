/*
 * Dialog model that copies a Tss device's current strategy settings into local fields, lets the
 * view edit them, and writes them back only when OK is pressed. The constructor assigns Device,
 * whose setter reads message type, latency, coordinate systems and coil spacing from the device's
 * TssStrategy. The option properties feed the view's selectors with value and label pairs. OnOk
 * applies the message type first, switching transport if needed, then pushes the other settings to
 * whatever strategy the device holds at that point, and closes with a true result.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Caliburn.Micro;
using ElleVo.Common.Commands;
using ElleVo.Common.Helpers;
using ElleVo.Common.Time;
using ElleVo.Common.ViewModel;
using ElleVo.IO.Tss.LocalizedResources;
using ElleVo.IO.Tss.Models;
using ElleVo.IODevice;
using ElleVo.NavViewCore.Observations;
using TimeSpan = System.TimeSpan;

namespace ElleVo.IO.Tss.ViewModels
{
    public class ConfigureTssViewModel : Screen
    {
        #region Fields

        /// <summary>
        /// Read again in OnOk, which writes directly to this device and its strategy.
        /// </summary>
        private Tss device;
        /// <summary>
        /// Kept as a TimeSpan and exposed to the view only as text through Latency.
        /// </summary>
        private TimeSpan latency;
        private int updateRate;
        private TssMessageType selectedMessageType;
        private BodyCoordinateSystem selectedBodyCoordinateSystem;
        private HeaveCoordinateSystem selectedHeaveCoordinateSystem;
        private Common.Units.Length tssCoilSpacing;
        private RelayCommand okCommand;

        #endregion

        #region Constructors

        /// <summary>
        /// Assigning through the property rather than the field makes the setter load the device's
        /// current settings into this dialog.
        /// </summary>
        public ConfigureTssViewModel(Tss device)
        {
            Device = device;
            DisplayName = Strings.ConfigureTss;
        }

        #endregion

        #region Properties

        private Tss Device
        {
            get { return device; }
            set
            {
                // On construction the field is still null, so any device passed in is loaded.
                if (value == device)
                    return;
                device = value;
                // With no strategy, message type and latency stay at their defaults.
                if (device.TssStrategy != null)
                {
                    // Get the current settings for the selected item
                    SelectedMessageType = device.TssStrategy.MessageType;
                    // Taken from the strategy as is, without the parsing and clamping in the
                    // Latency setter.
                    latency = device.TssStrategy.Latency;
                }

                if (device.TssStrategy is RemoteMotionStrategy)
                {
                    // Fields are set directly, without change notifications, since this runs while
                    // the dialog is being built.
                    selectedBodyCoordinateSystem = ((RemoteMotionStrategy)device.TssStrategy).BodyCoordinateSystem;
                    selectedHeaveCoordinateSystem = ((RemoteMotionStrategy)device.TssStrategy).HeaveCoordinateSystem;
                }
                if (device.TssStrategy is Tss440Strategy)
                {
                    TssCoilSpacing = ((Tss440Strategy)device.TssStrategy).CoilSpacing;
                }
                else
                {
                    // Strategies other than Tss440Strategy have no coil spacing, so the field
                    // defaults to 1 metre.
                    TssCoilSpacing = Common.Units.Length.FromMetres(1);
                }

            }
        }

        public string Latency
        {
            get { return latency.ToAgeSecondsString(3); }
            set
            {
                // ParseStringToTimeSpan yields a nullable value; text it cannot parse leaves
                // latency unchanged and raises no notification.
                var newLatency = value.ParseStringToTimeSpan();
                if (newLatency.HasValue && newLatency != latency)
                {
                    // A parsed value above Device.MaximumLatency is stored as MaximumLatency, and
                    // one below MinimumLatency as MinimumLatency.
                    latency = MathHelpers.Clamp(newLatency.Value, ElleVo.IODevice.Device.MinimumLatency, ElleVo.IODevice.Device.MaximumLatency);
                    // Raised with no name, so Caliburn's caller-name default reports Latency and
                    // the view re-reads the clamped text.
                    NotifyOfPropertyChange();
                }
            }
        }

        public int UpdateRate
        {
            get { return updateRate; }
            set
            {
                if (updateRate == value)
                    return;
                updateRate = value;
                NotifyOfPropertyChange();
            }
        }

        /// <summary>
        /// Each enumeration yields new tuples pairing an enum value with its display label, seven
        /// message types in all.
        /// </summary>
        public IEnumerable<System.Tuple<TssMessageType, string>> MessageTypeOptions
        {
            get
            {
                yield return new System.Tuple<TssMessageType, string>(TssMessageType.TSS1, Strings.TSS1);
                yield return new System.Tuple<TssMessageType, string>(TssMessageType.TSS2, Strings.TSS2);
                yield return new System.Tuple<TssMessageType, string>(TssMessageType.TSS3, Strings.TSS3);
                yield return new System.Tuple<TssMessageType, string>(TssMessageType.Bmt1, Strings.BMT1);
                yield return new System.Tuple<TssMessageType, string>(TssMessageType.Bmt2, "BMT2");
                yield return new System.Tuple<TssMessageType, string>(TssMessageType.CustomRemoteMotion, Strings.CustomRemoteMotion);
                yield return new System.Tuple<TssMessageType, string>(TssMessageType.TSS440, "TSS440 Pipe Tracker");
            }
        }

        public TssMessageType SelectedMessageType
        {
            get { return selectedMessageType; }
            set
            {
                if (value == selectedMessageType)
                    return;
                selectedMessageType = value;
                NotifyOfPropertyChange();
                // IsPipeTracker is derived from this value and has no setter, so it must be
                // announced here or views bound to it would not update.
                NotifyOfPropertyChange(() => IsPipeTracker);
            }
        }

        public IEnumerable<System.Tuple<BodyCoordinateSystem, string>> BodyCoordinateSystemOptions
        {
            get
            {
                yield return new System.Tuple<BodyCoordinateSystem, string>(BodyCoordinateSystem.RFU, "(XYZ) Starboard-Forward-Up");
                yield return new System.Tuple<BodyCoordinateSystem, string>(BodyCoordinateSystem.FLU, "(XYZ) Forward-Port-Up");
                yield return new System.Tuple<BodyCoordinateSystem, string>(BodyCoordinateSystem.FRD, "(XYZ) Forward-Starboard-Down");
                yield return new System.Tuple<BodyCoordinateSystem, string>(BodyCoordinateSystem.LFD, "(XYZ) Port-Forward-Down");
            }
        }

        public BodyCoordinateSystem SelectedBodyCoordinateSystem
        {
            get { return selectedBodyCoordinateSystem; }
            set
            {
                if (value == selectedBodyCoordinateSystem)
                    return;
                selectedBodyCoordinateSystem = value;
                NotifyOfPropertyChange();
            }
        }

        public IEnumerable<System.Tuple<HeaveCoordinateSystem, string>> HeaveCoordinateSystemOptions
        {
            get
            {
                yield return new System.Tuple<HeaveCoordinateSystem, string>(HeaveCoordinateSystem.Up, "Heave is above the datum");
                yield return new System.Tuple<HeaveCoordinateSystem, string>(HeaveCoordinateSystem.Down, "Heave is below the datum");
            }
        }

        public HeaveCoordinateSystem SelectedHeaveCoordinateSystem
        {
            get { return selectedHeaveCoordinateSystem; }
            set
            {
                if (value == selectedHeaveCoordinateSystem)
                    return;
                selectedHeaveCoordinateSystem = value;
                NotifyOfPropertyChange();
            }
        }

        /// <summary>
        /// True only for TSS440, the one type whose strategy has a coil spacing.
        /// </summary>
        public bool IsPipeTracker => SelectedMessageType == TssMessageType.TSS440;

        public Common.Units.Length TssCoilSpacing
        {
            get => tssCoilSpacing;
            set
            {
                if (value.Equals(tssCoilSpacing))
                {
                    return;
                }

                tssCoilSpacing = value;
                NotifyOfPropertyChange(()=>TssCoilSpacing);
            }
        }


        #endregion

        #region Commands

        public ICommand OkCommand
        {
            // Created on first access and cached; its can-execute check is always true.
            get { return okCommand ?? (okCommand = new RelayCommand(param => OnOk(), param => true)); }
        }

        #endregion

        #region Methods

        private void OnOk()
        {
            // Runs only when the selection differs from the device's current type.
            if (device.MessageType != selectedMessageType)
            {
                // Checks if change transport from BMT to not BMT, or vise versa.
                var transportSwitch = (device.TssStrategy is Bmt1Strategy) != (selectedMessageType == TssMessageType.Bmt1);

                // The BMT check above runs before this assignment, so it compares the strategy in
                // place beforehand with the new selection. Bmt1Strategy to TSS1 gives true !=
                // false, so the transport switches; TSS1 to TSS2 gives false != false, so it does
                // not.
                device.MessageType = selectedMessageType;

                // Dislike this, the device needs to listen to the properties only.
                if (transportSwitch)
                    device.SwitchTransport();
            }

            // Read after the message type change, so latency goes to whatever strategy the device
            // holds now.
            if (device.TssStrategy.Latency != latency)
            {
                device.TssStrategy.Latency = latency;
            }

            // Coordinate-system selections are written only when the current strategy is a
            // RemoteMotionStrategy; otherwise they are dropped.
            if (device.TssStrategy is RemoteMotionStrategy)
            {
                ((RemoteMotionStrategy)device.TssStrategy).BodyCoordinateSystem = SelectedBodyCoordinateSystem;
                ((RemoteMotionStrategy)device.TssStrategy).HeaveCoordinateSystem = SelectedHeaveCoordinateSystem;
            }

            // Coil spacing is applied only to a Tss440Strategy, whatever the field holds.
            if (device.TssStrategy is Tss440Strategy)
            {
                ((Tss440Strategy)device.TssStrategy).CoilSpacing = TssCoilSpacing;
            }

            // A true result is what makes MainViewModel save the device.
            TryClose(true);
        }

        #endregion
    }
}
