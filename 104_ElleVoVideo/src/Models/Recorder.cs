/*
 * Writes frames from a Player subscription into an mp4 file through an MFWriterClass. The frame
 * subscription (ToggleAsync) and the recording state (StartRecording and StopRecording) are
 * separate, and OnNext writes a frame only while both are active. RecordingInitConfig pairs a
 * RecordingConfig with a working folder for SyncPlayer.InitializeRecording.
 */
using MFORMATSLib;
using System;
using System.Text;
using System.Threading.Tasks;
using System.Diagnostics;

namespace ElleVo.Video.Models
{
    class Recorder : IObserver<MFFrame>
    {
        IDisposable frameSubscription;
        private readonly Player player;
        public Recorder(Player player)
        {
            this.player = player;
        }
        public bool IsRecording { get; private set; }

        public string RecordingFile { get; private set; }

        MFWriterClass mObjWriter = null;

        public async Task ToggleAsync(bool isOn)
        {
            if (isOn)
            {
                if (frameSubscription == null)
                    await EnableAsync();
            }
            else
            {
                if (frameSubscription != null)
                    Disable();
            }
        }

        async Task EnableAsync()
        {
            frameSubscription = await player.SubscribeAsync(this, true);
        }

        void Disable()
        {
            frameSubscription?.Dispose();
            frameSubscription = null;
        }

        public void StartRecording(string file)
        {
            mObjWriter = new MFWriterClass();
            // Sets up an mp4 container with mpeg4 video at a 5M bitrate setting and aac audio.
            mObjWriter.WriterSet(file, 0, " format='mp4' video::codec='mpeg4' video::b='5M' audio::codec='aac'");

            RecordingFile = file;
            // Set last, so OnNext starts putting frames only once the writer is configured.
            IsRecording = true;
        }

        public void StopRecording()
        {
            // Cleared before closing so that OnNext stops putting frames first. This must follow
            // StartRecording, because with no writer the close call throws NullReferenceException.
            IsRecording = false;
            // Close the mWriter
            mObjWriter.WriterClose(1);
            // Free resources
            mObjWriter = null;
        }

        /// <summary>
        /// Builds a text summary of the writer's file name, its frame, break, dropped-frame and
        /// buffer counters.
        /// </summary>
        private string GetStatistic()
        {
            mObjWriter.WriterGet(out var fileName, out _);
            mObjWriter.PropsGetCount("stat", out var count);
            var sb = new StringBuilder();
            for (int i = 0; i < count; i++)
            {
                mObjWriter.PropsGetByIndex("stat", i, out var name, out var value, out var flags);
                sb.AppendLine(name + " : " + value);
            }

            sb.ToString();

            mObjWriter.PropsGet("stat::frames_in", out var framesIn);
            mObjWriter.PropsGet("stat::breaks_in", out var breaksIn);
            mObjWriter.PropsGet("stat::buffers_overflow", out var framesDropped);
            mObjWriter.PropsGet("stat::buffered", out var buffered);

            return "Capturing file: " + fileName + "\n\nFrames In: " + framesIn + "; Break In: " + breaksIn + "; Frame drops: " + framesDropped + ";\nBuffer: " + buffered;
        }

        public void OnNext(MFFrame frame)
        {
            try
            {
                if (!IsRecording)
                    return;

                if (mObjWriter == null)
                    return;

                try
                {
                    mObjWriter.ReceiverFramePut(frame, -1, "");
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Trace.WriteLine($"Recording error: {ex.Message}");
                    // A failed put stops further writes, but the writer stays open until
                    // StopRecording closes it.
                    IsRecording = false;
                }
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.WriteLine($"Error in capture screen: {e.Message}");
            }
        }

        public void OnError(Exception error) { }

        public void OnCompleted() { }

        public void Cleanup()
        {
            frameSubscription?.Dispose();
        }
    }

    /// <summary>
    /// Immutable pair of recording settings and the folder recordings are written to.
    /// </summary>
    class RecordingInitConfig
    {
        public RecordingInitConfig(RecordingConfig config, string workingFolder)
        {
            Config = config;
            WorkingFolder = workingFolder;
        }

        public RecordingConfig Config { get; }
        public string WorkingFolder { get; }
    }
}
