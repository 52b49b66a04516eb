/*
 * Writes bytes to a disk file and switches to a newly named file whenever FileControl, given the
 * time since the file opened and its size so far, asks for one. Start closes any open stream and
 * opens the next file only when Enabled. Write opens a file on demand, then appends, flushes and
 * counts bytes. FileStartTime and CurrentFileSize feed the rollover test. Settings load from and
 * save to XML, including an older flat layout.
 */
using System;
using System.IO;
using System.Xml.Linq;
using ElleVo.Common.Extensions;
using ElleVo.Common.Helpers;
using ElleVo.Common.Time;
using ElleVo.Framework.Framework;
using System.Diagnostics;

namespace ElleVo.IODevice.IO
{
    public class FileIOStrategy
    {
        private bool enabled;
        private string baseFileName;
        private string currentFileName;
        private FileStream fileStream;
        private DateTime fileStartTime;
        private int currentFileSize;

        public FileIOStrategy()
        {
            Enabled = false;
            BaseFileName = "Output.txt";
            CurrentFileName = string.Empty;
            FileControl = new FileControl();
        }

        /// <summary>
        /// Starts from the defaults and then overrides them. A null element keeps the defaults,
        /// while a missing FileName child sets an empty name.
        /// </summary>
        public FileIOStrategy(XElement xElement)
            : this()
        {
            if (xElement != null)
            {
                Enabled = xElement.GetElementValue("Enabled", false);
 
                BaseFileName = xElement.GetElementValue("FileName", string.Empty);

                XElement fileControl = xElement.Element("FileControl");

                if (fileControl == null) 
                {
                    // Load from deprecated info (2.1.10.1 or earlier)
                    // File Control Mode 
                    FileControl.FileControlMode = xElement.GetElementValue("FileControlMode", FileControlMode.TimeControl);

                    // File Control Options
                    FileControl.FileIncrementMode = xElement.GetElementValue("FileIncrementOption", FileIncrementMode.Counter);
                    FileControl.MaxFileSize = xElement.GetElementValue("MaxFileSize", FileControl.MaxFileSize );
                    // Casting a missing element to TimeSpan? gives null, so the current
                    // MaxFileTime is kept; an element that is present must hold an XML duration
                    // such as PT1H.
                    FileControl.MaxFileTime = (TimeSpan?)xElement.Element("MaxFileTimeSpan") ?? FileControl.MaxFileTime;
                }
                else
                {
                    FileControl.FromXElement(fileControl);
                }
            }
        }

        public XElement ToXElement( XName name )
        {
            var element = new XElement(name,
                new XElement("Enabled", Enabled),
                new XElement("FileName", BaseFileName) );

            element.Add( FileControl.ToXElement("FileControl") );

            return element;
        }

        public FileControl FileControl { get; set; }

        public bool Enabled
        {
            get { return enabled; }
            set
            {
                if (value != enabled)
                {
                    enabled = value;
                }
            }
        }

        public DateTime FileStartTime
        {
            get { return fileStartTime; }
            set
            {
                if ( value == fileStartTime ) return;
                fileStartTime = value;
            }
        }

        public int CurrentFileSize
        {
            get { return currentFileSize; }
            set
            {
                if ( value == currentFileSize) return;
                currentFileSize = value;
            }
        }

        public string BaseFileName
        {
            get { return baseFileName; }
            set
            {
                if ( value == baseFileName ) return;
                // The value is stored after passing through FileHelpers.RelativePathTo with the
                // process's current directory. OpenFileStream later splits it into a directory and
                // an extension.
                baseFileName = FileHelpers.RelativePathTo( Directory.GetCurrentDirectory(), value );
            }
        }

        public string CurrentFileName
        {
            get { return currentFileName; }
            set
            {
                if ( value == currentFileName ) return;
                currentFileName = value;
            }
        }

        /// <summary>
        /// Stop always runs first, so calling Start while a file is open moves on to a new file.
        /// Returns false without opening anything when disabled or when opening fails.
        /// </summary>
        public bool Start()
        {
            Stop();
            return Enabled && OpenFileStream();
        }

        public void Stop()
        {
            if ( IsOpen() )
            {
                fileStream.Close();
                fileStream.Dispose();
                fileStream = null;
            }
        }

        public bool IsOpen()
        {
            return fileStream != null;
        }

        public bool Write( byte [] buffer, int offset, int count )
        {
            if (!Enabled) 
                return false;

            try
            {
                // True when no stream is open (on the first write, or after a failed one) or when
                // the rollover test fires; Start then closes the old file and opens a new one.
                if (StartNewFile())
                {
                    Start();
                }
                
                // Opening can fail and leave no stream; the bytes are then dropped and false is
                // returned.
                if (fileStream == null)
                    return false;

                fileStream.Write(buffer, offset, count);
                // Flushing on every write puts each chunk in the file before Write returns, at the
                // cost of one flush per call.
                fileStream.Flush();
                // This running size is what ShouldStartNewFile compares on the next write.
                CurrentFileSize += count;
                return true;
            }
            catch
            {
                // Dropping the stream makes the next Write see no open file and try to open a new
                // one. The exception itself is swallowed and reported only as false.
                if (fileStream != null)
                {
                    fileStream.Close();
                    fileStream = null;
                }
                return false;
            }
        }

        public bool StartNewFile()
        {
            // Elapsed time is measured with TimeController.UtcNow from FileStartTime, which is set
            // when the file was opened.
            return fileStream == null ||
                FileControl.ShouldStartNewFile( TimeController.UtcNow - FileStartTime, CurrentFileSize);
        }

        public bool OpenFileStream()
        {
            try 
            {
                string currentFileName = string.Empty;
                string directoryName = Path.GetDirectoryName(baseFileName);

                // A bare name such as Output.txt has no directory part, so the file goes in the
                // current directory.
                if (string.IsNullOrWhiteSpace(directoryName))
                {
                    directoryName = Environment.CurrentDirectory;
                }

                string extension = Path.GetExtension(baseFileName);

                // The start time is set before naming because GetNextFileName receives it; setting
                // it also restarts the rollover clock.
                FileStartTime = TimeController.UtcNow;
                CurrentFileSize = 0;
                currentFileName = FileControl.GetNextFileName(directoryName, baseFileName, extension, FileStartTime);
                // Creates the directory if it is missing, so a configured subfolder does not have
                // to exist beforehand.
                Directory.CreateDirectory( directoryName );
                CurrentFileSize = 0;
                // Create truncates. If the name already exists, its old bytes are discarded
                // before writing starts.
                fileStream = new FileStream(currentFileName, FileMode.Create, FileAccess.Write);
                // Set only after the stream opens, so a failed attempt leaves CurrentFileName at
                // the last name that opened.
                this.currentFileName = currentFileName;
            } catch ( Exception e )
            {
                fileStream = null;
                Trace.WriteLine( string.Format( "Unable to create FileStream for {0}: {1}", CurrentFileName, e.Message ) );
            }

            // On failure fileStream is null, so the caller gets false and the next Write while
            // enabled tries again.
            return fileStream != null;
        }
    }
}
