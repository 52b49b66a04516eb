/*
 * Runs one media source on a background loop and hands each frame to three observer lists. Ref
 * observers may alter or replace the frame. Plain observers then receive it, and stat observers
 * get the source's properties every 30 frames. Subscribing starts the source through a
 * semaphore-guarded start. Removing the last frame or ref observer cancels the loop, which then
 * clears IsActive and stops the playback wrapper. One-off frame requests are queued and answered
 * by the loop with a clone of a later frame. A config has to be stored through StartAsync or
 * UpdateConfig before any start.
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
    /// <summary>
    /// Encapsulates video playback into a single class
    /// </summary>
    internal class Player : IHaveObservers<MFFrame>, IHaveRefObservers<MFFrame>
    {
        #region Fields
        private readonly ConcurrentQueue<FrameRequestToken> requestQueue;
        /// <summary>
        /// This is null when there is no source or the source does not expose properties, and in
        /// that case GetStreamInfo returns an empty map.
        /// </summary>
        private IMFProps propSource => this.frameSource as IMFProps;
        private readonly List<IRefObserver<MFFrame>> proccessingObservers;
        private readonly List<IObserver<MFFrame>> observers;
        private readonly List<IObserver<Dictionary<string, string>>> statObservers;
        private IPlaybackWrapper playbackWrapper;
        private IMFSource frameSource;
        /// <summary>
        /// Starts at 12, but the loop sets it to 60 once it has a previous frame time, so pacing
        /// targets 60 frames per second after the first frame.
        /// </summary>
        private double maxFrameRate = 12;
        private CancellationTokenSource cancellationTokenSource;
        /// <summary>
        /// Binary semaphore so that only one start runs at a time; unlike lock, it can be awaited.
        /// </summary>
        private readonly SemaphoreSlim startLock = new SemaphoreSlim(1, 1);
        private MediaSelectionConfig config;
        /// <summary>
        /// Counts frames between stat publications, and it only advances while stat observers
        /// exist.
        /// </summary>
        private int statCounter;
        /// <summary>
        /// Time of the last fetch. It stays null until the first pass, so the first frame is
        /// fetched without waiting.
        /// </summary>
        private TimeSpan? timeOfLastFrame;
        private bool doCapture;
        private string captureFileName;
        #endregion

        #region Life cycle
        public Player()
        {
            this.proccessingObservers = new List<IRefObserver<MFFrame>>();
            this.observers = new List<IObserver<MFFrame>>();
            this.statObservers = new List<IObserver<Dictionary<string, string>>>();
            this.requestQueue = new ConcurrentQueue<FrameRequestToken>();
        }
        #endregion

        #region Public Properties
        public bool IsActive { get; private set; }
        #endregion

        #region Public Methods

        /// <summary>
        /// Ref observers run before plain ones on each frame and may swap the frame through the ref
        /// parameter. Adding an observer that is already present is ignored, but each call still
        /// tries to start and returns a new unsubscriber.
        /// </summary>
        public async Task<IDisposable> SubscribeAsync(IRefObserver<MFFrame> observer)
        {
            lock(this.proccessingObservers)
            {
                if (!this.proccessingObservers.Contains(observer))
                    this.proccessingObservers.Add(observer);
            }

            await this.StartIfSubscribedAsync();

            // Disposing this handle goes through Remove, so dropping the last ref or frame
            // observer stops the loop.
            return new PlayerRefObserverUnSubscriber<MFFrame>(this, observer);
        }

        /// <summary>
        /// Stat observers can start the source, but removing them never stops it. Their handle
        /// edits the list directly, and StopIfNoObservers ignores this list.
        /// </summary>
        public async Task<IDisposable> SubscribeAsync(IObserver<Dictionary<string, string>> observer)
        {
            lock (this.statObservers)
            {
                if (!this.statObservers.Contains(observer))
                    this.statObservers.Add(observer);
            }

            await this.StartIfSubscribedAsync();

            return new UnSubscriber<Dictionary<string, string>>(this.statObservers, observer);
        }

        /// <summary>
        /// When shouldStart is false, the observer is only registered and receives frames once a
        /// start happens elsewhere.
        /// </summary>
        public async Task<IDisposable> SubscribeAsync(IObserver<MFFrame> observer, bool shouldStart = true)
        {
            lock (this.observers)
            {
                if (!this.observers.Contains(observer))
                    this.observers.Add(observer);
            }

            if (shouldStart)
            {
                await this.StartIfSubscribedAsync();
            }

            return new PlayerObserverUnSubscriber<MFFrame>(this, observer);
        }

        /// <summary>
        /// Queues a one-shot token for the loop. The loop serves at most one token per frame, in
        /// queue order, with a clone of that frame.
        /// </summary>
        public Frame RequestFrame(TimeSpan timeout)
        {
            using (var request = FrameRequestToken.CreateFrameRequestToken())
            {
                this.requestQueue.Enqueue(request);
                return request.GetFrame(timeout);
            }
        }

        public Task<Frame> RequestFrameAsync(TimeSpan timeout)
        {
            using (var request = FrameRequestToken.CreateFrameRequestToken())
            {
                this.requestQueue.Enqueue(request);
                return request.GetFrameAsync(timeout);
            }
        }

        /// <summary>
        /// Stores the config and starts only if plain frame observers exist; ref and stat observers
        /// are not counted here. Any failure while starting is swallowed.
        /// </summary>
        public async Task StartAsync(MediaSelectionConfig config)
        {
            this.config = config;
            try
            {
                var isSubscribed = this.observers.Any();
                if (isSubscribed)
                {
                    await this.StartIfSubscribedAsync();
                }
            }
            catch (Exception)
            {
            }            
        }

        /// <summary>
        /// IsActive is set only after the source starts. Concurrent callers are serialised, so
        /// only one can pass the check at a time.
        /// </summary>
        private async Task StartIfSubscribedAsync()
        {
            await this.startLock.WaitAsync();
            try
            {
                if (this.IsActive)
                {
                    return;
                }

                // The wrapper is rebuilt from the current config on every start, so UpdateConfig
                // takes effect at the next start and not while running.
                this.playbackWrapper = this.config.GetPlaybackWrapper();
                // Start runs on the thread pool, so a slow source does not block the caller's
                // thread while the semaphore is held.
                this.frameSource = await Task.Run(() => this.playbackWrapper.Start());
                // This is set before the loop exists, so a second start waiting on the semaphore
                // sees it and returns.
                this.IsActive = true;

                // Each start gets its own token source. Stop cancels it and drops it, so a later
                // start creates a fresh one.
                this.cancellationTokenSource = new CancellationTokenSource();
                var token = this.cancellationTokenSource.Token;
                // LongRunning gives the blocking loop a dedicated thread instead of occupying a
                // pool thread.
                var procLoop = new Task(() => this.ProcessingLoop(token),
                    TaskCreationOptions.LongRunning);
                procLoop.Start();
            }
            finally
            {
                this.startLock.Release();
            }
        }

        /// <summary>
        /// Only replaces the stored config; a running source keeps going until the next start.
        /// </summary>
        public void UpdateConfig(MediaSelectionConfig config)
        {
            this.config = config;
        }

        /// <summary>
        /// Cancellation is seen at the top of the next loop pass, so the current frame finishes
        /// first. IsActive clears and the wrapper stops only when the loop exits.
        /// </summary>
        public void Stop()
        {
            this.cancellationTokenSource?.Cancel();
            this.cancellationTokenSource = null;
        }

        public void NoObsStop()
        {
            this.cancellationTokenSource?.Cancel();
            this.cancellationTokenSource = null;
        }

        /// <summary>
        /// Errors from Stop are swallowed so that loop exit always completes. If Stop throws, the
        /// wrapper reference is kept.
        /// </summary>
        private void CleanupPlaybackWrapper()
        {
            try
            {
                this.playbackWrapper?.Stop();
                this.playbackWrapper = null;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Sends OnCompleted to every observer in the three lists, then empties them. Iterating a
        /// copy lets OnCompleted unsubscribe safely, and the Contains check skips any observer an
        /// earlier OnCompleted already removed. This method neither takes the list locks nor stops
        /// the loop.
        /// </summary>
        public void Cleanup()
        {
            foreach (var observer in this.proccessingObservers.ToArray())
                if (this.proccessingObservers.Contains(observer))
                    observer.OnCompleted();

            this.proccessingObservers.Clear();
            foreach (var observer in this.observers.ToArray())
                if (this.observers.Contains(observer))
                    observer.OnCompleted();

            this.observers.Clear();
            foreach (var observer in this.statObservers.ToArray())
                if (this.statObservers.Contains(observer))
                    observer.OnCompleted();

            this.statObservers.Clear();
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// About 16.7 ms at 60 fps, and about 83.3 ms at the starting 12 fps.
        /// </summary>
        private TimeSpan desiredInterval => TimeSpan.FromSeconds(1.0 / this.maxFrameRate);

        private void ProcessingLoop(CancellationToken frameSubscription)
        {
            while (!frameSubscription.IsCancellationRequested)
            {
                // Example: at 60 fps with 10 ms elapsed, the loop sleeps about 6.7 ms, then loops
                // back to re-check before fetching.
                if (this.timeOfLastFrame.HasValue)
                {
                    this.maxFrameRate = 60;
                    var elapsedTime = TimeController.SystemNow - this.timeOfLastFrame;
                    if (elapsedTime < this.desiredInterval)
                    {
                        Thread.Sleep(this.desiredInterval - elapsedTime.Value);
                        continue;
                    }
                }
                // Stamped before the fetch, so the interval runs from one fetch start to the next
                // and includes processing time.
                this.timeOfLastFrame = TimeController.SystemNow;

                try
                {
                    // A null frame ends playback: the loop exits, clears IsActive and stops the
                    // wrapper.
                    this.frameSource.SourceFrameGet(-1, out var frame, "");
                    if (frame is null)
                    {
                        Trace.WriteLine("Null frame returned from source. Stopping video");
                        break;
                    }
                    // The order matters: ref observers may replace the frame first, so the
                    // capture, the plain observers and any frame request all see the processed
                    // frame.
                    this.ProcessFrame(ref frame);
                    this.ScreenCapture(frame);
                    this.PublishFrame(frame);
                    // Example: while stat observers exist, the counter climbs from 0 to 30 over 30
                    // frames. Stats go out on the 31st frame, the counter resets, and after that
                    // stats go out every 30 frames.
                    if (this.statObservers.Any())
                    {
                        if (this.statCounter == 30)
                        {
                            this.statCounter = 0;
                            var props = this.GetStreamInfo();
                            this.PublishStats(props);
                        }
                        this.statCounter++;
                    }

                    // Check for single frame request
                    if (this.requestQueue.TryDequeue(out var request))
                    {
                        // The requester receives and owns the clone, while the loop still releases
                        // the original below.
                        frame.MFClone(out var frameCopy, (eMFrameClone)786, eMFCC.eMFCC_Default);
                        request.ProvideFrame(frameCopy);
                    }
                    Marshal.ReleaseComObject(frame); // can't have this before above because native frame can be shared across multithreads 
                }
                catch (Exception)
                {
                    // A failed pass is swallowed and retried after 10 ms. Only cancellation or a
                    // null frame ends the loop.
                    Thread.Sleep(10);
                }
            }
            // Reached on cancellation or a null frame; clearing IsActive lets the next
            // subscription start a new source.
            this.IsActive = false;
            this.CleanupPlaybackWrapper();
        }

        /// <summary>
        /// The loop writes the file on its next frame after ref observers have run, so the capture
        /// includes their changes.
        /// </summary>
        public void RequestScreenCapture(string fileName)
        {
            this.captureFileName = fileName;
            this.doCapture = true;
        }

        /// <summary>
        /// A failed save is logged and still clears the flag, so it is not retried on later frames.
        /// </summary>
        private void ScreenCapture(MFFrame frame)
        {
            if (this.doCapture)
            {
                try
                {
                    frame.MFVideoSaveToFile(this.captureFileName);
                }
                catch(Exception ex)
                {
                    Trace.WriteLine(ex.Message);
                }
                finally
                {
                    this.doCapture = false;
                }
            }
        }

        /// <summary>
        /// Observers run on the loop thread against a snapshot, so subscribing or removing during
        /// delivery does not disturb the pass. An exception from one observer is swallowed so the
        /// others still run.
        /// </summary>
        private void ProcessFrame(ref MFFrame frame)
        {
            IRefObserver<MFFrame>[] snapshot;
            lock (this.proccessingObservers)
            {
                snapshot = this.proccessingObservers.ToArray();
            }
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
        /// Uses the same snapshot-and-swallow delivery. The caller still owns the frame; in the
        /// loop, the frame is released after this returns.
        /// </summary>
        public void PublishFrame(MFFrame frame)
        {
            IObserver<MFFrame>[] snapshot;
            lock (this.observers)
            {
                snapshot = this.observers.ToArray();
            }
            foreach (var observer in snapshot)
            {
                try
                {
                    observer.OnNext(frame);
                }
                catch
                {
                }
            }
        }

        public void PublishStats(Dictionary<string, string> stats)
        {
            IObserver<Dictionary<string, string>>[] snapshot;
            lock (this.statObservers)
            {
                snapshot = this.statObservers.ToArray();
            }
            foreach (var observer in snapshot)
            {
                try
                {
                    observer.OnNext(stats);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// The observer is removed under its own list lock, and that lock is released before the
        /// emptiness check, so the two list locks are only ever taken in StopIfNoObservers' order.
        /// </summary>
        public void Remove(IObserver<MFFrame> observer)
        {
            lock (this.observers)
            {
                if (this.observers.Contains(observer))
                    this.observers.Remove(observer);
            }

            this.StopIfNoObservers();
        }
        public void Remove(IRefObserver<MFFrame> observer)
        {
            lock (this.proccessingObservers)
            {
                if (this.proccessingObservers.Contains(observer))
                    this.proccessingObservers.Remove(observer);
            }

            this.StopIfNoObservers();
        }

        /// <summary>
        /// Locks the plain list and then the ref list so both are read at one moment. Stat
        /// observers are not considered, so they cannot keep the source running.
        /// </summary>
        private void StopIfNoObservers()
        {
            lock(this.observers)
            {
                lock (this.proccessingObservers)
                {
                    if (!this.observers.Any() && !this.proccessingObservers.Any())
                        this.NoObsStop();
                }
            }
        }

        /// <summary>
        /// Flattens the source's property tree into a map from full name to value.
        /// </summary>
        private Dictionary<string, string> GetStreamInfo()
        {
            var toReturn = new Dictionary<string, string>();
            if (this.propSource is null)
            {
                return toReturn;
            }

            GetStreamInfo(this.propSource, toReturn, string.Empty);
            
            return toReturn;
        }

        /// <summary>
        /// A property with a non-zero type is a child node and is walked with its full name as the
        /// node. For example, property "width" inside node "video" is stored as "video::width". If
        /// the count fails, propCount stays 0 and that node adds nothing. Dictionary.Add throws if
        /// a full name repeats.
        /// </summary>
        private static void GetStreamInfo(IMFProps propSource, Dictionary<string, string> toUpdate, string propertyNode)
        {
            if (propSource is null)
            {
                return;
            }

            int propCount = 0;
            try
            {
                propSource.PropsGetCount(propertyNode, out propCount);
            }
            catch (Exception) { }

            for (int i = 0; i < propCount; i++)
            {
                propSource.PropsGetByIndex(propertyNode, i, out var propName, out var propValue, out var propType);
                var fullPropName = propertyNode.Length > 0 ? propertyNode + "::" + propName : propName;

                if (propType != 0)
                {
                    GetStreamInfo(propSource, toUpdate, fullPropName);
                }
                else
                {
                    toUpdate.Add(fullPropName, propValue);
                }
            }
        }
        #endregion
    }
}
