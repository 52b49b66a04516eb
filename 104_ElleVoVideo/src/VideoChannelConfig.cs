/*
 * Holds the settings of one video channel (name, media source, QR detection options, region of
 * interest, calibration and rotation) and lets them be built with defaults, copied, derived from
 * another channel, or saved to and loaded from XML. ToXElement and FromXElement use the same
 * element names, so a saved element read back restores the values. FromXElement keeps the object's
 * current value for most fields when an element is absent. Equality and hashing both depend on Id,
 * which is carried over from elsewhere only by the copy constructor and FromXElement.
 */
using System;
using System.Xml.Linq;
using ElleVo.Common.Extensions;
using ElleVo.Common.ViewModel;
using ElleVo.MathEx.Video;

namespace ElleVo.Video
{
    internal class VideoChannelConfig : BindableObject, IEquatable<VideoChannelConfig>
    {
        public const string DefaultName = "Channnel 1";
        public const string DefaultURL = "rtp://@192.168.5.1:5004";

        /// <summary>
        /// Builds a channel from baseConfig: it gets a fresh Id from the default constructor and a
        /// name from IncrementAlphanumeric. CaptureLocation, Calibration, the region-of-interest
        /// values and ShowRegionOfInterest are not copied, so they keep the constructor defaults. A
        /// null baseConfig yields a plain default channel.
        /// </summary>
        public static VideoChannelConfig CreateNext(VideoChannelConfig baseConfig)
        {
            var next = new VideoChannelConfig();
            if (baseConfig != null)
            {
                next.Name = baseConfig.Name.IncrementAlphanumeric();
                // A new MediaSelectionConfig is built from the base one, so later edits to either
                // channel's media settings do not reach the other.
                next.MediaConfig = new MediaSelectionConfig(baseConfig.MediaConfig);
                next.AutoReconnect = baseConfig.AutoReconnect;
                next.DetectQRCodes = baseConfig.DetectQRCodes;
                next.HighlightQRCodes = baseConfig.HighlightQRCodes;
                next.Rotation = baseConfig.Rotation;
                next.InverseQrCode = baseConfig.InverseQrCode;
                next.DownSampleForQrDetection = baseConfig.DownSampleForQrDetection;
                next.QrDownSampleHeight = baseConfig.QrDownSampleHeight;
                next.QrDownSampleWidth = baseConfig.QrDownSampleWidth;
            }
            return next;
        }

        /// <summary>
        /// Each default channel gets its own Guid. QR downsampling starts on, at 640 by 480.
        /// </summary>
        public VideoChannelConfig()
        {
            Id = Guid.NewGuid();
            Name = DefaultName;
            CaptureLocation = string.Empty;
            MediaConfig = new MediaSelectionConfig {
                Source = MediaSource.Network,
                NetworkAddress = DefaultURL
            };
            AutoReconnect = false;
            DetectQRCodes = false;
            InverseQrCode = false;
            HighlightQRCodes = false;
            Calibration = new SingleCameraCalibration();
            Rotation = 0;
            DownSampleForQrDetection = true;
            QrDownSampleHeight = 480;
            QrDownSampleWidth = 640;
        }


        /// <summary>
        /// Keeps the same Id, so the copy compares equal to other and shares its hash. MediaConfig
        /// and Calibration are rebuilt through their own copy constructors rather than shared. The
        /// region-of-interest values and ShowRegionOfInterest are not copied and stay zero and
        /// false. A null other throws NullReferenceException.
        /// </summary>
        public VideoChannelConfig(VideoChannelConfig other)
        {
            Id = other.Id;
            Name = other.Name;
            MediaConfig = new MediaSelectionConfig(other.MediaConfig);
            CaptureLocation = other.CaptureLocation;
            AutoReconnect = other.AutoReconnect;
            DetectQRCodes = other.DetectQRCodes;
            HighlightQRCodes = other.HighlightQRCodes;
            Calibration = new SingleCameraCalibration(other.Calibration);
            Rotation = other.Rotation;
            InverseQrCode = other.InverseQrCode;
            DownSampleForQrDetection = other.DownSampleForQrDetection;
            QrDownSampleHeight = other.QrDownSampleHeight;
            QrDownSampleWidth = other.QrDownSampleWidth;
        }

        public XElement ToXElement(XName name)
        {
            // Id is written as an attribute and every other value as a child element. FromXElement
            // reads the same names.
            var x = new XElement(name, new XAttribute("Id", Id));

            x.Add(new XElement("Name", Name));
            x.Add(new XElement("AutoReconnect", AutoReconnect));
            x.Add(new XElement("DetectQRCodes", DetectQRCodes));
            x.Add(new XElement("HighlightQRCodes", HighlightQRCodes));
            x.Add(new XElement("CaptureLocation", CaptureLocation));
            x.Add(MediaConfig.ToXElement("MediaConfig"));
            x.Add(new XElement("ShowRegionOfInterest", ShowRegionOfInterest));
            x.Add(Calibration.ToXElement("Calibration"));
            x.Add(new XElement("RoiX", RoiX));
            x.Add(new XElement("RoiY", RoiY));
            x.Add(new XElement("RoiW", RoiW));
            x.Add(new XElement("RoiH", RoiH));
            x.Add(new XElement("Rotation", Rotation));
            x.Add(new XElement("InverseQrCode", InverseQrCode));
            x.Add(new XElement("QrDownSampleWidth", QrDownSampleWidth));
            x.Add(new XElement("QrDownSampleHeight", QrDownSampleHeight));
            x.Add(new XElement("DownSampleForQrDetection", DownSampleForQrDetection));

            return x;
        }

        /// <summary>
        /// Call this on an existing instance. Missing elements fall back to whatever the object
        /// already holds, so on a freshly constructed object they take the constructor defaults.
        /// </summary>
        public void FromXElement(XElement element)
        {
            if (element == null)
            {
                throw new ArgumentNullException();
            }

            // The explicit XAttribute-to-Guid conversion throws if the Id attribute is absent, so
            // the input must carry it.
            Id = (Guid) element.Attribute("Id");
            Name = (string) element.Element("Name") ?? Name;
            // MediaConfig is replaced by a new instance before loading, so earlier media settings
            // are not kept as fallbacks.
            MediaConfig = new MediaSelectionConfig();
            MediaConfig.FromXElement(element.Element("MediaConfig"));
            CaptureLocation = (string) element.Element("CaptureLocation") ?? CaptureLocation;
            AutoReconnect = (bool?) element.Element("AutoReconnect") ?? AutoReconnect;
            DetectQRCodes = (bool?) element.Element("DetectQRCodes") ?? DetectQRCodes;
            HighlightQRCodes = (bool?) element.Element("HighlightQRCodes") ?? HighlightQRCodes;
            InverseQrCode = (bool?)element.Element("InverseQrCode") ?? InverseQrCode;
            // Accepts either element name, preferring DownSampleForQrDetection. If neither is
            // present, the current value stays.
            DownSampleForQrDetection = (bool?)element.Element("DownSampleForQrDetection") ?? (bool?)element.Element("DownSampleForQr") ?? DownSampleForQrDetection;
            QrDownSampleHeight = (int?)element.Element("QrDownSampleHeight") ?? QrDownSampleHeight;
            QrDownSampleWidth = (int?)element.Element("QrDownSampleWidth") ?? QrDownSampleWidth;
            // Calibration is loaded into the existing instance instead of being replaced.
            Calibration.FromXElement(element.Element("Calibration"));
            // Unlike the fields above, the region of interest resets to false and zero when its
            // elements are missing instead of keeping current values.
            ShowRegionOfInterest = (bool?) element.Element("ShowRegionOfInterest") ?? false;
            RoiX = (int?) element.Element("RoiX") ?? 0;
            RoiY = (int?) element.Element("RoiY") ?? 0;
            RoiH = (int?) element.Element("RoiH") ?? 0;
            RoiW = (int?) element.Element("RoiW") ?? 0;
            Rotation = (double?) element.Element("Rotation") ?? Rotation;
        }

        public Guid Id { get; private set; }

        private string name;
        public string Name {
            get { return name; }
            // Only Name raises a change notification. Setting any other property does not notify
            // bindings.
            set { name = value; NotifyOfPropertyChange("Name"); }
        }

        public MediaSelectionConfig MediaConfig { get; set; }

        public bool AutoReconnect { get; set; }

        public bool DetectQRCodes { get; set; }
        public bool HighlightQRCodes { get; set; }
        public bool InverseQrCode { get; set; }
        public bool DownSampleForQrDetection { get; set; }
        public int QrDownSampleHeight { get; set; }
        public int QrDownSampleWidth { get; set; }

        public string CaptureLocation { get; set; }

        public int RoiX { get; set; }
        public int RoiY { get; set; }
        public int RoiH { get; set; }
        public int RoiW { get; set; }
        public bool ShowRegionOfInterest { get; set; }


        #region Camera Calibration

        public SingleCameraCalibration Calibration { get; set; }
        public double Rotation { get; set; }
        #endregion

        public bool Equals(VideoChannelConfig other)
        {
            if (other == null) return false;
            if (ReferenceEquals(this, other)) return true;
            // Calibration, ShowRegionOfInterest and the four region-of-interest values are not
            // compared, so two configs that differ only there are equal. Rotation is compared
            // exactly as a double.
            return Id.Equals(other.Id) && string.Equals(Name, other.Name) &&
                    QrDownSampleHeight == other.QrDownSampleHeight && QrDownSampleWidth == other.QrDownSampleWidth && 
                    DownSampleForQrDetection == other.DownSampleForQrDetection &&
                    Equals(MediaConfig, other.MediaConfig) && AutoReconnect == other.AutoReconnect && 
                    DetectQRCodes == other.DetectQRCodes && HighlightQRCodes == other.HighlightQRCodes &&
                    CaptureLocation == other.CaptureLocation && InverseQrCode == other.InverseQrCode &&
                    Rotation == other.Rotation;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // The exact runtime type must match, so an instance of a derived class never equals a
            // base instance.
            if (obj.GetType() != GetType()) return false;
            return Equals((VideoChannelConfig) obj);
        }

        public override int GetHashCode()
        {
            // Hashing only Id agrees with Equals, since equal configs must share an Id.
            return Id.GetHashCode();
        }
    }
}
