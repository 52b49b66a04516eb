/*
 * Adds a command line to the ASCII transport screen: Text typed by the user is written with a CR
 * LF terminator, and each sent line is inserted at the front of a history list. Previous and Next
 * move an index through that history, newest entry at 0, with -1 standing for the empty entry
 * after a send. Sending is enabled only for non-empty text while Security.IsAdministrator is true.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System.Windows.Input;
using ElleVo.Common;
using ElleVo.Common.Commands;


namespace ElleVo.IODevice.IO.ViewModels
{
    public class TwoWayAsciiDataTransportViewModel : AsciiDataTransportViewModel
    {
        private readonly List<string> history;
        private string text;
        private RelayCommand sendCommand;
        private RelayCommand previousCommand;
        private RelayCommand nextCommand;
        /// <summary>
        /// Position in history; starts at 0 by default initialization and is reset to -1 after each
        /// successful send.
        /// </summary>
        private int index;

        public TwoWayAsciiDataTransportViewModel(AsciiDataTransport transport)
            : base(transport)
        {
            this.history = new List<string>();
        }

        public string Text
        {
            get { return text; }
            set
            {
                this.text = value;
                RaisePropertyChanged("Text");
            }
        }

        public ICommand SendCommand
        {
            get
            {
                return this.sendCommand ?? (this.sendCommand = new RelayCommand(param => Send(), param => CanSend()));
            }
        }

        public void Send()
        {
            try
            {
                // Example: text ID? becomes five bytes, the three characters followed by 13 and
                // 10. If Write throws, the trace records it and the text, history and index stay
                // as they were.
                byte[] buf = Encoding.ASCII.GetBytes(text + "\r" + "\n");
                StreamDataTransport.Write(buf, 0, buf.Length);

                history.Insert(0, text);
                Text = String.Empty;
                index = -1;
            }
            catch (Exception e)
            {
                Trace.WriteLine("Error in sending comand to device " + e.Message);
            }
        }

        private bool CanSend()
        {
            return !string.IsNullOrEmpty(text) && Security.IsAdministrator;
        }

        public ICommand PreviousCommand
        {
            get { return this.previousCommand ?? (this.previousCommand = new RelayCommand(param => Previous(), param => CanPrevious())); }
        }

        public void Previous()
        {
            IncreaseIndex();

            // With an empty history IncreaseIndex clamps to Count - 1, which is -1, so the box is
            // cleared instead of indexing.
            if (index >= 0)
            {
                this.Text = history[index];
            }
            else
            {
                this.Text = String.Empty;
            }
        }

        private bool CanPrevious()
        {
            return index < history.Count;
        }

        public ICommand NextCommand
        {
            get { return this.nextCommand ?? (this.nextCommand = new RelayCommand(param => Next(), param => CanNext())); }
        }

        public void Next()
        {
            DecreaseIndex();
            // CanNext requires an index above 0, so through the command the decremented index is
            // at least 0 and names an existing entry.
            this.Text = history[index];
        }

        private bool CanNext()
        {
            return index > 0;
        }

        private void IncreaseIndex()
        {
            this.index++;
            if (index >= this.history.Count)
            {
                this.index = this.history.Count - 1;
            }
        }

        private void DecreaseIndex()
        {
            this.index--;
            if (index < 0)
            {
                this.index = 0;
            }
        }
    }
}
