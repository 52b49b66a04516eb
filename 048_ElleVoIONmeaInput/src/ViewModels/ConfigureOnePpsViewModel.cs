/*
 * Provides a wizard page for the 1 PPS settings of an NMEA 1 PPS strategy: line edge, serial pin,
 * latency and which sentence supplies the time. The values are copied into this page when the
 * strategy is assigned, edited here, and written back only by SaveChanges. RevertChanges copies
 * them in again from the strategy. The sentence choices depend on the message-type page: only
 * sentence types enabled there are offered.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;

using ElleVo.Common.Helpers;
using ElleVo.Common.Time;
using ElleVo.Framework;
using ElleVo.Framework.ViewModels;
using ElleVo.IO.NmeaInput.Models;

namespace ElleVo.IO.NmeaInput.ViewModels
{
    public class ConfigureOnePpsViewModel : ConfigurationPageViewModelBase
    {
        #region Private Fields

        private NmeaOnePpsStrategy nmeaOnePpsStrategy;
        private MessageTypeViewModel messageTypeViewModel;
        /// <summary>
        /// Kept as a TimeSpan and shown to the view as text through the Latency property.
        /// </summary>
        private TimeSpan latency;

        #endregion

        #region Construction

        public ConfigureOnePpsViewModel(NmeaOnePpsStrategy nmeaOnePpsStrategy, MessageTypeViewModel messageTypeViewModel)
          : base(DialogButtons.OkCancel)
        {
            DisplayName = "1 PPS";
            // Assigning through the property, not the field, loads all edit values from the
            // strategy.
            NmeaOnePpsStrategy = nmeaOnePpsStrategy;
            this.messageTypeViewModel = messageTypeViewModel;
        }

        #endregion

        #region Public Properties

        public NmeaOnePpsStrategy NmeaOnePpsStrategy
        {
            get { return nmeaOnePpsStrategy; }
            private set
            {
                // Assigning the strategy that is already held does nothing, so RevertChanges
                // clears the field first to reload the values.
                if (nmeaOnePpsStrategy != value)
                {
                    nmeaOnePpsStrategy = value;

                    // setup the view model values
                    LineEdge = nmeaOnePpsStrategy.LineEdge;
                    SerialPinChange = nmeaOnePpsStrategy.SerialPinChange;
                    latency = nmeaOnePpsStrategy.Latency;
                    MessageSource = nmeaOnePpsStrategy.MessageSource;
                }
            }
        }

        public IODevice.IO.LineEdge LineEdge { get; set; }

        /// <summary>
        /// Each option pairs an enum value with its label for a selection list; only rising and
        /// falling edges are offered.
        /// </summary>
        public IEnumerable<Tuple<IODevice.IO.LineEdge, string>> LineEdgeOptions
        {
            get
            {
                yield return Tuple.Create<IODevice.IO.LineEdge, string>(IODevice.IO.LineEdge.Rising, "Rising");
                yield return Tuple.Create<IODevice.IO.LineEdge, string>(IODevice.IO.LineEdge.Falling, "Falling");
            }
        }

        public SerialPinChange SerialPinChange { get; set; }

        /// <summary>
        /// Only the CTS and CD pin changes can be chosen as the pulse input.
        /// </summary>
        public IEnumerable<Tuple<SerialPinChange, string>> SerialPinChangeOptions
        {
            get
            {
                yield return Tuple.Create<SerialPinChange, string>(SerialPinChange.CtsChanged, "CTS");
                yield return Tuple.Create<SerialPinChange, string>(SerialPinChange.CDChanged, "CD");
            }
        }

        public string Latency
        {
            get => latency.ToAgeSecondsString();
            set
            {
                // Text that cannot be parsed gives no value and is ignored, so the previous
                // latency stays.
                var timeSpan = value.ParseStringToTimeSpan();
                if (timeSpan.HasValue && timeSpan != latency)
                {
                    // Kept within 0 to 500 ms. For example, a parsed 800 ms is stored as 500 ms
                    // and a negative value as zero. The notification lets the view show the
                    // clamped value instead of the typed text.
                    latency = timeSpan.Value.Clamp(TimeSpan.Zero, TimeSpan.FromMilliseconds(500));
                    NotifyOfPropertyChange();
                }
            }
        }

        public OnePpsMessageSource MessageSource { get; set; }

        /// <summary>
        /// Re-evaluated on each read, so it reflects the current check boxes on the message-type
        /// page. If none of ZDA, RMC, GGA or GLL is enabled, the list is empty.
        /// </summary>
        public IEnumerable<Tuple<OnePpsMessageSource, string>> MessageSourceOptions
        {
            get
            {
                if (messageTypeViewModel.IsTypeEnabled<NmeaZdaStrategy>())
                    yield return Tuple.Create<OnePpsMessageSource, string>(OnePpsMessageSource.ZDA, "$--ZDA");

                if (messageTypeViewModel.IsTypeEnabled<NmeaRmcStrategy>())
                    yield return Tuple.Create<OnePpsMessageSource, string>(OnePpsMessageSource.RMC, "$--RMC");

                if (messageTypeViewModel.IsTypeEnabled<NmeaGgaStrategy>())
                    yield return Tuple.Create<OnePpsMessageSource, string>(OnePpsMessageSource.GGA, "$--GGA");

                if (messageTypeViewModel.IsTypeEnabled<NmeaGllStrategy>())
                    yield return Tuple.Create<OnePpsMessageSource, string>(OnePpsMessageSource.GLL, "$--GLL");
            }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Every combination of values is accepted, so this page never blocks the wizard.
        /// </summary>
        public override bool IsValid() => true;

        /// <summary>
        /// Only properties whose edited value differs from the strategy are assigned.
        /// </summary>
        public override void SaveChanges()
        {
            if (nmeaOnePpsStrategy.LineEdge != LineEdge)
                nmeaOnePpsStrategy.LineEdge = LineEdge;

            if (nmeaOnePpsStrategy.SerialPinChange != SerialPinChange)
                nmeaOnePpsStrategy.SerialPinChange = SerialPinChange;

            if (nmeaOnePpsStrategy.Latency != latency)
                nmeaOnePpsStrategy.Latency = latency;

            if (nmeaOnePpsStrategy.MessageSource != MessageSource)
                nmeaOnePpsStrategy.MessageSource = MessageSource;
        }

        public override void RevertChanges()
        {
            var strategy = nmeaOnePpsStrategy;
            nmeaOnePpsStrategy = null;
            NmeaOnePpsStrategy = strategy;
        }

        #endregion
    }
}
