using ElleVo.Common;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Time;
using ElleVo.IODevice.IO;
using System;
using System.IO;
using System.Xml.Linq;
using ElleVo.Common.Helpers;
using System.Diagnostics;

namespace ElleVo.IODevice
{
    /// <summary>
    /// The RawRecordingStrategy records one or more input and output strams of raw data
    /// from one or more devices with a specific data file format.
    /// </summary>
    public class RawRecordingStrategy : IRawRecordingStrategy
    {
        internal const string RawDataFolder = "RawData";

        private bool isEnabled = false;

        private IRawFileWriter rawFileWriter;

        private RawFileFormat rawFileFormat;
        private string fileName;
        private DateTime fileStartTime;
        /// <summary>
        /// This is the rollover interval: a record more than one hour past fileStartTime opens a
        /// new file.
        /// </summary>
        private TimeSpan maxFileDuration = new TimeSpan(1, 0, 0);

        /// <summary>Initializes a new instance of the <see cref="RawRecordingStrategy" /> class.</summary>
        /// <param name="ioStrategy">The I/O strategy to be recorded.</param>
        /// <param name="format">The format used to store the raw data in a file.</param>
        /// <exception cref="ArgumentNullException">ioStrategy;The I/O strategy cannot be
        /// null.</exception>
        public RawRecordingStrategy(IoStrategy ioStrategy, RawFileFormat format)
        {
            if (null == ioStrategy) throw new ArgumentNullException();

            IoStrategy = ioStrategy;
            rawFileFormat = format;
        }

        #region IXSerializable overrides 

        /// <summary>
        /// FromXElement reads back only Enabled; Format stays as set at construction.
        /// </summary>
        public XElement ToXElement(XName name)
        {
            return new XElement(name,
                new XAttribute("Format", rawFileFormat),
                new XElement("Enabled", isEnabled)
                );
        }

        public void FromXElement(XElement element)
        {
            if (null == element) return;
            // A missing Enabled element reads as false, which stops a running recording.
            IsEnabled = ((bool?)element.Element("Enabled")).GetValueOrDefault();
        }

        #endregion

        /// <summary>
        /// Gets the source of the raw input.
        /// </summary>
        /// <value>The input sources.</value>
        public IoStrategy IoStrategy { get; private set; }

        /// <summary>Gets the file format.</summary>
        /// <value>The file format.</value>
        public RawFileFormat Format
        {
            get { return rawFileFormat; }
        }

        /// <summary>Gets or sets a value indicating whether this <see cref="RawRecordingStrategy" />
        /// is recording or not.</summary>
        /// <value><c>true</c> if this instance is started; otherwise, <c>false</c>.</value>
        public bool IsEnabled
        {
            get { return isEnabled; }
            set
            {
                // Stopping runs while the flag still reads enabled, and starting runs after it is
                // set. Setting the current value again does nothing.
                if (isEnabled != value)
                {
                    if (isEnabled)
                        StopRecording();

                    isEnabled = value;

                    if (isEnabled)
                        StartRecording();
                }
            }
        }

        /// <summary>
        /// Gets the name of the current file being recorded.
        /// </summary>
        /// <value>
        /// The name of the file.
        /// </value>
        public string FileName
        {
            get { return fileName; }
            protected set
            {
                fileName = value;
            }
        }

        private void OnRawDataReceived(object sender, RawDataReceivedEventArgs e)
        {
            IoStrategy ioStrategy = sender as IoStrategy;
            if (null != ioStrategy)
            {
                // Any exception from rolling over or writing is caught here and never reaches the
                // I/O strategy raising the event; that record is lost.
                try
                {
                    if (null != e)
                    {
                        // Rollover uses the record's system time converted to UTC, not the wall
                        // clock. With fileStartTime at 10:00, a record at 11:00:01 opens a new
                        // file, but one at exactly 11:00 does not.
                        if (TimeController.UtcFromSystem(e.SysTime) - fileStartTime > maxFileDuration)
                        {
                            OpenWriter();
                        }
                        if (null != rawFileWriter)
                        {
                            rawFileWriter.AddInputData(ioStrategy.Id, e.SysTime, e.Data);
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        private void OnRawDataSent(object sender, RawDataTransmittedEventArgs e)
        {
            IoStrategy ioStrategy = sender as IoStrategy;
            if (null != ioStrategy)
            {
                try
                {
                    if (null != e)
                    {
                        if (TimeController.UtcFromSystem(e.SysTime) - fileStartTime > maxFileDuration)
                        {
                            OpenWriter();
                        }
                        if (null != rawFileWriter)
                        {
                            rawFileWriter.AddOutputData(ioStrategy.Id, e.SysTime, e.Buffer, e.Offset, e.Count);
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        private string GetExtension()
        {
            // TimeTag and Ascii share the txt extension. Formats without a writer throw
            // ArgumentOutOfRangeException after OpenWriter has created the folder but before any
            // file exists.
            switch (rawFileFormat)
            {
                case RawFileFormat.Raw4dn:
                    return "velbezo";
                case RawFileFormat.RawData:
                    return "raw";
                case RawFileFormat.TimeTag:
                    return "txt";
                case RawFileFormat.Ascii:
                    return "txt";
                case RawFileFormat.Binary:
                    return "bin";
                case RawFileFormat.Null:
                case RawFileFormat.Video:
                case RawFileFormat.RecordableType:
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private void OpenWriter()
        {
            var rawDataSource = new RawDataSource { SourceId = IoStrategy.Id, TypeName = IoStrategy.Protocol, Name = IoStrategy.Name };


            // One UtcNow value supplies the folder date, the file name and fileStartTime, so all
            // three agree and are in UTC. The path is LocalDataProjectFolder/RawData/<device
            // name>/yyyy-MM-dd/HHmmss.ext, for example 103015.velbezo for 10:30:15.
            DateTime timestamp = TimeController.UtcNow;

            string dir = Path.Combine(Config.LocalDataProjectFolder, RawDataFolder, 
                FileHelpers.MakeValidFileName(IoStrategy.Name, '_'), timestamp.ToString("yyyy-MM-dd"));
            Directory.CreateDirectory(dir);

            string fileName = Path.ChangeExtension(timestamp.ToString("HHmmss"), GetExtension());
            FileStream fs = FileHelpers.CreateFileWithUniqueName(dir, fileName, FileMode.Create, FileAccess.Write, FileShare.Read, 1024);

            // Rollover is based on the open time truncated with the file duration, not on the open
            // time itself.
            fileStartTime = timestamp.Truncate(maxFileDuration.Ticks);
            FileName = fs.Name;

            // The new file is already open here; disposing the old writer closes only its own
            // file.
            if (null != rawFileWriter)
            {
                rawFileWriter.Dispose();
                rawFileWriter = null;
            }

            // Formats without a case here have already thrown in GetExtension.
            switch (rawFileFormat)
            {
                case RawFileFormat.Raw4dn:
                    rawFileWriter = new Raw4dnDataFileWriter(fs, new[] { rawDataSource });
                    break;

                case RawFileFormat.RawData:
                    rawFileWriter = new RawDataFileWriter(fs);
                    break;

                case RawFileFormat.TimeTag:
                    rawFileWriter = new RawTimeStampAsciiWriter(fs);
                    break;

                case RawFileFormat.Ascii:
                    rawFileWriter = new RawAsciiWriter(fs);
                    break;

                case RawFileFormat.Binary:
                    rawFileWriter = new RawDataFileWriter(fs);
                    break;
            }

            Trace.WriteLine("Start recording to " + FileName);
        }

        private void StartRecording()
        {
            // The writer is opened before subscribing, so the first event already has a file to
            // write to.
            OpenWriter();

            IoStrategy.RawDataSent += OnRawDataSent;
            IoStrategy.RawDataReceived += OnRawDataReceived;
        }

        private void StopRecording()
        {
            IoStrategy.RawDataSent -= OnRawDataSent;
            IoStrategy.RawDataReceived -= OnRawDataReceived;

            if (null != rawFileWriter)
            {
                rawFileWriter.Dispose();
                rawFileWriter = null;
            }

            Trace.WriteLine("Stop recording");
        }

        #region IDisposable Members
        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            // This runs even when recording is off. Removing handlers that are not attached and
            // skipping a null writer are both harmless.
            StopRecording();
        }

        #endregion


    }
}
