/*
 * Defines a serial Lodestar device and the factory that creates it. An ASCII transport splits
 * incoming data on newline and hands each line to Decode. Decode classifies the line by its tail,
 * copies the message bytes and passes them to a SON1 or SON2 decode strategy. Strategies are
 * created on the first matching message or from saved configuration, and the property setters
 * attach each one to the device's data source tree. Decode counts published sentences and records
 * exceptions and unmatched lines in DecodeStatus, and configuration round-trips as SON1 and SON2
 * elements.
 */
namespace ElleVo.IO.LodestarInput
{
	#region Usings

	using System;
	using System.ComponentModel.Composition;
	using System.Xml.Linq;
	using ElleVo.Common.Helpers;
	using ElleVo.Common.Interfaces;
	using ElleVo.IO.LodestarInput.DecodeStrategies;
	using ElleVo.IODevice;
	using ElleVo.IODevice.IO;
	using System.Diagnostics;
    using System.Windows;
    using System.Linq;
    using ElleVo.IO.LodestarInput.ViewModels;

    #endregion

    /// <summary>
    /// Exported through MEF as an IDeviceFactory so the host can discover it and create devices by
    /// id.
    /// </summary>
    [Export(typeof(IDeviceFactory))]
	[DeviceMetadata(typeof(LodestarInput), "Lodestar Input")]
	public class LodestarInputFactory : IDeviceFactory
	{
		public Device CreateDevice(Guid id)
		{
			return new LodestarInput(id);
		}
	}

	public class LodestarInput : Device
	{
		private const String LODESTAR = "Lodestar";
		private Son1DecodeStrategy son1DecodeStrategy;
		private Son2DecodeStrategy son2DecodeStrategy;

		public LodestarInput(Guid id) : base(id)
		{
			Name = LODESTAR;
			// Name is passed as a delegate, so the current name is read whenever it is needed; the
			// IO id is built from the device id and the text "IO".
			IoStrategy = new IoStrategy(GuidUtility.Create(id, "IO"), () => Name, () => new SerialIOChannel(), io => new AsciiDataTransport(io.StreamResource, '\n'), RawFileFormat.Ascii);

			Son1DecodeStrategy = null;
			Son1DecodeStrategy = null;
		}

		internal Son1DecodeStrategy Son1DecodeStrategy
		{
			get => son1DecodeStrategy;
			// Assigning the same instance does nothing. Otherwise the old strategy is detached
			// from the data source and disposed before the new one is attached, so assigning null
			// releases it.
			set
			{
				if (son1DecodeStrategy == value)
				{
					return;
				}

				if (son1DecodeStrategy != null)
				{
					DataSource.RemoveChild(son1DecodeStrategy.DataSource);
                    son1DecodeStrategy.Dispose();
                }

                son1DecodeStrategy = value;

				if (son1DecodeStrategy != null)
				{
					DataSource.AddChild(son1DecodeStrategy.DataSource);
				}
            }
        }

		internal Son2DecodeStrategy Son2DecodeStrategy
		{
			get => son2DecodeStrategy;
			// Same detach, dispose and attach rule as Son1DecodeStrategy.
			set
			{
				if (son2DecodeStrategy == value)
				{
					return;
				}

				if (son2DecodeStrategy != null)
				{
					DataSource.RemoveChild(son2DecodeStrategy.DataSource);
                    son2DecodeStrategy.Dispose();
                }

                son2DecodeStrategy = value;

				if (son2DecodeStrategy != null)
				{
					DataSource.AddChild(son2DecodeStrategy.DataSource);
				}
            }
		}

		public override XElement ConfigToXElement(XElement config)
		{
			config.Add(new XAttribute("Version", "1.0"));
			// Only existing strategies are written, so a device that never received SON2 stores no
			// SON2 element.
			if (son1DecodeStrategy != null)
			{
				config.Add(son1DecodeStrategy.ToXElement("SON1"));
			}

            if (son2DecodeStrategy != null)
            {
                config.Add(son2DecodeStrategy.ToXElement("SON2"));
            }

            return config;
		}

		public override void ConfigFromXElement(XElement config)
		{
			if (config == null)
			{
				return;
			}

			// An absent element leaves the current strategy untouched; a present one replaces it
			// with a fresh strategy, and the setter disposes the old one.
			var xElement = config.Element("SON1");
			if (xElement != null)
			{
				Son1DecodeStrategy = new Son1DecodeStrategy(this);
				Son1DecodeStrategy.FromXElement(xElement);
			}

			xElement = config.Element("SON2");
			if (xElement != null)
			{
                Son2DecodeStrategy = new Son2DecodeStrategy(this);
                Son2DecodeStrategy.FromXElement(xElement);
			}
		}

        public override void OnUnloaded()
        {
            base.OnUnloaded();

            // Assigning null detaches and disposes both strategies.
            Son1DecodeStrategy = null;
            Son2DecodeStrategy = null;
        }

        protected override void HandleReceivedDeviceData(RawDataReceivedEventArgs e)
		{
			Decode(e.SysTime, e.Data);
		}

        static int Son1MessageLength = 46;
        static int Son2MessageLength = 38;

        private void Decode(TimeSpan systemTime, byte[] data)
		{
            var dataLength = data.Count();
            // The length check guards short lines. Example: a 40-byte line fails the 46-byte test
            // and is then checked at index 2 for SON2. A line that passes the SON1 test goes to
            // SON1 even if it would also pass the SON2 test.
            if (dataLength >= Son1MessageLength && data[dataLength - Son1MessageLength] == 58)
            {
                var son1Data = new byte[Son1MessageLength];
                Array.Copy(data, data.Count() - Son1MessageLength, son1Data, 0, Son1MessageLength);

                if (Son1DecodeStrategy == null)
                {
                    // The host is told the configuration changed, because a saved configuration
                    // would now include this new strategy.
                    Son1DecodeStrategy = new Son1DecodeStrategy(this);

                    NotifyConfigurationChanged();
                }

                if (Son1DecodeStrategy != null)
                {
                    try
                    {
					    // Decode
					    if (Son1DecodeStrategy.Decode(systemTime, son1Data))
					    {
					    	// The counter and last decode time move only when the strategy reports
					    	// a published sentence.
					    	DecodeStatus.Sentences = DecodeStatus.Sentences + 1;
					    	DecodeStatus.LastDecodeSysTime = systemTime;
					    	DecodeStatus.PetTheDog();
					    }
				    }
				    catch (Exception e)
				    {
					    // Exceptions are logged and recorded rather than rethrown, so one bad line
					    // does not stop decoding of later lines.
					    Trace.WriteLine($"{Name} - {e.Message}");
					    DecodeStatus.UpdateExceptions($"{Name} - {e.Message}");
				    }
				}
            }
            else if (dataLength >= Son2MessageLength && data[dataLength - Son2MessageLength] == 58)
            {
                var son2Data = new byte[Son2MessageLength];
                Array.Copy(data, data.Count() - Son2MessageLength, son2Data, 0, Son2MessageLength);

                if (Son2DecodeStrategy == null)
                {
                    Son2DecodeStrategy = new Son2DecodeStrategy(this);

                    NotifyConfigurationChanged();
                }

                if (Son2DecodeStrategy != null)
                {
                    try
                    {
                        // Decode
                        if (Son2DecodeStrategy.Decode(systemTime, son2Data))
                        {
                            DecodeStatus.Sentences = DecodeStatus.Sentences + 1;
                            DecodeStatus.LastDecodeSysTime = systemTime;
                            DecodeStatus.PetTheDog();
                        }
                    }
                    catch (Exception e)
                    {
                        Trace.WriteLine($"{Name} - {e.Message}");
                        DecodeStatus.UpdateExceptions($"{Name} - {e.Message}");
                    }
                }
            }
            else
            {
                // Lines matching neither layout are recorded as decode errors.
                DecodeStatus.UpdateErrors($"{this.Name} - Message unable to be decoded");
            }
        }

        /// <summary>
        /// Static, so every LodestarInput shares one lazily created, empty dictionary.
        /// </summary>
        private static ResourceDictionary resources = null;
        public override ResourceDictionary Resources 
        { 
            get
            {
                if (resources == null)
                {
                    resources = new ResourceDictionary();
                }
                
                return resources;
            }
        }

        public override ElleVo.IODevice.ViewModels.DeviceViewModel CreateViewModel()
        {
            return new ViewModels.MainViewModel(this);
        }
    }
}
