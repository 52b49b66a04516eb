/*
 * Bridges a terminal control and a device: a command typed in the terminal is written to the
 * device, and raw bytes from the device are appended to the terminal as text. Subscriptions are
 * made on Loaded and removed on Unloaded, with the two handlers swapping each other in so each
 * load cycle hooks exactly once. Incoming data is handed to the application dispatcher captured at
 * construction before the terminal is touched.
 */
#pragma warning disable 1591

namespace ElleVo.IO.Lodestar.Views {
    using ElleVo.IODevice.IO; using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Markup;
    using System.Windows.Threading;
    using System.Text;
    using ElleVo.IO.Lodestar.Terminal; using ElleVo.Common.Extensions; using ElleVo.IODevice;
    
    
    /// <summary>
    /// TerminalView
    /// </summary>
    public partial class TerminalView : UserControl {

        /// <summary>
        /// Stays null if no Application exists when the view is constructed.
        /// </summary>
        private Dispatcher currentDispatcher;

        /// <summary>
        /// TerminalView Constructor
        /// </summary>
        public TerminalView() {
            this.InitializeComponent();
            this.Loaded += OnTerminalViewLoaded;
            if (Application.Current != null && Application.Current.Dispatcher != null)
                this.currentDispatcher = Application.Current.Dispatcher;
        }

        private void OnTerminalViewLoaded(object sender, RoutedEventArgs e) {
            // Unhooked on each load, and hooked again on unload, so a later Loaded event does
            // not subscribe CommandEntered a second time.
            this.Loaded -= OnTerminalViewLoaded;
            this.Unloaded += OnTerminalViewUnloaded;

            // Only a Device DataContext gets its data hooked; the prompt and command handler are
            // set up regardless.
            var device = DataContext as Device;
            if (device != null)
                device.IoStrategy.RawDataReceived += OnRawDataReceived;
            Term.InsertNewPrompt();
            Term.CommandEntered += OnTermCommandEntered;
        }

        private void OnTerminalViewUnloaded(object sender, RoutedEventArgs e) {
            this.Unloaded -= OnTerminalViewUnloaded;
            this.Loaded += OnTerminalViewLoaded;
            var device = DataContext as Device;
            if (device != null)
                device.IoStrategy.RawDataReceived -= OnRawDataReceived;
            Term.CommandEntered -= OnTermCommandEntered;
        }

        private void OnTermCommandEntered(object sender, Terminal.CommandEventArgs e) {
            var device = DataContext as Device;
            if (device is Device) {
                // The command is ASCII-encoded with a CR LF line ending and written to the device.
                var bytes = Encoding.ASCII.GetBytes(e.Command.Raw + "\r\n");
                // For example, command "AB" becomes bytes 0x41 0x42 0x0D 0x0A, and all 4 are
                // written from offset 0.
                device.IoStrategy.WriteData(bytes, 0, bytes.Length);
            }
        }

        private void OnRawDataReceived(object sender, RawDataReceivedEventArgs e) {
            if (e != null && e.Data != null) {
                // The whole buffer is decoded; bytes outside ASCII decode as '?'.
                var str = Encoding.ASCII.GetString(e.Data, 0, e.Data.Length);
                currentDispatcher.InvokeWithoutBlocking(() => {
                    // Each received chunk is appended and followed by a new prompt, so a reply
                    // split over several events gets a prompt after every part.
                    Term.Text += str;
                    Term.InsertNewPrompt();
                });
                
            }
        }
    }
}
