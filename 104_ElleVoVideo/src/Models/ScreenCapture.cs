/*
 * Saves one frame to an image file on request, then stamps the file name onto the following frames
 * as visible feedback. RequestScreenCapture only stores the name and raises a flag. The next
 * OnNext saves that frame, sets the text and position, and starts a 30-frame countdown. PrintText
 * draws the text on each frame until the countdown ends.
 */
using MFORMATSLib;
using System;
using System.Threading.Tasks;

namespace ElleVo.Video.Models
{
    class ScreenCapture : IObserver<MFFrame>
    {
        readonly Player player;
        public ScreenCapture(Player player)
        {
            this.player = player;
        }
        IDisposable frameSubscription;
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
        bool doCapture;
        string fileName;
        public void RequestScreenCapture(string fileName)
        {
            this.fileName = fileName;
            doCapture = true;
        }
        string stringToPrint;
        int framesRemaining;
        MF_RECT overlayPosition;

        public void OnNext(MFFrame frame)
        {
            try
            {
                if (doCapture)
                {
                    frame.MFVideoSaveToFile(fileName);
                    stringToPrint = fileName;
                    overlayPosition = new OverlayPosition(
                     60, 500, 100, 100).GetRect();
                    // Sets how long the feedback stays on screen; at 25 fps, 30 frames last about
                    // 1.2 s.
                    framesRemaining = 30;
                }
                PrintText(frame);

            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.WriteLine($"Error in capture screen: {e.Message}");
            }
            finally
            {
                // Runs whether or not the save succeeded, so a failed request is not retried on
                // the next frame.
                doCapture = false;
                fileName = string.Empty;
            }
        }

        private void PrintText(MFFrame frame)
        {
            // Once the countdown reaches zero, the stored text stays set but is no longer drawn
            // until the next capture.
            if (framesRemaining <= 0)
                return;

            framesRemaining--;

            if (!string.IsNullOrWhiteSpace(stringToPrint))
            {
                frame.MFPrint(stringToPrint, 1.0, ref overlayPosition, eMFTextFlags.MF_TEXT_TRANSPARENT | eMFTextFlags.MF_TEXT_FRAMED, "");
            }

        }

        public void OnError(Exception error) { }

        public void OnCompleted() { }

        public void Cleanup()
        {
            frameSubscription?.Dispose();
        }

    }
}
