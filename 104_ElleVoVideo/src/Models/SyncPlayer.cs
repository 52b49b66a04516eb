/*
 * Plays several channel sources in lockstep. One background loop pulls a frame from each source
 * per pass, converted to the first source's format and using the same pause or reverse options. It
 * delivers the frame array to ref observers, then plain observers, then each channel's own player.
 * Frames are released at the end of each pass, so any consumer that keeps one must clone it. A
 * pass in which any channel yields no frame ends the loop. Recording subscribes an observer with
 * one writer per channel that rolls over to new files on a time limit.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using ElleVo.Common.Time;
using ElleVo.Common.VideoCommon;
using MFORMATSLib;

namespace ElleVo.Video.Models
{
    internal class SyncPlayer : IFrameSetProvider
    {
        #region Fields
        private readonly ConcurrentQueue<FrameSetRequestToken> requestQueue;
        private readonly List<IRefObserver<MFFrame[]>> proccessingObservers;
        private readonly List<IObserver<MFFrame[]>> observers;
        private IPlaybackWrapper[] playbackWrappers;
        private IMFSource[] frameSources;
        private CancellationTokenSource cancellationTokenSource;
        // Player Variables
        protected double speedMultiplier = 1.000;
        /// <summary>
        /// While set, the loop pauses from the pass after the one that sees it.
        /// </summary>
        protected bool step;
        protected bool loop;
        protected bool isReverse;
        protected bool isPaused;
        /// <summary>
        /// Index i here matches wrapper i, source i and frame i of every pass.
        /// </summary>
        private VideoChannel[] channels;
        private SyncRecordingObserver recordingObserver;
        /// <summary>
        /// Held while a pass delivers its frames and while Cleanup completes observers, so the two
        /// never interleave.
        /// </summary>
        private readonly object passLock = new object();
        #endregion

        #region Life Cycle
        public SyncPlayer()
        {
            this.proccessingObservers = new List<IRefObserver<MFFrame[]>>();
            this.observers = new List<IObserver<MFFrame[]>>();
            this.requestQueue = new ConcurrentQueue<FrameSetRequestToken>();
        }
        #endregion
        #region Public Properties
        public bool IsActive { get; private set; }
        #endregion
        #region Public Methods
        /// <summary>
        /// Ref observers run before plain observers and may replace frames in the array. Adding
        /// locks this list.
        /// </summary>
        public IDisposable Subscribe(IRefObserver<MFFrame[]> observer)
        {
            lock (this.proccessingObservers)
            {
                if (!this.proccessingObservers.Contains(observer))
                    this.proccessingObservers.Add(observer);
            }

            // The unsubscriber locks proccessingObservers itself, which is the same lock as the
            // one taken when adding.
            return new UnSubscriberRef<MFFrame[]>(this.proccessingObservers, observer);
        }

        /// <summary>
        /// Plain observers receive the array after ref observers have run. The handle removes the
        /// observer under the same list lock used here.
        /// </summary>
        public IDisposable Subscribe(IObserver<MFFrame[]> observer)
        {
            lock (this.observers)
            {
                if (!this.observers.Contains(observer))
                    this.observers.Add(observer);
            }

            return new UnSubscriber<MFFrame[]>(this.observers, observer);
        }

        /// <summary>
        /// Only FrameSetRequestToken requests are served; any other IDisposable gets null at once.
        /// The loop answers at most one request per pass, with clones of that pass's frames.
        /// </summary>
        public FrameRef[] RequestFrame(IDisposable request, TimeSpan timeout)
        {
            if (!(request is FrameSetRequestToken frameRequest))
            {
                return null;
            }

            this.requestQueue.Enqueue(frameRequest);
            return frameRequest.GetFrame(timeout);
        }

        /// <summary>
        /// Each channel is stopped before its source is opened here. Wrappers come from each
        /// channel's media config in array order.
        /// </summary>
        public async Task StartAsync(VideoChannel[] config)
        {
            // just to be safe
            foreach (var channel in config)
            {
                channel.StopIfActive();
            }

            this.channels = config;
            this.playbackWrappers = config.Select(s => s.Config.MediaConfig.GetPlaybackWrapper()).ToArray();
            this.frameSources = new IMFSource[this.playbackWrappers.Length];

            for (var i = 0; i < this.playbackWrappers.Length; i++)
            {
                // Each start is awaited before i advances, so the lambda reads the current index.
                // The starts run one after another, not in parallel.
                this.frameSources[i] = await Task.Run(() => this.playbackWrappers[i].Start());
            }

            this.cancellationTokenSource = new CancellationTokenSource();
            var token = this.cancellationTokenSource.Token;
            var procLoop = new Task(() => this.ProcessingLoop(token),
                TaskCreationOptions.LongRunning);
            procLoop.Start();
        }

        /// <summary>
        /// Only requests cancellation; the loop stops the wrappers and clears IsActive when it
        /// exits.
        /// </summary>
        public void Stop()
        {
            this.cancellationTokenSource?.Cancel();
            this.cancellationTokenSource = null;
        }

        /// <summary>
        /// Runs on the loop thread at exit and skips null wrappers.
        /// </summary>
        private void StopPlayback()
        {
            if (this.playbackWrappers != null)
            {
                for (var i = 0; i < this.playbackWrappers.Length; i++)
                {
                    if (this.playbackWrappers[i] != null)
                    {
                        this.playbackWrappers[i].Stop();
                    }
                }
                this.playbackWrappers = null;
            }
        }

        /// <summary>
        /// Cancels first, then completes and clears both lists under passLock. The recording
        /// observer is one of the plain observers, so its OnCompleted closes the writers before
        /// Dispose unsubscribes it.
        /// </summary>
        public void Cleanup()
        {
            this.Stop();
            lock (this.passLock)
            {
                foreach (var observer in this.proccessingObservers.ToArray())
                    if (this.proccessingObservers.Contains(observer))
                        observer.OnCompleted();

                this.proccessingObservers.Clear();
                foreach (var observer in this.observers.ToArray())
                    if (this.observers.Contains(observer))
                        observer.OnCompleted();

                this.observers.Clear();
                this.recordingObserver?.Dispose();
                this.recordingObserver = null;
            }
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Runs until cancelled, or until any channel yields no frame; either way it stops the
        /// wrappers and clears IsActive on exit.
        /// </summary>
        private void ProcessingLoop(CancellationToken frameSubscription)
        {
            // Set on the loop thread itself, so IsActive can still be false briefly after
            // StartAsync returns.
            this.IsActive = true;

            // One array is reused for every pass; ReleaseFrames nulls its slots, so each pass
            // starts empty.
            var frame = new MFFrame[this.frameSources.Length];
            while (!frameSubscription.IsCancellationRequested)
            {
                try
                {
                    // The first source's format is the conversion target for every channel, so all
                    // frames in a set share it.
                    this.frameSources[0].SourceAVPropsGet(out var nativeProps);
                    var frameTime = -1.0;

                    // initialize player state
                    var playbackOptions = string.Empty;
                    // Pause takes precedence over reverse. With neither flag set, the options stay
                    // empty and playback runs forward.
                    if (this.isPaused)
                        playbackOptions = " pause=true";
                    else if (this.isReverse)
                        playbackOptions = " reverse=true";

                    // Step lets this pass fetch with the options already chosen, then pauses every
                    // later pass.
                    if (this.step)
                    {
                        // ensures that in subsequent loops we pause the player
                        this.isPaused = true;
                    }

                    // Each channel gets a distinct async id; for example, a paused channel 1 gets
                    // " pause=true async_id=ch1".
                    for (var i = 0; i < this.frameSources.Length; i++)
                    {
                        try
                        {
                            // A null source or a failed fetch leaves its slot null, which ends the
                            // loop at the check below.
                            if (this.frameSources[i] is null)
                            {
                                continue;
                            }

                            this.frameSources[i].SourceFrameConvertedGetByTime(ref nativeProps, frameTime, -1, out frame[i],
                                playbackOptions + $" async_id=ch{i}");
                        }
                        catch { }
                    }

                    // Every channel must deliver for the set to stay in step. One missing frame
                    // releases the others and stops playback.
                    if (frame.Any(s => s is null))
                    {
                        this.ReleaseFrames(frame);
                        break;
                    }

                    // Taken before observers run, so a request is stamped with the time the set
                    // was fetched.
                    var utc = TimeController.UtcNow;
                    lock (this.passLock)
                    {
                        this.ProcessFrame(ref frame);
                        this.PublishFrame(frame);
                    }

                    // Check for single frame request
                    if (this.requestQueue.TryDequeue(out var request))
                    {
                        // The requester owns these clones, and the originals are still released
                        // below.
                        var framesCopy = new MFFrame[frame.Length];
                        for(var i = 0; i < framesCopy.Length; i++)
                        {
                            frame[i].MFClone(out framesCopy[i],
                                    (eMFrameClone)786,
                                    eMFCC.eMFCC_Default);
                        }
                        request.ProvideFrame(utc, framesCopy);
                    }

                    // cleanup
                    // Frames are released only after every consumer has run. Observers that keep a
                    // frame must clone it.
                    this.ReleaseFrames(frame);
                }
                catch (Exception)
                {
                    // A failed pass releases whatever frames it got before retrying after 10 ms.
                    this.ReleaseFrames(frame);
                    Thread.Sleep(10);
                }
            }
            // Wrappers are stopped and dropped before IsActive clears.
            this.StopPlayback();
            this.IsActive = false;
        }

        /// <summary>
        /// Each slot is nulled after release, so calling this again on the same array does nothing.
        /// </summary>
        private void ReleaseFrames(MFFrame[] frame)
        {
            for (var i = 0; i < frame.Length; i++)
            {
                if (frame[i] == null)
                    continue;
                Marshal.ReleaseComObject(frame[i]);
                frame[i] = null;
            }
        }

        /// <summary>
        /// An observer may replace the whole array through ref, and later steps in the pass use the
        /// new array.
        /// </summary>
        private void ProcessFrame(ref MFFrame[] frame)
        {
            IRefObserver<MFFrame[]>[] snapshot;
            lock (this.proccessingObservers)
                snapshot = this.proccessingObservers.ToArray();
            foreach (var observer in snapshot)
            {
                try
                {
                    observer.OnNext(ref frame);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Per-channel delivery is skipped when the array length no longer matches the channel
        /// count, for example after a ref observer replaced the array with a shorter one.
        /// </summary>
        private void PublishFrame(MFFrame[] frames)
        {
            IObserver<MFFrame[]>[] snapshot;
            lock (this.observers)
                snapshot = this.observers.ToArray();
            foreach (var observer in snapshot)
            {
                try
                {
                    observer.OnNext(frames);
                }
                catch
                {
                }
            }

            // publish individual frames on the VideoChannel
            if (frames.Length != this.channels.Length)
                return;

            for (var i = 0; i < frames.Length; i++)
            {
                this.channels[i].Player.PublishFrame(frames[i]);
            }
        }

        #endregion
        #region Recording
        /// <summary>
        /// Requires StartAsync to have set the wrappers, since one writer is made per wrapper. A
        /// null config leaves recording off.
        /// </summary>
        public void InitializeRecording(RecordingInitConfig recordingConfig)
        {
            if (recordingConfig == null)
                return;

            this.recordingObserver = new SyncRecordingObserver(this.playbackWrappers.Length, this, recordingConfig);
        }
        #endregion

        #region IDisposable

        public void Dispose()
        {
            this.Cleanup();
        }
        #endregion
    }

    /// <summary>
    /// Writes each channel's frame to its own file, one writer per channel, and starts new files
    /// when the configured duration is exceeded.
    /// </summary>
    internal class SyncRecordingObserver : IObserver<MFFrame[]>, IDisposable
    {
        private readonly int numChannels;
        private IDisposable subscription;
        private RecordingInitConfig config;
        private readonly MFWriterClass[] writers;
        /// <summary>
        /// Set on the first frame and again on each rollover.
        /// </summary>
        private DateTime? startTime;
        /// <summary>
        /// Writers are opened before subscribing, so the first delivered frame already has a
        /// target.
        /// </summary>
        public SyncRecordingObserver(int numChanels, SyncPlayer syncPlayer, RecordingInitConfig recordingConfig)
        {
            this.numChannels = numChanels;
            this.config = recordingConfig;
            this.writers = new MFWriterClass[numChannels];
            for(var i = 0; i < numChanels; i++)
            {
                this.writers[i] = new MFWriterClass();
            }

            this.InitRecording(recordingConfig);
            this.subscription = syncPlayer.Subscribe(this);
        }

        /// <summary>
        /// All channels share one timestamp so their files pair up by name. Calling this again
        /// points each writer at a new file.
        /// </summary>
        private void InitRecording(RecordingInitConfig recordingConfig)
        {
            var dt = TimeController.UtcNow;
            for(var i = 0; i < this.numChannels; i++)
            {
                string filePath = this.GetPath(i, dt);
                Trace.WriteLine("Init recording " + filePath);
                this.writers[i].WriterSet(filePath, 0, recordingConfig.Config.ConfigString);
            }
        }

        /// <summary>
        /// The name is the UTC time as fourteen digits from year to second, followed by "_ch" and
        /// the channel index, with an .mp4 extension in the working folder.
        /// </summary>
        private string GetPath(int channel, DateTime utc)
        {
            var name = utc.ToString("yyyyMMddHHmmss");
            return System.IO.Path.Combine(this.config.WorkingFolder, $"{name}_ch{channel}.mp4");
        }

        /// <summary>
        /// Runs on the loop thread while the frames are still valid. The array must hold at least
        /// numChannels frames.
        /// </summary>
        public void OnNext(MFFrame[] value)
        {
            if (!this.startTime.HasValue)
            {
                this.startTime = TimeController.UtcNow;
            }

            for (var i = 0; i < this.numChannels; i++)
            {
                this.writers[i].ReceiverFramePut(value[i], -1, "");
            }

            var now = TimeController.UtcNow;
            // Example: with a 10-minute limit, the first frame arriving more than 10 minutes after
            // startTime resets the start time and opens new files. That frame has already been
            // written to the old files.
            if (this.config.Config.LimitTime && (now - this.startTime) > this.config.Config.MaxDuration)
            {
                this.startTime = now;
                this.InitRecording(this.config);
            }
        }
        public void OnError(Exception error) { }

        /// <summary>
        /// A writer that fails to close is logged, and the remaining writers still close.
        /// </summary>
        public void OnCompleted()
        {
            for (var i = 0; i < this.numChannels; i++)
            {
                try
                {
                    this.writers[i].WriterClose(1); // stop recording
                }
                catch(Exception ex)
                {
                    Trace.WriteLine(ex.Message);
                }
            }
        }

        /// <summary>
        /// Only unsubscribes; the writers are closed by OnCompleted.
        /// </summary>
        public void Dispose()
        {
            this.subscription?.Dispose();
            this.subscription = null;
        }
    }
}
