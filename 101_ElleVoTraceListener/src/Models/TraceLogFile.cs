/*
 * Appends log items to one file per day in a given directory and reads the last lines back. A
 * single lock covers writing and reading because both move the same stream's position. The file is
 * opened in the constructor. A new one is opened when an item's date passes the day of the current
 * file. After Close, writes and reads are skipped until a later date reopens a file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using ElleVo.Common.Time;

namespace ElleVo.TraceListener.Models
{
    public class TraceLogFile
    {
        readonly string logFileDirectory;
        FileStream logFile;
        StreamWriter logWriter;
        bool closed;
        object padlock;
        /// <summary>
        /// The date part of the clock when the current file was opened; it also gives the file
        /// name.
        /// </summary>
        DateTime fileStartDate;

        public TraceLogFile(string logFileDirectory)
        {
            this.logFileDirectory = logFileDirectory;
            padlock = new object();
            OpenLogFile();
        }

        string WorkingDirectory => logFileDirectory;

        public void Close()
        {
            logWriter.Close();
            closed = true;
        }

        /// <summary>
        /// The rollover check compares the item's own timestamp with the file date, so the first
        /// item dated after that day opens that day's file. If opening fails, logWriter can still
        /// be null here.
        /// </summary>
        public void Log(LogItem logItem)
        {
            lock (padlock)
            {
                if (logItem.TimeStamp.Date > fileStartDate)
                    OpenLogFile();

                if (logWriter == null)
                    return;

                if (!closed && logWriter.BaseStream.CanWrite)
                {
                    logWriter.WriteLine(logItem.Serialize());
                    // Flushing each line keeps the file current for a crash or for
                    // GetLastLogItems.
                    logWriter.Flush();
                }
            }
        }

        /// <summary>
        /// Returns up to numLogItems parsed items, oldest first, from the file's end; unparseable
        /// lines are dropped.
        /// </summary>
        public List<LogItem> GetLastLogItems(int numLogItems)
        {
            lock (padlock)
            {
                if (closed)
                    return null;

                var logItems = new List<LogItem>();
                var position = GetTailPosition(logFile, numLogItems, Encoding.ASCII);
                logFile.Position = position;
                // The reader is left undisposed; disposing it would close the shared FileStream
                // the writer still uses.
                var streamReader = new StreamReader(logFile);

                while (!streamReader.EndOfStream)
                {
                    var logItem = LogItem.Deserialize(streamReader.ReadLine());
                    if (logItem != null)
                        logItems.Add(logItem);
                }

                // Moves the position back to the end so the next write appends instead of
                // overwriting.
                logFile.Seek(0, SeekOrigin.End);
                return logItems;
            }
        }

        void OpenLogFile()
        {
            try
            {
                if (!Directory.Exists(WorkingDirectory))
                    Directory.CreateDirectory(WorkingDirectory);

                fileStartDate = TimeController.UtcNow.Date;
                var fileName = Path.ChangeExtension(Path.Combine(WorkingDirectory, fileStartDate.ToString("yyyy-MM-dd")), "log");
                // OpenOrCreate plus seeking to the end means restarting on the same day keeps
                // appending to that day's file.
                logFile = new FileStream(fileName, FileMode.OpenOrCreate, FileAccess.ReadWrite);
                logFile.Seek(0, SeekOrigin.End);
                logWriter = new StreamWriter(logFile);
                closed = false;
            }
            catch
            {
                //Swallow
            }
        }

        /// <summary>
        /// Scans backwards one byte at a time for newline sequences. Every line ends with a
        /// newline, so the count stops at numLines + 1. Example: file "A\r\nB\r\nC\r\n" with
        /// numLines 2 finds the newlines after C, B, then A, and returns the position just after
        /// A's newline, so B and C are read. If there are fewer newlines, the result is 0, which
        /// means the whole file.
        /// </summary>
        long GetTailPosition(FileStream fileStream, int numLines, Encoding encoding)
        {
            var position = 0L;
            var newlineByteCount = encoding.GetByteCount("\n");
            var newline = encoding.GetBytes(Environment.NewLine);
            var newlineCount = 0L;
            var filePositionMax = fileStream.Length / newlineByteCount;
            var stepBack = (long) newlineByteCount;

            while (stepBack < filePositionMax)
            {
                fileStream.Seek(-stepBack, SeekOrigin.End);
                fileStream.Read(newline, 0, newline.Length);

                if (encoding.GetString(newline) == Environment.NewLine)
                {
                    newlineCount++;
                    if (newlineCount == numLines + 1)
                    {
                        position = fileStream.Position;
                        break;
                    }
                }

                stepBack += newlineByteCount;
            }

            fileStream.Position = 0;
            return position;
        }
    }
}
