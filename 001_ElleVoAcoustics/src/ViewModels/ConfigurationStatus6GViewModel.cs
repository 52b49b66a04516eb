/*
 * Exposes one ConfigurationStatus6G record as labelled properties for display and editing. Every
 * property reads from or writes straight into the wrapped record, so the view model holds no state
 * of its own. Durations are shown in milliseconds and converted back to TimeSpan on write. Several
 * flags and values are shown as read-only strings, and DisplayName attributes supply the labels
 * and the class caption.
 */
using ElleVo.Acoustics.Models;
using ElleVo.Common.Time;
using ElleVo.Common.ViewModel;
using System;
using System.ComponentModel;
using System.Windows;

namespace ElleVo.Acoustics.ViewModels
{
    [DisplayName("Configuration Status")]
    public class ConfigurationStatus6GViewModel : BindableObject
    {
        private readonly ConfigurationStatus6G configurationStatus;

        /// <summary>
        /// Returns null for a null record instead of throwing, so callers can map an absent status
        /// straight to an absent view model. The constructor throws for the same input.
        /// </summary>
        public static ConfigurationStatus6GViewModel Create(ConfigurationStatus6G configurationStatus)
        {
            if (configurationStatus is null)
                return null;
            else
                return new ConfigurationStatus6GViewModel(configurationStatus);
        }

        public ConfigurationStatus6GViewModel(ConfigurationStatus6G configurationStatus)
        {
            if (configurationStatus is null)
                throw new ArgumentNullException();
            this.configurationStatus = configurationStatus;
        }
        /// <summary>
        /// Computed from TimeController.UtcNow at each read and raises no change notice, so the age
        /// shown only moves when a binding reads it again.
        /// </summary>
        public string AgeLast => $"({(TimeController.UtcNow - this.configurationStatus.UtcTimeStamp).ToAgeString()}) {this.configurationStatus.UtcTimeStamp.ToDateTimeUserString()}";

        [DisplayName("Turn Around Time")]
        public double TurnAroundTime { get => this.configurationStatus.TurnAroundTime.TotalMilliseconds;
        set => this.configurationStatus.TurnAroundTime = value.TimeSpanFromMilliseconds(); }
        [DisplayName("Blocking Delay")]
        public double BlockingDelay { get => this.configurationStatus.BlockingDelay.TotalMilliseconds; 
        set => this.configurationStatus.BlockingDelay = value.TimeSpanFromMilliseconds(); }
        [DisplayName("Receiver Wait")]
        public double ReceiverWait { get => this.configurationStatus.ReceiverWait.TotalMilliseconds; 
            set => this.configurationStatus.ReceiverWait = value.TimeSpanFromMilliseconds(); }
        [DisplayName("Transmitter Wait")]
        public double TransmitterWait { get => this.configurationStatus.TransmitterWait.TotalMilliseconds; 
            set => this.configurationStatus.TransmitterWait = value.TimeSpanFromMilliseconds(); }
        [DisplayName("Navigation Power Level")]
        public int NavigationPowerLevel { get => this.configurationStatus.NavigationPowerLevel; 
            // The power level, gain and other int setters write straight through without raising
            // PropertyChanged.
            set => this.configurationStatus.NavigationPowerLevel = value; }
        [DisplayName("Telemetry Start Power Level")]
        public int TelemetryStartPowerLevel { get => this.configurationStatus.TelemetryStartPowerLevel; 
            set => this.configurationStatus.TelemetryStartPowerLevel = value; }
        [DisplayName("Telemetry Data Power Level")]
        public int TelemetryDataPowerLevel { get => this.configurationStatus.TelemetryDataPowerLevel; 
            set => this.configurationStatus.TelemetryDataPowerLevel = value; }
        [DisplayName("Linear Gain")]
        public int LinearGain { get => this.configurationStatus.LinearGain;
            set => this.configurationStatus.LinearGain = value; }
        [DisplayName("Detection Threshold")]
        public string DetectionThreshold { get => this.configurationStatus.DetectionThreshold.ToString(); }
        [DisplayName("CIS Channel")]
        public CIS CISChannel { get => this.configurationStatus.CISChannel; set { this.configurationStatus.CISChannel = value; RaisePropertyChanged(nameof(CISChannel)); } }

        [DisplayName("Enable HPR400 Ranging")]
        public bool EnableHPR400Ranging { get => this.configurationStatus.EnableHPR400Ranging; set => this.configurationStatus.EnableHPR400Ranging = value; }

        [DisplayName("Enable Common Interrogate Ranging")]
        public string EnableCommonInterrogateRanging { get => this.configurationStatus.EnableCommonInterrogateRanging.ToString(); }

        [DisplayName("Multi Element Support")]
        public string MultiElementSupport { get => this.configurationStatus.MultiElementSupport.ToString(); }

        [DisplayName("Responder Mode")]
        public string ResponderMode { get => this.configurationStatus.ResponderMode.ToString(); }

        [DisplayName("Pulse Position Replies")]
        public string PulsePositionReplies { get => this.configurationStatus.PulsePositionReplies.ToString(); }

        /// <summary>
        /// The "Off" label shows IsOff as text.
        /// </summary>
        [DisplayName("Off")]
        public string Off { get => this.configurationStatus.IsOff.ToString(); }

        [DisplayName("Activity Time")]
        public string ActivityTime { get => this.configurationStatus.ActivityTime.ToString(); }
    }
}
