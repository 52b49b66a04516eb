/*
 * Turns a G6 transceiver response into a view model for display. Each view model holds a reference
 * to its response and reads through it on every property access, so it shows the response's
 * current state. Category and DisplayName attributes label properties for tools that read
 * component metadata, such as property grids. Most properties have setters that discard the value,
 * so these properties look writable to such tools while their values still come only from the
 * response.
 */
using ElleVo.Acoustics.Models;
using ElleVo.Acoustics.ViewModels;
using System;
using System.ComponentModel;

namespace ElleVo.Acoustics.IO.G6Transceiver.ViewModels
{
    public static class G6TransceiverResponseViewModelFactory
    {
        /// <summary>
        /// Dispatches on runtime type. A FixedStatusResponse, or a subclass of it, gets a
        /// FixedStatusResponseViewModel; every other response, and null, yields null, so callers
        /// must handle a null result.
        /// </summary>
        public static G6TransceiverResponseViewModel Create(G6TransceiverResponse g6TransceiverResponse)
        {
            if(g6TransceiverResponse is FixedStatusResponse)
                return new FixedStatusResponseViewModel(g6TransceiverResponse as FixedStatusResponse);

            return null;
        }
    }

    /// <summary>
    /// Carries no members; it is the common return type of Create.
    /// </summary>
    public class G6TransceiverResponseViewModel
    {
        public G6TransceiverResponseViewModel()
        {
        }
    }

    public class FixedStatusResponseViewModel : G6TransceiverResponseViewModel
    {
        /// <summary>
        /// Not copied. Each getter below dereferences this response, and for most of them its
        /// FixedStatus, on every read.
        /// </summary>
        FixedStatusResponse fixedStatusResponse;

        /// <summary>
        /// Ctor
        /// </summary>
        /// <param name="fixedStatusResponse"></param>
        public FixedStatusResponseViewModel(FixedStatusResponse fixedStatusResponse)
        {
            this.fixedStatusResponse = fixedStatusResponse;
        }

        /// <summary>
        /// Only Data is placed in the Response category in this class.
        /// </summary>
        [Category("Response")]
        public string Data
        {
            get { return this.fixedStatusResponse.Data; }
            // The assigned value is dropped, so reading back always returns the response's Data.
            set { /* ReadOnly - NoOp */}
        }

        [DisplayName("UID")]
        public string UID
        {
            get { return this.fixedStatusResponse.FixedStatus.UID; }
            set { /* ReadOnly - NoOp */}
        }

        [DisplayName("Firmware Version")]
        public string FirmwareVersion
        {
            get { return this.fixedStatusResponse.FixedStatus.FirmwareVersion; }
            set { /* ReadOnly - NoOp */}
        }

        [DisplayName("Protocol Version")]
        public string ProtocolVersion
        {
            get { return this.fixedStatusResponse.FixedStatus.ProtocolVersion; }
            set { /* ReadOnly - NoOp */}
        }

        [DisplayName("Band")]
        public string TransducerBand
        {
            // Band and Type are converted to text with ToString, so the display shows their string
            // form rather than the underlying values.
            get { return this.fixedStatusResponse.FixedStatus.Transducer.Band.ToString(); }
            set { /* ReadOnly - NoOp */}
        }

        [DisplayName("Type")]
        public string TransducerType
        {
            get { return this.fixedStatusResponse.FixedStatus.Transducer.Type.ToString(); }
            set { /* ReadOnly - NoOp */}
        }

    }

    public class VolatileStatusResponseViewModel : G6TransceiverResponseViewModel
    {
        VolatileStatusResponse volatileStatusResponse;

        /// <summary>
        /// Ctor
        /// </summary>
        /// <param name="volatileStatusResponse"></param>
        public VolatileStatusResponseViewModel(VolatileStatusResponse volatileStatusResponse)
        {
            this.volatileStatusResponse = volatileStatusResponse;
        }

        [Category("Response")]
        public string Data
        {
            get { return this.volatileStatusResponse.Data; }
            set { /* ReadOnly - NoOp */}
        }

        public string Address
        {
            get { return this.volatileStatusResponse.Address;}
            set { /* ReadOnly - NoOp */}
        }
    }

    /// <summary>
    /// Unlike the sibling view models, these properties have no setter at all.
    /// </summary>
    public class ConfigurationStatusResponseViewModel : G6TransceiverResponseViewModel
    {
        ConfigurationStatusResponse configurationStatusResponse;

        /// <summary>
        /// Ctor
        /// </summary>
        /// <param name="configurationStatusResponse"></param>
        public ConfigurationStatusResponseViewModel(ConfigurationStatusResponse configurationStatusResponse)
        {
            this.configurationStatusResponse = configurationStatusResponse;
        }

        [Category("Response")]
        public string Data
        {
            get { return this.configurationStatusResponse.Data; }
        }

        public string Address
        {
            get { return this.configurationStatusResponse.Address; }
        }

        public ConfigurationStatus6GViewModel ConfigurationStatus
        {
            // Builds a new ConfigurationStatus6GViewModel on every read, so two reads give
            // different instances over the same status.
            get { return new ConfigurationStatus6GViewModel(this.configurationStatusResponse.ConfigurationStatus); }
        }
    }

    public class SimultaneousInterrogationResponseViewModel : G6TransceiverResponseViewModel
    {
        SimultaneousInterrogationResponse configurationStatusResponse;

        /// <summary>
        /// Ctor
        /// </summary>
        /// <param name="configurationStatusResponse"></param>
        public SimultaneousInterrogationResponseViewModel(SimultaneousInterrogationResponse configurationStatusResponse)
        {
            this.configurationStatusResponse = configurationStatusResponse;
        }

        [Category("Response")]
        public string Data
        {
            get { return this.configurationStatusResponse.Data; }
            set { /* ReadOnly - NoOp */}
        }

        public string Address
        {
            get { return this.configurationStatusResponse.Address; }
            set { /* ReadOnly - NoOp */}
        }
        /// <summary>
        /// The display name is the same text as the property name.
        /// </summary>
        [DisplayName("WakeUpTone")]
        public string WakeUpTone
        {
            get { return this.configurationStatusResponse.WakeUpTone; }
            set { /* ReadOnly - NoOp */}
        }

    }

}
