/*
 * Exposes a file as a stream resource by handing each write to a file I/O strategy. The inherited
 * byte counters, timestamps and error fields record whether each write succeeded. Disposing stops
 * the strategy.
 */
using System;
using System.ComponentModel.Composition;
using ElleVo.Common.Time;

namespace ElleVo.IODevice.IO
{
    public class FileAdapter : StreamResource
    {
        #region Data

        private FileIOStrategy _fileIOStrategy;

        #endregion

        #region Ctor

        public FileAdapter(FileIOStrategy fileIOStrategy)
        {
            _fileIOStrategy = fileIOStrategy;
        }

        #endregion

        #region Public Properties

        public override string DisplayName
            => $"File {_fileIOStrategy.BaseFileName}";

        #endregion

        #region Public Methods and Operators

        public override void Write(byte[] buffer, int offset, int count)
        {
            // Captured before the write, so the success and error records both carry the time the
            // attempt started.
            var now = TimeController.SystemNow;
            if (_fileIOStrategy.Write(buffer, offset, count))
            {
                // Adds count, not the buffer length: writing 10 bytes from offset 4 of a 64-byte
                // buffer adds 10.
                TxByteCount += count;
                LastTxTime = now;
                NotifyDataTransmitted(now, buffer, offset, count);
            }
            else
            {
                // A false return from the strategy is counted as an error, records the message and
                // time, and sends no transmission notification.
                ErrorCount++;
                LastError = "Invalid write operation.The port is closed.";
                LastErrorTime = now;
            }
        }

        #endregion

        #region Dispose

        public override void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }

        protected void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Only the disposing path stops the strategy; with disposing false nothing is
                // released.
                _fileIOStrategy.Stop();
            }
        }

        #endregion
    }
}
