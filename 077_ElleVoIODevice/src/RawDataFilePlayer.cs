using System;

namespace ElleVo.IODevice
{
    /// <summary>
    /// The RawDataFilePlayer reads raw data from a recording given in the form of a 
    /// a <see cref="RawDataFileReader"/>.  The RawDataFilePlayer plays the recording
    /// as fast as possible.
    /// </summary>
    public class RawDataFilePlayer : IDisposable, IRawFilePlayer
    {
        /// <summary>
        /// The player owns this reader: disposing the player disposes the reader too.
        /// </summary>
        private RawDataFileReader rawDataFileReader;

        /// <summary>
        /// Initializes a new instance of the <see cref="RawDataFilePlayer" /> class
        /// with the <see cref="RawDataFileReader"/> to be played.
        /// </summary>
        /// <param name="rawDataFileReader">The recording to play.</param>
        /// <exception cref="System.ArgumentNullException">
        /// A <see cref="RawDataFileReader" />is required to read the raw data from the recording.
        /// </exception>
        public RawDataFilePlayer(RawDataFileReader rawDataFileReader)
        {
            if (rawDataFileReader == null)
                throw new ArgumentNullException();
            this.rawDataFileReader = rawDataFileReader;
        }

        /// <summary>
        /// Plays the recording at fast forward.  The recording is processed as fast as possible.
        /// This is useful for reading all of the recording at once and loading it into memory.
        /// </summary>
        public void Play()
        {
            RawDataEventArgs data;
            // Play runs synchronously on the caller's thread and raises RawDataRead once per input
            // record until the reader returns null. A handler exception stops playback. A second
            // call continues from where the reader stopped.
            while ((data = rawDataFileReader.ReadNext()) != null)
                OnRawDataRead(data);
        }

        /// <summary>
        /// Pauses the playback.  Pausing is not supported; this method does nothing.
        /// </summary>
        public void Pause()
        {
        }

        /// <summary>
        /// Stops the playback.  Stopping is not supported; this method does nothing.
        /// </summary>
        public void Stop()
        {
        }

        /// <summary>
        /// Seeks the specified time offset into the current recording.  Seeking is not
        /// supported; this method does nothing.
        /// </summary>
        /// <param name="timeStamp">The time offset to seek to.</param>
        public void Seek(DateTime timeStamp)
        {
        }

        /// <summary>
        /// Occurs when new raw data are read from the recording.
        /// </summary>
        public event EventHandler<RawDataEventArgs> RawDataRead;

        /// <summary>
        /// Called from within the <see cref="RawDataFilePlayer"/> to raise the <see cref="RawDataRead"/>
        /// event.
        /// </summary>
        /// <param name="e">The <see cref="RawDataEventArgs"/> instance containing the event data.</param>
        protected void OnRawDataRead(RawDataEventArgs e)
        {
            RawDataRead?.Invoke(this, e);
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        public void Dispose()
        {
            OnDispose();
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        protected virtual void OnDispose()
        {
            // Handlers are dropped first, which releases the references to subscribers before the
            // reader is closed.
            RawDataRead = null;
            rawDataFileReader.Dispose();
        }
    }
}
