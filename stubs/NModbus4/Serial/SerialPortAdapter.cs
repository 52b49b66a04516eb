// Stand-in for NModbus4 (Modbus.Serial): hands a SerialPort to Modbus as its stream.
using System.IO.Ports;
using Modbus.IO;

namespace Modbus.Serial
{
    public class SerialPortAdapter : IStreamResource
    {
        private readonly SerialPort serialPort;

        public SerialPortAdapter(SerialPort serialPort)
        {
            this.serialPort = serialPort;
        }

        public int ReadTimeout
        {
            get => serialPort.ReadTimeout;
            set => serialPort.ReadTimeout = value;
        }

        public int WriteTimeout
        {
            get => serialPort.WriteTimeout;
            set => serialPort.WriteTimeout = value;
        }

        public void DiscardInBuffer() => serialPort.DiscardInBuffer();

        public int Read(byte[] buffer, int offset, int count) => serialPort.Read(buffer, offset, count);

        public void Write(byte[] buffer, int offset, int count) => serialPort.Write(buffer, offset, count);

        public void Dispose() => serialPort.Dispose();
    }
}
