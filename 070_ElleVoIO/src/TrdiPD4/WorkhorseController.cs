/*
 * Drives an interactive command session with the instrument. The constructor puts the driver in
 * break mode with recording on, switches its transport, listens to the ASCII transport and sends a
 * break. Dispose turns break mode and recording off and switches the transport back. Received
 * lines and sent commands go into one bindable log, which is trimmed to the newest 50 entries.
 * RunConfigWizard sends the wizard's settings and can then start pinging.
 */
using System;
using System.Linq;
using System.Text;
using Caliburn.Micro;
using ElleVo.IO.Trdi;
using ElleVo.IODevice.IO;

namespace ElleVo.IO.TrdiPD4
{
    internal class WorkhorseController : IDisposable
    {
        private Trdi.TRdiPD4Driver device;
        private AsciiDataTransport asciiTransport;
        private int maxMessages = 50;

        public WorkhorseController(Trdi.TRdiPD4Driver device)
        {
            this.device = device;
            // The flags are set before SwitchTransport, and the cast below assumes the switched
            // transport is an AsciiDataTransport; any other type throws InvalidCastException.
            device.IsInBreakMode = true;
            device.IoStrategy.IsRecordingEnabled = true;

            device.SwitchTransport();

            ReceivedMessages = new BindableCollection<string>();

            asciiTransport = (AsciiDataTransport)device.IoStrategy.DataTransport;
            asciiTransport.DataReceived += OnDataReceived;

            Send(WorkhorseCommands.Break);
        }

        private void OnDataReceived(object sender, RawDataReceivedEventArgs e)
        {
            var line = Encoding.ASCII.GetString(e.Data, 0, e.Data.Length);

            // Only trailing '\n' characters are removed, so "BA30\r\n" is logged as "BA30\r".
            line = line.TrimEnd('\n');

            ReceivedMessages.Add(line);

            // Removes entries from the front, so the oldest ones go first.
            while (ReceivedMessages.Count > maxMessages)
            {
                ReceivedMessages.RemoveAt(0);
            }

        }

        public BindableCollection<string> ReceivedMessages { get; set; }

        public void Send(params string[] message)
        {
            foreach (var s in message)
            {
                // Each command gets a newline ending and is written on its own. It is echoed into
                // the log without that newline, and the log is trimmed once after all the commands
                // are sent.
                var message2 = s + "\n";

                var bytes = Encoding.ASCII.GetBytes(message2);

                device.IoStrategy.WriteData(bytes, 0, bytes.Length, false);

                ReceivedMessages.Add(s);
            }

            while (ReceivedMessages.Count > maxMessages)
            {
                ReceivedMessages.RemoveAt(0);
            }
        }


        public void SendBreak()
        {
            Send(WorkhorseCommands.Break);
        }


        public void Dispose()
        {
            device.IsInBreakMode = false;
            device.IoStrategy.IsRecordingEnabled = false;
            device.SwitchTransport();
        }

        public void RunConfigWizard()
        {
            var result = WorkhorseConfigWizard.RunWizard(device);

            if (result != null)
            {
                if (result.UploadToInstrument)
                {
                    // All setting commands are sent before the start-pinging command that follows.
                    Send(result.State.Commands.ToArray());
                }

                if (result.StartPinging)
                {
                    Send(WorkhorseCommands.StartPinging);
                }
            }
        }
    }
}
