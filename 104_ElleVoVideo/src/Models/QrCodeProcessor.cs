/*
 * Runs QR detection on frames from a Player subscription, at most once per Interval. It caches the
 * latest detection result for the UI and the latest overlay so that frames between detections keep
 * the highlight. ToggleAsync subscribes or unsubscribes, UpdateConfig sets IsEnabled and the
 * detector options, and OnNext does the throttled work on the frame thread. GetQrResult takes the
 * cached result once and clears it.
 */
using ElleVo.Common.VideoCommon;
using MFORMATSLib;
using System;
using System.Threading.Tasks;

namespace ElleVo.Video.Models
{
    /// <summary>
    /// Holds one disposable item and swaps it with Interlocked.Exchange, so each item removed is
    /// handed to exactly one caller, who then owns it and disposes it.
    /// </summary>
    class AtomicCache<T> : IDisposable where T : class, IDisposable
    {
        private T item;

        /// <summary>
        /// Returns the previous item, which the caller must dispose; OnNext does this at once.
        /// </summary>
        public T SetValue(T value) => System.Threading.Interlocked.Exchange(ref item, value);

        public T GetAndClearValue() => System.Threading.Interlocked.Exchange(ref item, null);

        /// <summary>
        /// Reads without taking ownership, so the item stays owned by the cache.
        /// </summary>
        public T GetValue() => item;

        public void Dispose() => GetAndClearValue()?.Dispose();
    }

    class QrCodeProcessor : IObserver<MFFrame>
    {
        readonly QrDetector detector;
        IDisposable frameSubscription;
        string qrResult;
        Player player;

        static readonly TimeSpan MinInterval = TimeSpan.FromSeconds(1);
        /// <summary>
        /// Starting at construction time means the first detection happens only once Interval has
        /// passed.
        /// </summary>
        DateTime lastTime = DateTime.UtcNow;

        TimeSpan interval;
        readonly AtomicCache<MFrameBitmapResult> resultCache = new AtomicCache<MFrameBitmapResult>();
        readonly AtomicCache<IOverlay> overlayCache = new AtomicCache<IOverlay>();

        public QrCodeProcessor(Player player)
        {
            this.player = player;
            detector = new QrDetector();
            Interval = TimeSpan.FromSeconds(2);
        }

        /// <summary>
        /// Clamped to at least one second; for example, setting 0.5 s stores 1 s. The constructor
        /// sets 2 s.
        /// </summary>
        public TimeSpan Interval
        {
            get => interval;
            set
            {
                interval = value;
                if (value < MinInterval)
                    interval = MinInterval;
            }
        }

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
            frameSubscription.Dispose();
            frameSubscription = null;
        }

        public bool IsEnabled { get; set; }

        public bool HighlightResult { get; set; }

        public string QrCode => qrResult;

        public void UpdateConfig(VideoChannelConfig config)
        {
            if(config == null)
                return; 

            IsEnabled = config.DetectQRCodes;
            HighlightResult = config.HighlightQRCodes;
            detector.InvertColours = config.InverseQrCode;
            detector.DownSampledHeight =
                config.DownSampleForQrDetection ? config.QrDownSampleHeight : null;
            detector.DownSampledWidth =
                config.DownSampleForQrDetection ? config.QrDownSampleWidth : null;
        }

        public QrResult GetQrResult()
        {
            // Takes ownership and disposes the result at the end of the using block, so a second
            // call returns null until the next detection.
            using (var result = resultCache.GetAndClearValue())
            {
                if (result?.Result == null)
                    return null;

                var qrText = result.Result.Text;
                if (!string.IsNullOrEmpty(qrText))
                    qrText = qrText.Trim();

                return new QrResult { Image = BitmapHelper.ImageToByte(result.Bitmap), Text = qrText };
            }
        }

        public void OnNext(MFFrame frame)
        {
            if (!IsEnabled)
                return;

            var time = DateTime.UtcNow;
            var diff = time - lastTime;
            // With a 2 s interval and frames 0.5 s apart, frames at 0.5, 1.0, 1.5 and 2.0 s are
            // skipped (not strictly greater), and the one at 2.5 s runs detection. A negative
            // difference means the clock went backwards, and detection runs so that lastTime
            // resets.
            if(diff > Interval || diff < TimeSpan.Zero)
            {
                if (HighlightResult)
                {
                    var qr = detector.DetectQr(frame, out FrameOverlay overlay);
                    resultCache.SetValue(qr)?.Dispose();
                    overlayCache.SetValue(overlay)?.Dispose();

                    // The fresh overlay marks the current frame, and later frames redraw the
                    // cached copy until the next detection.
                    overlay?.ApplyOverlay(frame);
                    qrResult = qr?.Result?.Text;
                }
                else
                {
                    var qr = detector.DetectQr(frame);
                    resultCache.SetValue(qr)?.Dispose();
                    qrResult = qr?.Result?.Text;
                }
                lastTime = time;
            }
            else
            {
                if (HighlightResult)
                {
                    overlayCache.GetValue()?.ApplyOverlay(frame);
                }
            }
        }

        public void OnError(Exception error) { }

        public void OnCompleted() { }

        /// <summary>
        /// Releases the frame subscription and any result not yet taken by GetQrResult.
        /// </summary>
        public void Cleanup()
        {
            frameSubscription?.Dispose();
            resultCache?.Dispose();
        }
    }
}
