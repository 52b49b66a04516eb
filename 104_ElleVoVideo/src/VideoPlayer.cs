/*
 * Pulls frames from a playback source on a dedicated worker thread and runs each one through a
 * fixed pipeline. The steps are optional QR detection or redraw, a pending screengrab, a timed
 * text overlay, recording, handing a clone to one waiting frame request, and sending the frame to
 * the preview. CreateAsync builds the playback wrapper off the caller's thread, starts the source
 * and the worker, and then attaches the preview. RequestScreengrab, StartRecording and
 * RequestFrame only set fields or enqueue tokens, which the worker acts on for the next frame.
 * Dispose stops the source and cancels the worker.
 */
using ElleVo.Common.VideoCommon;
using MFORMATSLib;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.Remoting;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Imaging;
using Point = System.Drawing.Point;

namespace ElleVo.Video
{
    class VideoPlayer
    {
        private readonly IPlaybackWrapper playbackWrapper;
        private IMFSource frameSource;
        private Thread mThreadWorker;
        private CancellationTokenSource cancelSource;
        private MFWriterClass mObjWriter;
        private QrDetector detector;
        private readonly bool detectQr;
        /// <summary>
        /// This queue is filled by caller threads and drained by the worker at a rate of one
        /// request per captured frame.
        /// </summary>
        private readonly ConcurrentQueue<FrameRequestToken> requestQueue;
        /// <summary>
        /// Set only after InitializeAsync succeeds. CaptureFrames runs only while this is true.
        /// </summary>
        private bool running;
        protected int droppedFrames;
        private int detection;
        private string screengrabfolder;
        private string recordingFile;
        private bool takeScreengrab;
        private string stringToPrint;
        private int framesRemaining;
        /// <summary>
        /// Starts as height 100, width 500 at (100, 100). PrintTextMomentary replaces it with the
        /// position of the next notice.
        /// </summary>
        private MF_RECT overlayPosition;
        private bool recordingOn;
        private M_AV_PROPS props;
        private string qrResult;
        private List<Point> box;
        private IPreview preview;

        public static async Task<VideoPlayer> CreateAsync(MediaSelectionConfig config, bool detectQr, IPreview preview)
        {
            var wrapper = await Task.Run(() => config.GetPlaybackWrapper());
            var player = new VideoPlayer(wrapper, detectQr);
            // The preview is attached only after the worker starts, so frames captured before then
            // go to no preview.
            await player.StartAsync();
            player.SetPreview(preview);
            return player;
        }

        /// <summary>
        /// CaptureFrames detects only when the counter exceeds 45, so detection runs on every 46th
        /// frame. The frames in between redraw the last result.
        /// </summary>
        private int detectionInterval = 45;

        public VideoPlayer(IPlaybackWrapper playbackWrapper, bool detectQR)
        {
            this.playbackWrapper = playbackWrapper;
            this.detectQr = detectQR;
            requestQueue = new ConcurrentQueue<FrameRequestToken>();
        }

        public async Task<bool> InitializeAsync()
        {
            try
            {
                // Assigning an overlay rectangle here means PrintText always has a position, even
                // before PrintTextMomentary is called.
                overlayPosition = new OverlayPosition(100, 500, 100, 100).GetRect();
                if (detectQr)
                {
                    detector = new QrDetector();
                }

                frameSource = await Task.Run(() => playbackWrapper.Start());

                cancelSource = new CancellationTokenSource();
                // The worker receives this source's token, so Dispose can end its loop through
                // cancelSource.
                mThreadWorker = new Thread(() => ThreadWorkerDoWork(cancelSource.Token)) { Name = "m_threadWorker_DoWork" };
                mThreadWorker.Start();
                return true;
            }
            catch (NullReferenceException)
            {
                // ignored
            }
            return false;
        }

        public async Task StartAsync()
        {
            if (await InitializeAsync())
            {
                running = true;
            }
        }

        private void ThreadWorkerDoWork(CancellationToken token)
        {
            while (!token.IsCancellationRequested)
            {
                // Each pass waits 10 ms before capturing. When not running it waits 20 ms per pass
                // instead.
                Thread.Sleep(10);

                if (running)
                {
                    CaptureFrames();
                }
                else
                {
                    Thread.Sleep(10);
                }
            }
        }

        public void CaptureFrames()
        {
            MFFrame frame = null;
            try
            {
                frameSource.SourceFrameGet(-1, out frame);
                if (frame == null)
                {
                    return;
                }

                frame.MFAVPropsGet(out props, out _);
                // The frame size is refreshed on every frame, so the reported size tracks source
                // changes.
                FrameHeight = props.vidProps.nHeight;
                FrameWidth = props.vidProps.nWidth;

                if (detector != null)
                {
                    detection++;
                    // The counter counts up to 45 frames, drawing any cached result each time,
                    // then detects on the 46th frame and resets to 0.
                    if (detection > detectionInterval)
                    {
                        frame = detector.DetectQr(frame, out qrResult, out box);
                        detection = 0;
                    }
                    else if (!string.IsNullOrEmpty(qrResult) && box != null && box.Any())
                    {
                        frame = detector.DrawQr(frame, qrResult, box);
                    }
                }

                // The grab is saved before PrintText runs, so the saved image does not carry its
                // own notice. Recording comes after both, so the recorded video includes the QR
                // drawing and the overlay text.
                Screengrab(frame);
                PrintText(frame);
                VideoRecord(frame);

                //store most recent crisp frame and send off to other threads for post processing

                if (requestQueue.TryDequeue(out var request))
                {
                    // Only one queued request is served per frame. The requester receives its own
                    // clone, so this frame can still be released below.
                    frame.MFClone(out var clone, (eMFrameClone)786, 0);
                    request.ProvideFrame(clone);
                }

                // Viewer pipeline
                try
                {
                    // Preview failures are swallowed so that the frame release and the next
                    // capture still happen.
                    preview?.Preview.ReceiverFramePut(frame, -1);
                }
                catch
                {
                    // it's ok if viewer pipeline fails
                }

                //at end of frame release com object
                Marshal.ReleaseComObject(frame);
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// The worker reads these fields on the next captured frame and then clears the flag. Two
        /// calls before that frame save only once, to the last folder given.
        /// </summary>
        public void RequestScreengrab(string folder)
        {
            takeScreengrab = true;
            screengrabfolder = folder;
        }

        /// <summary>
        /// A new writer is created on every call, and frames flow into it from VideoRecord.
        /// </summary>
        public void StartRecording(string file)
        {
            mObjWriter = new MFWriterClass();
            mObjWriter.WriterSet(file, 0, " format='mp4' video::codec='mpeg4' video::b='5M' audio::codec='aac'");
            recordingFile = file;
            recordingOn = true;
        }

        public void StopRecording()
        {
            recordingOn = false;
            // This requires an earlier StartRecording, because mObjWriter is dereferenced here
            // without a check. The flag is cleared first so that VideoRecord returns early.
            mObjWriter.WriterClose(1);
            mObjWriter = null;
        }

        public bool IsRecording => recordingOn;

        private void Screengrab(MFFrame frame)
        {
            if (!takeScreengrab)
            {
                return;
            }

            try
            {
                if (!string.IsNullOrWhiteSpace(screengrabfolder))
                {
                    frame.MFVideoSaveToFile(screengrabfolder);
                    // After a save, the folder path is shown over the next 30 frames: height 60,
                    // width 500, at (100, 100).
                    PrintTextMomentary(screengrabfolder, 60, 500, 100, 100, 30);
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Error in capture screen grab: " + ex.Message);
            }
            finally
            {
                takeScreengrab = false;
            }
        }

        /// <summary>
        /// Arguments go to OverlayPosition in height, width, X, Y order. PrintText counts
        /// numberOfFrames down, one per frame.
        /// </summary>
        private void PrintTextMomentary(string text, int h, int w, int x, int y, int numberOfFrames)
        {
            stringToPrint = text;
            overlayPosition = new OverlayPosition(h, w, x, y).GetRect();
            framesRemaining = numberOfFrames;
        }

        private void PrintText(MFFrame frame)
        {
            if (framesRemaining > 0)
            {
                // The count drops on every frame even when the text is empty, so an empty notice
                // still uses up its frames.
                framesRemaining--;
                if (!string.IsNullOrWhiteSpace(stringToPrint))
                {
                    frame.MFPrint(stringToPrint, 1.0, ref overlayPosition, (eMFTextFlags)33);
                }
            }
        }
        
        private void VideoRecord(MFFrame frame)
        {
            if (!recordingOn)
            {
                return;
            }

            if (mObjWriter == null)
            {
                return;
            }

            try
            {
                mObjWriter.ReceiverFramePut(frame, -1);
                GetStatistic();
            }

            catch (Exception ex)
            {
                Trace.WriteLine("Error capture " + ex.ToString());
                // A write failure turns recording off. The writer stays open until StopRecording
                // or Dispose closes it.
                recordingOn = false;
            }
        }

        /// <summary>
        /// Reads the writer's destination and its stat properties. It returns a summary of frames
        /// in, breaks, buffer overflows (reported as frame drops) and the buffered count.
        /// </summary>
        private string GetStatistic()
        {
            // a demonstration how to get writer statistics
            mObjWriter.WriterGet(out var sDstLoc, out var sMux);

            mObjWriter.PropsGetCount("stat", out var cnt);

            var sb = new StringBuilder();

            for (var n = 0; n < cnt; n++)
            {
                mObjWriter.PropsGetByIndex("stat", n, out var sProp, out var sValue, out _);
                sb.AppendLine(sProp + " : " + sValue);
            }

            mObjWriter.PropsGet("stat::frames_in", out var FrameIn);
            mObjWriter.PropsGet("stat::breaks_in", out var BreakIn);
            mObjWriter.PropsGet("stat::buffers_overflow", out var Overflow);
            mObjWriter.PropsGet("stat::buffered", out var Buffer);

            string show = "Capturing file: " + sDstLoc + "\n";
            show += "\nFrames In: " + FrameIn + "; Break In: " + BreakIn + "; Frame drops: " + Overflow + ";";
            show += "\nBuffer: " + Buffer + "";

            return show;
        }

        // FrameWidth will be null until first time frame is captured
        public int? FrameHeight { get; private set; }
        /// <summary>
        /// Stays null until the first frame has been captured.
        /// </summary>
        public int? FrameWidth { get; private set; }

        public string GetQR()
        {
            return qrResult;
        }

        /// <summary>
        /// Enqueues the token and then blocks up to the timeout in GetFrame. Requests are served
        /// first-in, first-out at one per frame, so each later waiter needs more frames.
        /// </summary>
        public Frame RequestFrame(FrameRequestToken request, TimeSpan timeout)
        {
            if (request == null)
            {
                return null;
            }

            requestQueue.Enqueue(request);
            return request.GetFrame(timeout);
        }

        public static Bitmap MFrame2Bitmap(ref MFFrame _mFrame, out M_VID_PROPS _vidProps)
        {
            // The Bitmap below wraps the clone's pixel buffer without copying it, so the clone
            // must stay alive as long as the bitmap. Math.Abs turns a negative reported height
            // into a usable row count.
            _mFrame.MFClone(out var clone, (eMFrameClone)786, (eMFCC)2000460480);
            clone.MFVideoGetBytes(out _, out var rdata);
            clone.MFAVPropsGet(out var props, out _);
            Bitmap _bitmap = new Bitmap(props.vidProps.nWidth, Math.Abs(props.vidProps.nHeight), props.vidProps.nRowBytes, PixelFormat.Format32bppRgb, new IntPtr(rdata));
            _vidProps = props.vidProps;

            //removing old clone and storing cloned frame
            Marshal.ReleaseComObject(_mFrame);
            _mFrame = clone;
            return _bitmap;
        }

        public static byte[] MFrameToPngBytes(MFFrame sourceFrame)
        {
            sourceFrame.MFClone(out var clone, (eMFrameClone)786, (eMFCC)2000460480);
            clone.MFVideoGetBytes(out var size, out var rdata);
            clone.MFAVPropsGet(out var props, out _);
            // BitmapSource.Create copies the pixels, so the clone can be released once the bytes
            // are made.
            var frameInBits = BitmapSource.Create(props.vidProps.nWidth, Math.Abs(props.vidProps.nHeight), 96, 96, System.Windows.Media.PixelFormats.Bgra32, null, (IntPtr)rdata, size, props.vidProps.nRowBytes);
            var bytes = frameInBits.BitmapSourceToBytes();
            Marshal.ReleaseComObject(clone);

            return bytes;
        }

        public void Dispose()
        {
            running = false;
            // The source is stopped and the writer is closed before the worker is cancelled, so a
            // capture in progress may fail and only be traced.
            playbackWrapper.Stop();
            frameSource = null;
            mObjWriter?.WriterClose(1);
            cancelSource?.Cancel();
        }

        public void SetPreview(IPreview preview)
        {
            this.preview = preview;
        }
    }
}
