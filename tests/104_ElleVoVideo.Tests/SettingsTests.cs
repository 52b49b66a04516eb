/*
 * Checks how the video settings build SDK text and rectangles, saves and reads back channel,
 * recording and Hyperbox manager settings as XML, covers the older element name and the missing
 * Id, and copies channels and Hyperbox settings.
 */
using System;
using System.Xml.Linq;
using ElleVo.Video.Models;
using Xunit;

namespace ElleVo.Video.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void TextForDisplay_BuildsSdkTextConfiguration()
        {
            var text = new TextForDisplay("Depth") { Color = "red", Bold = "True" };

            // Properties not set fall back to defaults such as the Arial face, weight 1 and
            // centred alignment; the colour and bold that were set appear in the string.
            Assert.Equal(
                "face='Arial' weight='1' italic='False' bold='True' oblique='False' align='Center' vert-align='Center' color='red'",
                text.GetConfiguration());
        }

        [Fact]
        public void OverlayPosition_GivesRectangle()
        {
            // The constructor arguments map in order to the height, width, X and Y of the SDK
            // rectangle.
            var rect = new OverlayPosition(20, 300, 10, 450).GetRect();

            Assert.Equal((20d, 300d, 10d, 450d), (rect.dblHeight, rect.dblWidth, rect.dblPosX, rect.dblPosY));
        }

        [Fact]
        public void ChannelConfig_SavedAndReadBack()
        {
            var config = new VideoChannelConfig
            {
                Name = "ROV cam",
                CaptureLocation = @"C:\Captures",
                DetectQRCodes = true,
                HighlightQRCodes = true,
                InverseQrCode = true,
                DownSampleForQrDetection = false,
                QrDownSampleWidth = 320,
                QrDownSampleHeight = 240,
                Rotation = 90,
                ShowRegionOfInterest = true,
                RoiX = 1, RoiY = 2, RoiW = 3, RoiH = 4,
            };
            config.MediaConfig.Source = MediaSource.File;
            config.MediaConfig.VideoFile = @"C:\Video\dive.mp4";
            // A null frame height is saved and must read back as null, not as a default.
            config.MediaConfig.FrameHeight = null;

            var read = new VideoChannelConfig();
            read.FromXElement(XElement.Parse(config.ToXElement("Channel").ToString()));

            // Equality covers the whole configuration; the Id, source, frame size and region of
            // interest are also checked on their own.
            Assert.Equal(config, read);
            Assert.Equal(config.Id, read.Id);
            Assert.Equal(MediaSource.File, read.MediaConfig.Source);
            Assert.Null(read.MediaConfig.FrameHeight);
            // Frame width was never set, so 640 is the default that survives the round trip.
            Assert.Equal(640, read.MediaConfig.FrameWidth);
            Assert.Equal((true, 1, 2, 3, 4), (read.ShowRegionOfInterest, read.RoiX, read.RoiY, read.RoiW, read.RoiH));
        }

        [Fact]
        public void ChannelConfig_WithoutId_IsRejected()
        {
            var element = new VideoChannelConfig().ToXElement("Channel");
            // Without the Id attribute the read throws; ThrowsAny also accepts subclasses of
            // ArgumentException.
            element.Attribute("Id").Remove();

            Assert.ThrowsAny<ArgumentException>(() => new VideoChannelConfig().FromXElement(element));
        }

        [Fact]
        public void ChannelConfig_ReadsOlderDownSampleElement()
        {
            // An element that has only the older DownSampleForQr name must still set
            // DownSampleForQrDetection.
            var element = new XElement("Channel", new XAttribute("Id", Guid.NewGuid()), new XElement("DownSampleForQr", false));

            var read = new VideoChannelConfig();
            read.FromXElement(element);

            Assert.False(read.DownSampleForQrDetection);
        }

        [Fact]
        public void NextChannel_GetsNewIdAndNextName()
        {
            var first = new VideoChannelConfig { Name = "Camera 9", DetectQRCodes = true };

            var next = VideoChannelConfig.CreateNext(first);

            Assert.NotEqual(first.Id, next.Id);
            // The trailing number of the name is incremented, so Camera 9 becomes Camera 10.
            Assert.Equal("Camera 10", next.Name);
            Assert.True(next.DetectQRCodes);
            // The new channel must hold a separate MediaConfig object, not the first channel's.
            Assert.NotSame(first.MediaConfig, next.MediaConfig);
        }

        [Fact]
        public void RecordingConfig_SavedAndReadBack()
        {
            var config = new RecordingConfig { BaseFolder = @"E:\Rec", ConfigString = "video::b='2M'", LimitTime = false, MaxDuration = TimeSpan.FromMinutes(90) };

            var read = new RecordingConfig();
            read.FromXElement(config.ToXElement("Recording"));

            // Equality after reading covers the folder, the configuration string, the time-limit
            // flag and the 90 minute duration.
            Assert.Equal(config, read);
        }

        [Fact]
        public void HyperboxChannel_FromDto_KeepsHdBitrate()
        {
            var dto = new ChannelSettingsDto { bitrate = 5000000, shore = new ShoreDto(), recording = new RecordingDto() };

            var channel = HyperboxChannel.FromDto(dto);
            channel.Id = "CamHD1";

            // The bitrate must pass through FromDto and back through ToDto unchanged.
            Assert.Equal(5000000, channel.BitRate);
            Assert.Equal(5000000, HyperboxChannel.ToDto(channel).bitrate);
        }

        [Fact]
        public void HyperboxSettings_CopyHasSameHash()
        {
            var settings = new HyperboxSettings();
            settings.AvailableChannels.Add(new HyperboxChannel { Id = "ch1" });

            // The copy constructor must produce an equal object with the same hash code, channel
            // list included.
            var copy = new HyperboxSettings(settings);

            Assert.Equal(settings, copy);
            Assert.Equal(settings.GetHashCode(), copy.GetHashCode());
        }

        [Fact]
        public void HyperboxManager_SavedAndReadBack()
        {
            var manager = new HyperboxManager();
            var box = new HyperboxListing(Guid.NewGuid()) { Name = "HB 2", Description = "aft", Uri = "http://10.0.0.2:8080" };
            manager.AddListing(box);

            var read = new HyperboxManager();
            read.FromXElement(manager.ToXElement("HyperboxManagement"));

            // After reading, the manager must hold exactly one listing, equal to the one that was
            // added.
            Assert.Equal(box, Assert.Single(read.Items));
        }
    }
}
