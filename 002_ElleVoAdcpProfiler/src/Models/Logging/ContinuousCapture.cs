/*
 * Writes each status update of a continuous profile as one JSON line in a log file, rolling to a
 * new file when the profile's file-control settings ask for it. The constructor subscribes to
 * StatusUpdated. Each update is converted to its protobuf DTO, formatted and appended under
 * syncLock, and Dispose unsubscribes before closing the current file. Errors while logging go to
 * Trace instead of being thrown back to the event source.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using ElleVo.AdcpProfiler.Models.Processing;
using ElleVo.AdcpProfiler.Models.Status;
using ElleVo.AdcpProfiler.Protobuf;
using ElleVo.Adcp.ProtoBuf;
using Google.Protobuf;
using ElleVo.Common.Events;
using ElleVo.Common.Time;

namespace ElleVo.AdcpProfiler.Models.Logging
{
    internal class ContinuousCapture : IDisposable
    {
        /// <summary>
        /// Guards statusWriter and currentFileSize between writing, rolling and closing.
        /// </summary>
        private readonly object syncLock = new object();

        private ContinuousProfile profile;
        private StreamWriter statusWriter;
        private JsonFormatter jsonFormatter;

        /// <summary>
        /// Counts characters written to the current file, excluding newlines; since the file is
        /// ASCII, this matches its byte size apart from line breaks.
        /// </summary>
        private int currentFileSize;
        private DateTime fileStartTime;
        private bool unloaded;

        public ContinuousCapture(ContinuousProfile profile)
        {
            this.profile = profile;
            // The true setting makes the formatter include fields that hold default values.
            jsonFormatter = new JsonFormatter(new JsonFormatter.Settings(true));
            profile.StatusUpdated += this.OnNewStatus;
        }

        private void OnNewStatus(object sender, EventArgs<ProfileStatus> e)
        {
            if (!profile.Settings.LoggingEnabled)
            {
                return;
            }

            try
            {
                // The time elapsed and the size written since the last StartFile decide when to
                // roll over.
                if (profile.Settings.FileControl.ShouldStartNewFile(TimeController.UtcNow - fileStartTime, currentFileSize))
                {
                    StartFile();
                }

                lock (syncLock)
                {
                    var payload = e.Value.ToDto();
                    var toAppend = jsonFormatter.Format(payload);
                    currentFileSize += toAppend.Length;
                    statusWriter.WriteLine(toAppend);
                }
            }
            catch (Exception exception)
            {
                Trace.WriteLine(exception.Message);
            }
        }

        /// <summary>
        /// Disposes the previous writer and opens a new file, overwriting any existing file of that
        /// name. If opening fails, the capture is unloaded and the exception passes on to
        /// OnNewStatus, which traces it.
        /// </summary>
        private void StartFile()
        {
            try
            {
                fileStartTime = TimeController.UtcNow;
                currentFileSize = 0;
                lock (syncLock)
                {
                    statusWriter?.Dispose();
                }
                statusWriter = new StreamWriter(profile.Settings.FileControl.GetNextFileName(profile.Settings.DataFolder,
                    profile.Name, "json", fileStartTime), false, Encoding.ASCII);
            }
            catch
            {
                Unload();
                throw;
            }
        }

        /// <summary>
        /// Runs at most once; exceptions thrown while disposing the writer are swallowed.
        /// </summary>
        private void Unload()
        {
            if (unloaded)
            {
                return;
            }
            unloaded = true;

            try
            {
                lock (syncLock)
                {
                    statusWriter?.Dispose();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Unsubscribing first means no later status update reaches OnNewStatus while the file is
        /// being closed.
        /// </summary>
        public void Dispose()
        {
            profile.StatusUpdated -= this.OnNewStatus;
            this.Unload();
        }
    }
}
