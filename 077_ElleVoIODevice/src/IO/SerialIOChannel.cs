using System;
using System.Diagnostics;
using System.IO.Ports;
using System.Xml.Linq;
using ElleVo.IODevice.IO.ViewModels;

namespace ElleVo.IODevice.IO
{
    /// <summary>
    /// A local serial port. Its XML is a Serial element with PortName, BaudRate, DataBits,
    /// Parity, StopBits and Handshake attributes. While started, the port is registered with
    /// SerialPortMonitor, which reopens it when it closes (a USB adapter pulled and put back).
    /// </summary>
    public class SerialIOChannel : IOChannel
    {
        public static readonly string ElementName = "Serial";

        private readonly SerialPort serialPort;
        private SerialPortAdapter serialPortAdapter;

        public SerialIOChannel()
            : this(new SerialPort("COM1", 9600, Parity.None, 8, StopBits.One))
        {
        }

        public SerialIOChannel(SerialPort serialPort)
        {
            this.serialPort = serialPort ?? throw new ArgumentNullException(nameof(serialPort));
        }

        public SerialPort SerialPort => serialPort;

        public override XElement ToXml()
        {
            return new XElement(ElementName,
                new XAttribute("PortName", serialPort.PortName),
                new XAttribute("BaudRate", serialPort.BaudRate),
                new XAttribute("DataBits", serialPort.DataBits),
                new XAttribute("Parity", serialPort.Parity),
                new XAttribute("StopBits", serialPort.StopBits),
                new XAttribute("Handshake", serialPort.Handshake));
        }

        /// <summary>
        /// The parameter is the parent element. Missing attributes keep the defaults of a new
        /// port (9600 baud, 8 data bits, no parity, one stop bit, no handshake).
        /// </summary>
        public static IOChannel CreateFromXml(XElement xEl)
        {
            XElement el = xEl.Element(ElementName);
            if (el == null)
            {
                throw new InvalidOperationException("Serial configuration not valid");
            }

            var port = new SerialPort("COM1", 9600, Parity.None, 8, StopBits.One);
            port.PortName = (string)el.Attribute("PortName") ?? port.PortName;
            port.BaudRate = (int?)el.Attribute("BaudRate") ?? port.BaudRate;
            port.DataBits = (int?)el.Attribute("DataBits") ?? port.DataBits;
            port.Parity = ParseEnum((string)el.Attribute("Parity"), port.Parity);
            port.StopBits = ParseEnum((string)el.Attribute("StopBits"), port.StopBits);
            port.Handshake = ParseEnum((string)el.Attribute("Handshake"), port.Handshake);
            return new SerialIOChannel(port);
        }

        private static T ParseEnum<T>(string text, T defaultValue) where T : struct
        {
            return text != null && Enum.TryParse(text, true, out T value) ? value : defaultValue;
        }

        public override string TypeName => "Serial";

        public override string ConfigString =>
            string.Format("{0}: {1},{2},{3},{4}", serialPort.PortName, serialPort.BaudRate, serialPort.DataBits, serialPort.Parity, serialPort.StopBits);

        /// <summary>
        /// Disposing the data transport disposes this adapter, so Stop drops it and the next
        /// access after a stop builds a fresh one around the same port.
        /// </summary>
        public override StreamResource StreamResource => serialPortAdapter ?? (serialPortAdapter = new SerialPortAdapter(serialPort));

        public override IOChannelViewModel ViewModel
        {
            get => viewModel ?? (viewModel = new SerialPortViewModel(serialPort));
            protected set { }
        }

        public override bool IsOpen => serialPort.IsOpen;

        /// <summary>
        /// A port that cannot be opened now (missing, in use) is only traced; the monitor keeps
        /// trying.
        /// </summary>
        public override void Start()
        {
            try
            {
                if (!serialPort.IsOpen)
                {
                    serialPort.Open();
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(string.Format("Unable to open serial port {0}: {1}", serialPort.PortName, ex.Message));
            }

            SerialPortMonitor.Instance.AddSerialPort(serialPort);
            NotfiyOpenStateChanged();
        }

        public override void Stop()
        {
            SerialPortMonitor.Instance.RemoveSerialPort(serialPort);
            try
            {
                serialPort.Close();
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
            }

            serialPortAdapter = null;
            NotfiyOpenStateChanged();
        }
    }
}
