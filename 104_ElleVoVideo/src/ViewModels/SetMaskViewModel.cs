/*
 * Lets the user pick a video channel, grab one still frame from it and accept a rectangle that is
 * written into that channel's region-of-interest settings. GrabFrameCommand is enabled only while
 * a channel is selected. The grabbed image goes into CapturedImage, which also records the frame
 * size in FrameWidth and FrameHeight. SetMask asks for confirmation, stores the four values on
 * SelectedVideoChannel.Config and persists them through service.SaveConfig.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Windows.Media;
using Caliburn.Micro;
using ElleVo.Common.Commands;
using ElleVo.Common.VideoCommon;
using ElleVo.Framework;
using ElleVo.Video.Models;

namespace ElleVo.Video.ViewModels
{
    class SetMaskViewModel : Screen
    {
        private IVideoChannelService service;

        public SetMaskViewModel(IVideoChannelService service)
        {
            DisplayName = "Set Mask";
            this.service = service;
            MaskState = MaskState.Complete;
            // The screen starts on the service's first channel, or on null when there is none,
            // which leaves GrabFrameCommand disabled.
            SelectedVideoChannel = this.service.VideoChannels.FirstOrDefault();
        }

        public IEnumerable<Tuple<VideoChannel, string>> Channels
        {
            get
            {
                // The null entry gives the list a "None" choice. Because this is an iterator, the
                // sequence is rebuilt from service.VideoChannels each time it is enumerated.
                yield return new Tuple<VideoChannel, string>(null, "None");
                foreach (var vc in service.VideoChannels)
                {
                    yield return new Tuple<VideoChannel, string>(vc, vc.Name);
                }
            }
        }

        private VideoChannel selectedVideoChannel;

        public VideoChannel SelectedVideoChannel
        {
            get => selectedVideoChannel;
            set
            {
                selectedVideoChannel = value;
                NotifyOfPropertyChange(() => SelectedVideoChannel);
            }
        }

        public int FrameWidth { get; set; }

        public int FrameHeight { get; set; }

        public MaskState MaskState { get; set; }

        private AsyncDelegateCommand grabFrameCommand;

        public ICommand GrabFrameCommand => grabFrameCommand ?? (grabFrameCommand = new AsyncDelegateCommand(
                                                () => GrabFrameAsync(),
                                                () => CanGrabFrame()));

        private async Task GrabFrameAsync()
        {
            // The using block disposes the grabber after one frame, whether GetFrame returns or
            // throws.
            using (FrameGrabber fg = new FrameGrabber(SelectedVideoChannel))
            {
                await fg.EnableAsync();
                Frame frame = fg.GetFrame(TimeSpan.FromSeconds(5));
                // GetFrame is given a five-second TimeSpan. A null result clears CapturedImage
                // instead of keeping the old image.
                CapturedImage = (frame != null) ? frame.Data.BytesToImageSource() : null;
            }
        }

        public bool CanGrabFrame()
        {
            return SelectedVideoChannel != null;
        }

        private ImageSource capturedImage;

        public ImageSource CapturedImage
        {
            get => capturedImage;
            set
            {
                capturedImage = value;
                // A null image keeps the last recorded size. Otherwise the double sizes are
                // truncated, so a Width of 639.7 stores 639.
                if (capturedImage != null)
                {
                    FrameHeight = (int)capturedImage.Height;
                    FrameWidth = (int)capturedImage.Width;
                }

                NotifyOfPropertyChange(() => CapturedImage);
            }
        }

        public void SetMask(int x, int y, int w, int h)
        {
            if (SelectedVideoChannel == null)
            {
                return;
            }

            if (MessageBox.Show(
                    "Accept mask?",
                    "Mask Definition",
                    MessageBoxButton.OKCancel) == MessageBoxResult.OK)
            {
                SelectedVideoChannel.Config.RoiX = x;
                SelectedVideoChannel.Config.RoiY = y;
                SelectedVideoChannel.Config.RoiW = w;
                SelectedVideoChannel.Config.RoiH = h;
                service.SaveConfig();
            }
        }
    }
}
