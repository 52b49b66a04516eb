/*
 * Wraps a serial acoustic positioning device. It holds up to twelve optional decoder objects plus
 * an output writer, saves and restores which of them exist through XML, and routes each received
 * buffer to them. CreateTransport is given to the IoStrategy in the constructor. It picks a binary
 * framer when the hpr400 decoder is set, a start/end-byte framer for the mhiRov decoder, and a
 * newline framer otherwise. HandleReceivedDeviceData then either checksums a binary frame for the
 * hpr400 decoder, or cleans an ASCII line, validates it and splits it into fields that each
 * configured text decoder tries in turn. Each decoder setter detaches and disposes the old
 * instance and adds the new one's DataSource as a child of the device's DataSource; the PSIM SNS
 * setter also tells the SSB and LBP decoders whether SNS data will arrive.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Xml.Linq;
using ElleVo.Acoustics;
using ElleVo.Acoustics.IO;
using ElleVo.Acoustics.IO.Usbl;
using ElleVo.Common;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Time;
using ElleVo.Geodetics;
using ElleVo.IO.Usbl.Models;
using ElleVo.IO.Usbl.ViewModels;
using ElleVo.IODevice;
using ElleVo.IODevice.IO;
using ElleVo.IO.Usbl.Views;
using ElleVo.IODevice.ViewModels;
using ElleVo.NavViewCore.Observations;
using Caliburn.Micro;

namespace ElleVo.IO.Usbl
{
    /// <summary>
    /// Which decoder fields are non-null decides both how incoming bytes are framed and which
    /// parsers see them; in the code shown, that set is filled by ConfigFromXElement.
    /// </summary>
    public class Usbl: Device, Acoustics.IO.Usbl.IUsbl
    {
        /// <summary>
        /// Parent system reference; it is only stored and returned through the property and is not
        /// read by any other logic in this class.
        /// </summary>
        private UsblSystem usblSystem;
        /// <summary>
        /// Decoder slots, any mix of which may be null. Assign them through the internal properties
        /// rather than the fields so that DataSource children and disposal stay in step.
        /// </summary>
        private Hpr400DecodeStrategy hpr400DecodeStrategy;
        private PsimSsbDecodeStrategy psimSsbDecodeStrategy;
        private PsimSnsDecodeStrategy psimSnsDecodeStrategy;
        private PsimHrtDecodeStrategy psimHrtDecodeStrategy;
        private PsimLbpDecodeStrategy psimLbpDecodeStrategy;
        private PsimGpsDecodeStrategy psimGpsDecodeStrategy;
        private PsonUsblDecodeStrategy psonUsblDecodeStrategy;
        private GapsPtsaDecodeStrategy gapsPtsaDecodeStrategy;
        private LinkQuestLqfDecodeStrategy linkQuestLqfDecodeStrategy;
        private LinkQuestTp2DecodeStrategy linkQuestTp2DecodeStrategy;
        private NautronixAsciiDecodeStrategy nautronixAsciiDecodeStrategy;
        private MhiRovDecodeStrategy mhiRovDeocodeStrategy;
        private IBeaconService beaconService;
        /// <summary>
        /// Optional writer for outgoing data, created from the Output config element and loaded in
        /// OnLoaded.
        /// </summary>
        private UsblOutputStrategy outputStrategy;

        /// <summary>
        /// The name lambda is read lazily, so a later change to Name is seen by the IoStrategy.
        /// CreateTransport is passed as the transport factory and reads the decoder fields when it
        /// is called, not here, where they are all still null.
        /// </summary>
        public Usbl(Guid id) : base(id)
        {
            // Name prefixes every error and exception message logged in HandleReceivedDeviceData.
            Name = "USBL";
            IoStrategy = new IoStrategy(
                id.Create("IO"),
                () => Name,
                () => new SerialIOChannel(),
                CreateTransport,
                RawFileFormat.Ascii);
			

            // Resolved once from the Caliburn.Micro IoC container; ConfigFromXElement hands it to
            // every decoder it builds except the PSIM GPS one.
            beaconService = Caliburn.Micro.IoC.Get<IBeaconService>();
        }


	    /// <summary>
	    /// Read by ConfigFromXElement when constructing decoders, so they all receive the same
	    /// service instance held by this device.
	    /// </summary>
	    public IBeaconService BeaconService => beaconService;
		 
		#region Properties
		/// <summary>
		/// The USBL system that's nested under.
		/// </summary>
		public UsblSystem UsblSystem
		{
			get => usblSystem;
			set => usblSystem = value;
		}

        /// <summary>
        /// The USBL Offsets
        /// </summary>
        public IUsblDeviceOffsets UsblOffsets
        {
            // Returns the first offset-capable decoder in a fixed priority order: psimSsb, hpr400,
            // gapsPtsa (only when IsSax is true), nautronix, pson, then mhiRov. The other decoders
            // are never returned, and null means none of these is set. Example: with both hpr400
            // and mhiRov set, hpr400 is returned.
            get
            {
                //This is for the Nautronix D50, so not in the list, but good to include here.
                if (psimSsbDecodeStrategy != null)
                {
                    return psimSsbDecodeStrategy;
                }

                if (hpr400DecodeStrategy != null)
                {
                    return hpr400DecodeStrategy;
                }

                // A GAPS decoder whose IsSax is not true is skipped, and the search falls through
                // to the decoders below.
                if (gapsPtsaDecodeStrategy != null && gapsPtsaDecodeStrategy.IsSax == true)
                {
                    return gapsPtsaDecodeStrategy;
                }
               

                if (nautronixAsciiDecodeStrategy != null)
                {
                    return nautronixAsciiDecodeStrategy;
                }

                if (psonUsblDecodeStrategy != null)
                {
                    return psonUsblDecodeStrategy;
                }

                if (mhiRovDeocodeStrategy != null)
                {
                    return mhiRovDeocodeStrategy;
                }
               

                return null;
            }
        }

		internal UsblOutputStrategy OutputStrategy
		{
			get => outputStrategy;
			// Only swaps the reference; unlike the decoder setters, the previous value is not
			// detached or disposed here.
			set
			{
				if (outputStrategy != value)
				{
					outputStrategy = value;
				}
			}
		}

	    internal Hpr400DecodeStrategy Hpr400DecodeStrategy
	    {
		    get => hpr400DecodeStrategy;
		    // Assigning the same instance does nothing, which keeps a live decoder from being
		    // disposed and then re-added. Otherwise the old decoder's DataSource leaves the
		    // device's child list and the decoder is disposed before the new one is stored.
		    set
		    {
			    if (hpr400DecodeStrategy != value)
			    {
				    if (hpr400DecodeStrategy != null)
				    {
					    DataSource.RemoveChild(hpr400DecodeStrategy.DataSource);
					    hpr400DecodeStrategy.Dispose();
				    }

				    hpr400DecodeStrategy = value;

				    if (hpr400DecodeStrategy != null)
				    {
					    // These delegates let the decoder's data source open a new MainViewModel
					    // for this device, point its view at this device, and dispose the view
					    // model when it is closed. The hard cast there requires the closed context
					    // to be IDisposable.
					    if (hpr400DecodeStrategy.DataSource != null)
					    {
						    hpr400DecodeStrategy.DataSource.CreateConfigurationContext = () => CreateViewModel();
						    hpr400DecodeStrategy.DataSource.ViewConfigurationContext = () => this;
						    hpr400DecodeStrategy.DataSource.DeactivateConfigurationContext = o => ((IDisposable) o).Dispose();
					    }
					    DataSource.AddChild(hpr400DecodeStrategy.DataSource);
				    }
			    }
            }
        }

        internal PsimSsbDecodeStrategy PsimSsbDecodeStrategy
        {
            get => psimSsbDecodeStrategy;
            set
            {
                if (psimSsbDecodeStrategy != value)
                {
                    if (psimSsbDecodeStrategy != null)
                    {
                        DataSource.RemoveChild(psimSsbDecodeStrategy.DataSource);
                        psimSsbDecodeStrategy.Dispose();
                    }

                    psimSsbDecodeStrategy = value;

                    if (psimSsbDecodeStrategy != null)
                    {

                        // Tells the new SSB decoder whether an SNS decoder already exists; if SNS
                        // is assigned later, the SNS setter updates this flag. In
                        // ConfigFromXElement, SSB is built before SNS, so it gets false here and
                        // then true once the PSIMSNS element is loaded.
                        psimSsbDecodeStrategy.SetSNS(psimSnsDecodeStrategy != null);

                        if (psimSsbDecodeStrategy.DataSource != null)
                        {
                            psimSsbDecodeStrategy.DataSource.CreateConfigurationContext = () => CreateViewModel();
                            // Besides the view delegates, SSB also exposes this device as
                            // Configuration on both its main data source and its raw USBL data
                            // source.
                            psimSsbDecodeStrategy.DataSource.Configuration = () => this;
                            psimSsbDecodeStrategy.RawUsblDataSource.Configuration = () => this;
                            psimSsbDecodeStrategy.DataSource.ViewConfigurationContext = () => this;
                            psimSsbDecodeStrategy.DataSource.DeactivateConfigurationContext = o => ((IDisposable)o).Dispose();
                        }
                        DataSource.AddChild(psimSsbDecodeStrategy.DataSource);
                    }
                }
            }
        }

        internal PsimSnsDecodeStrategy PsimSnsDecodeStrategy
        {
            get => psimSnsDecodeStrategy;
            set
            {
                if (psimSnsDecodeStrategy != value)
                {
                    if (psimSnsDecodeStrategy != null)
                    {
                        DataSource.RemoveChild(psimSnsDecodeStrategy.DataSource);
                        psimSnsDecodeStrategy.Dispose();
                    }

                    psimSnsDecodeStrategy = value;

                    if (psimSnsDecodeStrategy != null)
                    {
                        DataSource.AddChild(psimSnsDecodeStrategy.DataSource);
                    }

                    // Presence of SNS is pushed to SSB and LBP on every change, including removal
                    // with a null value, so each of them knows whether SNS sentences will be fed
                    // to it via AddSns.
                    if (psimSsbDecodeStrategy != null)
                    {
                        psimSsbDecodeStrategy.SetSNS(psimSnsDecodeStrategy != null);
                    }

                    if (psimLbpDecodeStrategy != null)
                    {
                        psimLbpDecodeStrategy.SetSNS(psimSnsDecodeStrategy != null);
                    }
                }
            }
        }

        internal PsimHrtDecodeStrategy PsimHrtDecodeStrategy
        {
            // Plain swap: the old decoder is detached and disposed, and the new one's DataSource
            // is added. No SNS flag or view delegates are involved; the GPS setter below works the
            // same way.
            get => psimHrtDecodeStrategy;
            set
            {
                if (psimHrtDecodeStrategy != value)
                {
                    if (psimHrtDecodeStrategy != null)
                    {
                        DataSource.RemoveChild(psimHrtDecodeStrategy.DataSource);
                        psimHrtDecodeStrategy.Dispose();
                    }

                    psimHrtDecodeStrategy = value;

                    if (psimHrtDecodeStrategy != null)
                    {
                        DataSource.AddChild(psimHrtDecodeStrategy.DataSource);
                    }
                }
            }
        }

        internal PsimLbpDecodeStrategy PsimLbpDecodeStrategy
        {
            get => psimLbpDecodeStrategy;
            set
            {
                if (psimLbpDecodeStrategy != value)
                {
                    if (psimLbpDecodeStrategy != null)
                    {
                        DataSource.RemoveChild(psimLbpDecodeStrategy.DataSource);
                        psimLbpDecodeStrategy.Dispose();
                    }

                    psimLbpDecodeStrategy = value;

                    if (psimLbpDecodeStrategy != null)
                    {
                        // LBP gets the same SNS-presence flag as SSB. ConfigFromXElement loads LBP
                        // after SNS, so when both are configured it already receives true here.
                        psimLbpDecodeStrategy.SetSNS(psimSnsDecodeStrategy != null);
                        DataSource.AddChild(psimLbpDecodeStrategy.DataSource);
                    }
                }
            }
        }

        internal PsimGpsDecodeStrategy PsimGpsDecodeStrategy
        {
            get => psimGpsDecodeStrategy;
            set
            {
                if (psimGpsDecodeStrategy != value)
                {
                    if (psimGpsDecodeStrategy != null)
                    {
                        DataSource.RemoveChild(psimGpsDecodeStrategy.DataSource);
                        psimGpsDecodeStrategy.Dispose();
                    }

                    psimGpsDecodeStrategy = value;

                    if (psimGpsDecodeStrategy != null)
                    {
                        DataSource.AddChild(psimGpsDecodeStrategy.DataSource);
                    }
                }
            }
        }

        internal GapsPtsaDecodeStrategy GapsPtsaDecodeStrategy
        {
            get => gapsPtsaDecodeStrategy;
            // The GAPS, TP2, nautronix, pson and mhiRov setters repeat the HPR pattern:
            // same-instance no-op, detach and dispose the old decoder, wire the view delegates,
            // then add the child.
            set
            {
                if (gapsPtsaDecodeStrategy != value)
                {
                    if (gapsPtsaDecodeStrategy != null)
                    {
                        DataSource.RemoveChild(gapsPtsaDecodeStrategy.DataSource);
                        gapsPtsaDecodeStrategy.Dispose();
                    }

                    gapsPtsaDecodeStrategy = value;

                    if (gapsPtsaDecodeStrategy != null)
                    {
                        if (gapsPtsaDecodeStrategy.DataSource != null)
                        {
                            gapsPtsaDecodeStrategy.DataSource.CreateConfigurationContext = () => CreateViewModel();
                            gapsPtsaDecodeStrategy.DataSource.ViewConfigurationContext = () => this;
                            gapsPtsaDecodeStrategy.DataSource.DeactivateConfigurationContext = o => ((IDisposable)o).Dispose();
                        }
                        DataSource.AddChild(gapsPtsaDecodeStrategy.DataSource);
                    }
                }
            }
        }

        internal LinkQuestLqfDecodeStrategy LinkQuestLqfDecodeStrategy
        {
            get => linkQuestLqfDecodeStrategy;
            set
            {
                if (linkQuestLqfDecodeStrategy != value)
                {
                    if (linkQuestLqfDecodeStrategy != null)
                    {
                        DataSource.RemoveChild(linkQuestLqfDecodeStrategy.DataSource);
                        linkQuestLqfDecodeStrategy.Dispose();
                    }

                    linkQuestLqfDecodeStrategy = value;

                    // As with the SNS, HRT, LBP and GPS decoders, no configuration delegates are
                    // set here; only the DataSource child link is made.
                    if (linkQuestLqfDecodeStrategy != null)
                    {
                        DataSource.AddChild(linkQuestLqfDecodeStrategy.DataSource);
                    }
                }
            }
        }

        internal LinkQuestTp2DecodeStrategy LinkQuestTp2DecodeStrategy
        {
            get => linkQuestTp2DecodeStrategy;
            set
            {
                if (linkQuestTp2DecodeStrategy != value)
                {
                    if (linkQuestTp2DecodeStrategy != null)
                    {
                        DataSource.RemoveChild(linkQuestTp2DecodeStrategy.DataSource);
                        linkQuestTp2DecodeStrategy.Dispose();
                    }

                    linkQuestTp2DecodeStrategy = value;

                    if (linkQuestTp2DecodeStrategy != null)
                    {
                        if (linkQuestTp2DecodeStrategy.DataSource != null)
                        {
                            linkQuestTp2DecodeStrategy.DataSource.CreateConfigurationContext = () => CreateViewModel();
                            linkQuestTp2DecodeStrategy.DataSource.ViewConfigurationContext = () => this;
                            linkQuestTp2DecodeStrategy.DataSource.DeactivateConfigurationContext = o => ((IDisposable)o).Dispose();
                        }
                        DataSource.AddChild(linkQuestTp2DecodeStrategy.DataSource);
                    }
                }
            }
        }


        internal NautronixAsciiDecodeStrategy NautronixAsciiDecodeStrategy
        {
            get => nautronixAsciiDecodeStrategy;
            set
            {
                if (nautronixAsciiDecodeStrategy != value)
                {
                    if (nautronixAsciiDecodeStrategy != null)
                    {
                        DataSource.RemoveChild(nautronixAsciiDecodeStrategy.DataSource);
                        nautronixAsciiDecodeStrategy.Dispose();
                    }

                    nautronixAsciiDecodeStrategy = value;

                    if (nautronixAsciiDecodeStrategy != null)
                    {
                        if (nautronixAsciiDecodeStrategy.DataSource != null)
                        {
                            nautronixAsciiDecodeStrategy.DataSource.CreateConfigurationContext = () => CreateViewModel();
                            nautronixAsciiDecodeStrategy.DataSource.ViewConfigurationContext = () => this;
                            nautronixAsciiDecodeStrategy.DataSource.DeactivateConfigurationContext = o => ((IDisposable)o).Dispose();
                        }

                        DataSource.AddChild(nautronixAsciiDecodeStrategy.DataSource);
                    }
                }
            }
        }

        internal PsonUsblDecodeStrategy PsonUsblDecodeStrategy
        {
            get => psonUsblDecodeStrategy;
            set
            {
                if (psonUsblDecodeStrategy != value)
                {
                    if (psonUsblDecodeStrategy != null)
                    {
                        DataSource.RemoveChild(psonUsblDecodeStrategy.DataSource);
                        psonUsblDecodeStrategy.Dispose();
                    }

                    psonUsblDecodeStrategy = value;

                    if (psonUsblDecodeStrategy != null)
                    {
                        if (psonUsblDecodeStrategy.DataSource != null)
                        {
                            psonUsblDecodeStrategy.DataSource.CreateConfigurationContext = () => CreateViewModel();
                            psonUsblDecodeStrategy.DataSource.ViewConfigurationContext = () => this;
                            // This conditional cast disposes the closed context only when it is
                            // IDisposable and otherwise does nothing; the mhiRov setter does the
                            // same, where the other decoders use a hard cast.
                            psonUsblDecodeStrategy.DataSource.DeactivateConfigurationContext = o => (o as IDisposable)?.Dispose();
                        }
                        DataSource.AddChild(psonUsblDecodeStrategy.DataSource);
                    }

                }
            }
        }

        internal MhiRovDecodeStrategy MhiRovDecodeStrategy
        {
            get => mhiRovDeocodeStrategy;
            set
            {
                if (mhiRovDeocodeStrategy != value)
                {
                    if (mhiRovDeocodeStrategy != null)
                    {
                        DataSource.RemoveChild(mhiRovDeocodeStrategy.DataSource);
                        mhiRovDeocodeStrategy.Dispose();
                    }

                    mhiRovDeocodeStrategy = value;

                    if (mhiRovDeocodeStrategy != null)
                    {
                        if (mhiRovDeocodeStrategy.DataSource != null)
                        {
                            mhiRovDeocodeStrategy.DataSource.CreateConfigurationContext = () => CreateViewModel();
                            mhiRovDeocodeStrategy.DataSource.ViewConfigurationContext = () => this;
                            mhiRovDeocodeStrategy.DataSource.DeactivateConfigurationContext = o => (o as IDisposable)?.Dispose();
                        }
                        DataSource.AddChild(mhiRovDeocodeStrategy.DataSource);
                    }

                }
            }
        }



		/// <summary>
		/// Writes a Version attribute, then one child of Messages for each non-null decoder. The
		/// children are keyed by the same element names that ConfigFromXElement looks up, so a key
		/// renamed here must be renamed there too or that decoder will not be restored. The Version
		/// attribute is not read back by ConfigFromXElement.
		/// </summary>
		public override XElement ConfigToXElement(XElement config)
        {
            config.Add(new XAttribute("Version", "1.0"));

            //save message configuration
            var messages = new XElement("Messages");
            if (hpr400DecodeStrategy != null)
            {
                messages.Add(hpr400DecodeStrategy.ToXElement("HPR400"));
            }
            if (psimSsbDecodeStrategy != null)
            {
                messages.Add(psimSsbDecodeStrategy.ToXElement("PSIMSSB"));
            }
            if (psimSnsDecodeStrategy != null)
            {
                messages.Add(psimSnsDecodeStrategy.ToXElement("PSIMSNS"));
            }
            if (psimHrtDecodeStrategy != null)
            {
                messages.Add(psimHrtDecodeStrategy.ToXElement("PSIMHRT"));
            }
            if (psimLbpDecodeStrategy != null)
            {
                messages.Add(psimLbpDecodeStrategy.ToXElement("PSIMLBP"));
            }
            if (psimGpsDecodeStrategy != null)
            {
                messages.Add(psimGpsDecodeStrategy.ToXElement("PSIMGPS"));
            }
            if (gapsPtsaDecodeStrategy != null)
            {
                messages.Add(gapsPtsaDecodeStrategy.ToXElement("PTSA"));
            }
            if (linkQuestLqfDecodeStrategy != null)
            {
                messages.Add(linkQuestLqfDecodeStrategy.ToXElement("LQF"));
            }
            if (linkQuestTp2DecodeStrategy != null)
            {
                messages.Add(linkQuestTp2DecodeStrategy.ToXElement("TP2"));
            }

            if (nautronixAsciiDecodeStrategy != null)
            {
                messages.Add(nautronixAsciiDecodeStrategy.ToXElement("NautronixAscii"));
            }

            if (psonUsblDecodeStrategy != null)
            {
                messages.Add(psonUsblDecodeStrategy.ToXElement("PSONUSBL"));
            }

            if (mhiRovDeocodeStrategy != null)
            {
                messages.Add(mhiRovDeocodeStrategy.ToXElement("MHIROV"));
            }

            // Messages is added even when it has no children; Output is written only when an
            // output strategy exists.
            config.Add(messages);

            if (outputStrategy != null)
            {
                config.Add(outputStrategy.ToXElement("Output"));
            }

            return config;
        }

        /// <summary>
        /// Each element that is present creates a fresh decoder through its property setter, which
        /// disposes any previous one, and then lets that decoder read its own settings. An absent
        /// element leaves the existing decoder untouched rather than clearing it, and a missing
        /// Messages element skips all decoders.
        /// </summary>
        public override void ConfigFromXElement(XElement config)
        {
            var outputElement = config.Element("Output");
            if (outputElement != null)
            {
                // A new UsblOutputStrategy replaces any current one through the setter and then
                // reads its settings from the element.
                OutputStrategy = new UsblOutputStrategy(this, new UsblOutputConfig());
                OutputStrategy.FromXElement(outputElement);
            }

            var messages = config.Element("Messages");
            if (messages != null)
            {
                // Lookups use exact element names, so a missing or misspelt element just leaves
                // that decoder as it was.
                var messageElement = messages.Element("HPR400");
                if (messageElement != null)
                {
                    // The decoder is assigned before FromXElement runs, so its DataSource is
                    // already a child of this device while its settings load.
                    Hpr400DecodeStrategy = new Hpr400DecodeStrategy(this, BeaconService);
                    Hpr400DecodeStrategy.FromXElement(messageElement);
                }

                messageElement = messages.Element("PSIMSSB");
                if (messageElement != null)
                {
                    PsimSsbDecodeStrategy = new PsimSsbDecodeStrategy(this, BeaconService);
                    PsimSsbDecodeStrategy.FromXElement(messageElement);
                }

                messageElement = messages.Element("PSIMSNS");
                if (messageElement != null)
                {
                    PsimSnsDecodeStrategy = new PsimSnsDecodeStrategy(this, BeaconService);
                    PsimSnsDecodeStrategy.FromXElement(messageElement);
                }

                messageElement = messages.Element("PSIMHRT");
                if (messageElement != null)
                {
                    PsimHrtDecodeStrategy = new PsimHrtDecodeStrategy(this, BeaconService);
                    PsimHrtDecodeStrategy.FromXElement(messageElement);
                }

                messageElement = messages.Element("PSIMLBP");
                if (messageElement != null)
                {
                    PsimLbpDecodeStrategy = new PsimLbpDecodeStrategy(this, BeaconService);
                    PsimLbpDecodeStrategy.FromXElement(messageElement);
                }

                messageElement = messages.Element("PSIMGPS");
                if (messageElement != null)
                {
                    // The PSIM GPS decoder is the only one constructed without the beacon service.
                    PsimGpsDecodeStrategy = new PsimGpsDecodeStrategy(this);
                    PsimGpsDecodeStrategy.FromXElement(messageElement);
                }

                messageElement = messages.Element("PTSA");
                if (messageElement != null)
                {
                    GapsPtsaDecodeStrategy = new GapsPtsaDecodeStrategy(this, BeaconService);
                    GapsPtsaDecodeStrategy.FromXElement(messageElement);
                }

                messageElement = messages.Element("LQF");
                if (messageElement != null)
                {
                    LinkQuestLqfDecodeStrategy = new LinkQuestLqfDecodeStrategy(this, BeaconService);
                    LinkQuestLqfDecodeStrategy.FromXElement(messageElement);
                }

                messageElement = messages.Element("TP2");
                if (messageElement != null)
                {
                    LinkQuestTp2DecodeStrategy = new LinkQuestTp2DecodeStrategy(this, BeaconService);
                    LinkQuestTp2DecodeStrategy.FromXElement(messageElement);
                }

                messageElement = messages.Element("NautronixAscii");
                if (messageElement != null)
                {
                    NautronixAsciiDecodeStrategy = new NautronixAsciiDecodeStrategy(this, BeaconService);
                    NautronixAsciiDecodeStrategy.FromXElement(messageElement);
                }

                messageElement = messages.Element("PSONUSBL");
                if (messageElement != null)
                {
                    PsonUsblDecodeStrategy = new PsonUsblDecodeStrategy(this, BeaconService);
                    PsonUsblDecodeStrategy.FromXElement(messageElement);
                }

                messageElement = messages.Element("MHIROV");
                if (messageElement != null)
                {
                    MhiRovDecodeStrategy = new MhiRovDecodeStrategy(this, BeaconService);
                    MhiRovDecodeStrategy.FromXElement(messageElement);
                }

            }

        }
		#endregion

		#region Helpers

		/// <summary>
		/// Passed to the IoStrategy as the transport factory, it reads the decoder fields at call
		/// time. Precedence: hpr400 beats mhiRov, and any other mix of decoders gets a
		/// newline-delimited ASCII transport. Example: a configuration with only PSIM decoders
		/// yields the '\n' transport.
		/// </summary>
		protected StreamDataTransport CreateTransport(IOChannel ioChannel)
		{
			if (hpr400DecodeStrategy != null)
			{
                //For Binary HPR400, need to parse on exact start and stop bytes
                return new BinaryHprDataTransport(ioChannel.StreamResource);
			}
            // The mhiRov framer is delimited by the decoder's own start and end bytes rather than
            // by newline.
            if (mhiRovDeocodeStrategy != null)
            {
                //For Check every character, need to parse on exact start and stop bytes
                return new AsciiDataTransport(ioChannel.StreamResource, MhiRovDecodeStrategy.StartBytes, MhiRovDecodeStrategy.EndBytes);
            }
            else
			{
                //Check every character...
                return new AsciiDataTransport(ioChannel.StreamResource, '\n');
			}
		}

		/// <summary>
		/// The binary and ASCII paths are exclusive: when the hpr400 decoder is set, every buffer
		/// is treated as binary and no text decoder runs. The outer catch logs any exception from
		/// either path as a decode exception instead of letting it propagate to the caller.
		/// </summary>
		protected override void HandleReceivedDeviceData(RawDataReceivedEventArgs e)
		{
			try
		    {
                //USBL HPR400
                if (hpr400DecodeStrategy != null)
				{
					var msgLen = BinaryConverters.ByteToUInt16(e.Data, 1);

					//Checksum minus 3 bytes
					var end = e.Data.Length - 3;
					// The checksum is the 16-bit value read at offset Length - 3, and it covers
					// bytes 0 to Length - 4. Example: a 20-byte frame sets end to 17, sums bytes 0
					// to 16, and compares that sum with the UInt16 read from bytes 17 and 18. Byte
					// 19 is in neither the sum nor the checksum.
					var checkSum1 = BinaryConverters.ByteToUInt16(e.Data, end);

					var checkSum2 = 0;
					for (var i = 0; i < end; i++)
					{
						checkSum2 += e.Data[i];
					}
					// The sum is reduced to its low 16 bits before comparing, so a byte total of
					// 70000 becomes 70000 & 0xFFFF = 4464.
					checkSum2 = checkSum2 & 0xFFFF;

					if (checkSum2 == checkSum1)
					{
						// Only frames whose byte at offset 3 equals 1 are decoded; other types
						// pass the checksum silently, without counting as sentences or errors.
						if (e.Data[3] == 1) //Decode Message Type 1
						{ 
						    if (hpr400DecodeStrategy.Decode(e.SysTime, e.Data))
						    {
						        DecodeStatus.Sentences++;
						        // LastDecodeSysTime is updated only on this binary path.
						        DecodeStatus.LastDecodeSysTime = e.SysTime;
								DecodeStatus.PetTheDog();	
							}
						}
					}
					else
					{
						// A mismatched frame is logged with a UTC time derived from its system
						// time and then dropped.
						DecodeStatus.UpdateErrors(TimeController.UtcFromSystem(e.SysTime), $"{Name} - Message failed checksum", null);							
					}

				}
				//Ascii USBL
				else
				{
                    // ASCII decoding turns any byte above 0x7F into '?', which the invalid-byte
                    // check below can then see.
                    var str = Encoding.ASCII.GetString(e.Data, 0, e.Data.Length);


				    //Remove any $, this can occurs in the middle of buffers.
				    if (psimHrtDecodeStrategy != null || psimLbpDecodeStrategy != null || psimSsbDecodeStrategy != null
				        || psimSnsDecodeStrategy != null || psimGpsDecodeStrategy != null)
				    {
				        // When any PSIM decoder is set, '$,' is collapsed to '$' and any text
				        // before the start of an NMEA message is dropped.
				        str = str.Replace("$,", "$");
				        str = NmeaSentence.StartOfNmeaMessage(str);
                        // An empty result or a non-$PSIM start returns early. A device that mixes
                        // PSIM decoders with other ASCII decoders therefore passes only $PSIM
                        // lines to all of them.
                        if (str == null || str == string.Empty || !str.StartsWith("$PSIM"))
                        {
                            DecodeStatus.UpdateErrors(e.UtcTime, $"{Name} - Non-PSIM type message detected", e.ToString());
                            return;
                        }
                    }

                    // Trailing CR and LF are removed before the checksum check and the split, so
                    // the last field does not carry line endings.
                    str = str.TrimEnd('\r', '\n');

					//We know USBL data looks like this: "192, 240225.000,003135.8,07,F,-39,.... " 
					//GAPS: Also: ? BAS,298.839,2.528, -18.83, 19.9,222998,31996p 
					//LQF: Also: ? BAS,299 50.95,2.443,-19.4,26.7,222998,31689p ???
					if (LinkQuestTp2DecodeStrategy != null)
					{
						//Clear out double spaces in Linkquest TP2 data. Have seen up to 18 spaces.
						while (str.Contains("  "))
						{
							//Replace any double spaces with single.
							//Sometimes, the TP2 has quite a few more spaces, so repeating until none are left...
							str = System.Text.RegularExpressions.Regex.Replace(str, "  ", " ");
						}

						//These must have commas..
						//Replace any single spaces with commas.
						str = System.Text.RegularExpressions.Regex.Replace(str, " ", ",");
					}

					// Above, TP2 lines have each run of spaces roughly halved per pass until only
					// single spaces remain, and those then become commas: a run of 18 spaces goes
					// 18, 9, 5, 3, 2, 1, and 'A 1' becomes 'A,1'. Here, LQF and mhiRov lines
					// instead lose every space, so 'BAS,299 50.95' becomes 'BAS,29950.95'.
					if (LinkQuestLqfDecodeStrategy != null || MhiRovDecodeStrategy != null)
					{
						//Clear out any extra spaces.
					    str = System.Text.RegularExpressions.Regex.Replace(str, " ", "");
					}

				    // Lines with bytes that NmeaSentence rejects are logged and dropped before any
				    // decoder sees them.
				    if (!NmeaSentence.CheckForInvalidBytes(str))
				    {
				        DecodeStatus.UpdateErrors(e.UtcTime, $"{Name} - Invalid bytes detected in message", e.ToString());
						return;
					}

                    //Some sentences don't have checksums.
                    if (NmeaSentence.HasChecksum(str))
				    {
				        // The checksum is enforced only when the line carries one; lines without
				        // one go straight to splitting.
				        if (!NmeaSentence.IsChecksumValid(str))
				        {
				            DecodeStatus.UpdateErrors(e.UtcTime, $"{Name} - Checksum for NMEA message failed", e.ToString());
							return;
						}
					}

					// '*' is a delimiter so that a trailing checksum becomes its own last field
					// instead of sticking to the final value; for example, '$X,1,2*3F' splits into
					// '$X', '1', '2' and '3F'.
					var delimiters = new[] { ',', '*' };
				    //nautronix uses BS in their sentences
				    if (nautronixAsciiDecodeStrategy != null)
				    {
				        // The nautronix decoder also splits on spaces. This runs after the space
				        // handling above, so any spaces still present become field breaks.
				        delimiters = new[] {',', '*', ' '};
                    }
                    //mhirov: remove leading and trailing commas
                    if (mhiRovDeocodeStrategy != null)
                    {
                        // Leading and trailing commas are trimmed for mhiRov, so ',A,B,' splits
                        // into 'A' and 'B' without empty end fields.
                        str = str.Trim(new char[] { ',' });
                    }

					// The same field array is offered to each configured text decoder below.
					var s = str.Split(delimiters);

					if (s.Length == 0)
					{
						return;
					}

				    // A throw from one decoder skips the decoders after it for this line and is
				    // logged here; the decoders before it have already counted their success.
				    try
				    {
                        //Check for SNS first if decodeing both. 
                        //There is some sense in getting them in this order.
				        if (psimSnsDecodeStrategy != null && psimSnsDecodeStrategy.Decode(e.SysTime, s, e.Data))
				        {
				            DecodeStatus.Sentences++;
				            DecodeStatus.PetTheDog();

                            //Must have SNS for SSB (could be disabled)
				            if (psimSsbDecodeStrategy != null)
				            {
				                psimSsbDecodeStrategy.AddSns(psimSnsDecodeStrategy.PsimSnsDataSentence);
				            }
				            //Must have SNS for LBP (could be disabled)
				            if (psimLbpDecodeStrategy != null)
				            {
				                psimLbpDecodeStrategy.AddSns(psimSnsDecodeStrategy.PsimSnsDataSentence);
				            }
				        }

				        // Each decoder gets the fields regardless of earlier successes, so a line
				        // accepted by two decoders counts twice in Sentences.
				        if (psimSsbDecodeStrategy != null && psimSsbDecodeStrategy.Decode(e.SysTime, s, e.Data))
				        {
				            DecodeStatus.Sentences++;
				            DecodeStatus.PetTheDog();
				        }

				        if (psimLbpDecodeStrategy != null && psimLbpDecodeStrategy.Decode(e.SysTime, s, e.Data))
				        {
				            DecodeStatus.Sentences++;
				            DecodeStatus.PetTheDog();
				        }

				        if (psimHrtDecodeStrategy != null && psimHrtDecodeStrategy.Decode(e.SysTime, s, e.Data))
				        {
				            DecodeStatus.Sentences++;
				            DecodeStatus.PetTheDog();
				        }

				        if (psimGpsDecodeStrategy != null && psimGpsDecodeStrategy.Decode(e.SysTime, s, e.Data))
				        {
				            DecodeStatus.Sentences++;
				            DecodeStatus.PetTheDog();
				        }


				        if (gapsPtsaDecodeStrategy != null && gapsPtsaDecodeStrategy.Decode(e.SysTime, s, e.Data))
				        {
				            DecodeStatus.Sentences++;
				            DecodeStatus.PetTheDog();
				        }

				        if (LinkQuestLqfDecodeStrategy != null && LinkQuestLqfDecodeStrategy.Decode(e.SysTime, s, e.Data))
				        {
				            DecodeStatus.Sentences++;
				            DecodeStatus.PetTheDog();
				        }

				        if (LinkQuestTp2DecodeStrategy != null && LinkQuestTp2DecodeStrategy.Decode(e.SysTime, s, e.Data))
				        {
                            DecodeStatus.Sentences++;
				            DecodeStatus.PetTheDog();
				        }

				        if (NautronixAsciiDecodeStrategy != null && NautronixAsciiDecodeStrategy.Decode(e.SysTime, s, e.Data))
				        {
				            DecodeStatus.Sentences++;
				            DecodeStatus.PetTheDog();
				        }

				        if (PsonUsblDecodeStrategy != null && PsonUsblDecodeStrategy.Decode(e.SysTime, s, e.Data))
				        {
				            DecodeStatus.Sentences++;
				            DecodeStatus.PetTheDog();
				        }

                        if (MhiRovDecodeStrategy != null && MhiRovDecodeStrategy.Decode(e.SysTime, s, e.Data))
                        {
                            DecodeStatus.Sentences++;
                            DecodeStatus.PetTheDog();
                        }


                    }
                    catch (Exception ex)
				    {
				        // Decoder exceptions are logged under the line's UTC time with the device
				        // name prefixed.
				        DecodeStatus.UpdateExceptions(e.UtcTime, $"{Name} - {ex.Message}", null);
					}
				}
			}
			catch (Exception ex)
			{
				DecodeStatus.UpdateExceptions(e.UtcTime, $"{Name} - {ex.Message}", null);
			}		
		}

		/// <summary>
		/// After the base unload, this disposes the decoder and output fields checked below that
		/// are set; the fields are not cleared to null.
		/// </summary>
		public override void OnUnloaded()
		{
			base.OnUnloaded();

            if (hpr400DecodeStrategy != null)
            {
                hpr400DecodeStrategy.Dispose();
            }
            if (psimSsbDecodeStrategy != null)
			{
				psimSsbDecodeStrategy.Dispose();
			}
			if (psimSnsDecodeStrategy != null)
			{
				psimSnsDecodeStrategy.Dispose();
			}
			if (psimLbpDecodeStrategy != null)
			{
				psimLbpDecodeStrategy.Dispose();
			}
			if (psimHrtDecodeStrategy != null)
			{
				psimHrtDecodeStrategy.Dispose();
			}
            if (psimGpsDecodeStrategy != null)
            {
                psimGpsDecodeStrategy.Dispose();
            }
            if (gapsPtsaDecodeStrategy != null)
            {
                gapsPtsaDecodeStrategy.Dispose();
            }
			if (linkQuestLqfDecodeStrategy != null)
			{
                linkQuestLqfDecodeStrategy.Dispose();
			}
			if (linkQuestTp2DecodeStrategy != null)
			{
				linkQuestTp2DecodeStrategy.Dispose();
			}
			if (outputStrategy != null)
			{
				outputStrategy.Dispose();
			}

            if (nautronixAsciiDecodeStrategy != null)
            {
                nautronixAsciiDecodeStrategy.Dispose();
            }
            if (mhiRovDeocodeStrategy != null)
            {
                mhiRovDeocodeStrategy.Dispose();
            }		
        }

		/// <summary>
		/// The output strategy is loaded after the base load, and only if one has been created, for
		/// example by ConfigFromXElement.
		/// </summary>
		public override void OnLoaded()
		{
			base.OnLoaded();
			if (outputStrategy != null)
			{
				outputStrategy.Load();
			}
		}

        /// <summary>
        /// The field is static, so one dictionary is created on first access and shared by every
        /// Usbl instance.
        /// </summary>
        private static ResourceDictionary resources;

		public override ResourceDictionary Resources => resources ?? (resources = new Dictionary());

        /// <summary>
        /// Also invoked by the decoder DataSource delegates, so each configuration view opened from
        /// a decoder gets a new MainViewModel for this device.
        /// </summary>
        public override DeviceViewModel CreateViewModel()
		{
			return new MainViewModel(this);
		}

        /// <summary>
        /// Asks the IoStrategy to rebuild its data transport. Because CreateTransport reads the
        /// decoder fields, a rebuild after the decoders change can yield a different framer.
        /// </summary>
        public void SwitchTransport()
        {
            this.IoStrategy.RecreateDataTransport();
        }


        /// <summary>
        /// Encodes the text as ASCII and writes the whole buffer; each non-null write counts in
        /// DecodeStatus.Sentences, so that counter mixes sent and decoded lines.
        /// </summary>
        public void Write(string output)
        {
            if (output != null)
            {
                var data = Encoding.ASCII.GetBytes(output);
                IoStrategy.WriteData(data, 0, data.Length, false);
                DecodeStatus.Sentences++;
            }
            // PetTheDog is called even for null output, although nothing is then written or
            // counted.
            DecodeStatus.PetTheDog();
        }

		#endregion
	}
}
