/*
 * Holds how a frame is drawn: the file names of a 2D outline and a 3D model, a colour, and whether
 * its reference points are shown. It also saves and loads these through XML and compares them by
 * value. FrameConfig owns one instance, writes it under a Graphics element and reads it back
 * through FromXElement.
 */
using System;
using System.Windows.Media;
using System.Xml.Linq;
using ElleVo.Common.Extensions;
using ElleVo.Common.Interfaces;

namespace ElleVo.ConnectionService.ArticulatedFrameConnection.Models {
    class FrameGraphicsConfig : IEquatable<FrameGraphicsConfig> {
        /// <summary>
        /// Starts from the defaults, so a null element gives a yellow frame with empty file names
        /// and hidden reference points.
        /// </summary>
        public static FrameGraphicsConfig Create(XElement element) {
            FrameGraphicsConfig config = new FrameGraphicsConfig();
            config.FromXElement(element);

            return config;
        }

        public FrameGraphicsConfig() {
            Outline2DFileName = string.Empty;
            Color = Colors.Yellow;
            ShowReferencePoints = false;
            Model3DFileName = string.Empty;
        }

        public FrameGraphicsConfig(FrameGraphicsConfig other) {
            Outline2DFileName = other.Outline2DFileName;
            Color = other.Color;
            Model3DFileName = other.Model3DFileName;
            ShowReferencePoints = other.ShowReferencePoints;
        }

        public string Outline2DFileName { get; set; }

        public Color Color { get; set; }

        public bool ShowReferencePoints { get; set; }

        public string Model3DFileName { get; set; }

        public XElement ToXElement(XName name) {
            return new XElement(name,
                                new XElement(nameof(Outline2DFileName), Outline2DFileName),
                                new XElement(nameof(Color), Color.ToColorString()),
                                new XElement(nameof(Model3DFileName), Model3DFileName),
                                new XElement(nameof(ShowReferencePoints), ShowReferencePoints)
                               );
        }

        /// <summary>
        /// Missing children keep their current values; ShowReferencePoints text that is not a valid
        /// boolean makes the nullable bool cast throw a FormatException.
        /// </summary>
        public void FromXElement(XElement element) {
            if (element == null) {
                return;
            }

            Outline2DFileName = (string) element.Element(nameof(Outline2DFileName)) ?? Outline2DFileName;
            Model3DFileName = (string) element.Element(nameof(Model3DFileName)) ?? Model3DFileName;
            ShowReferencePoints = (bool?) element.Element(nameof(ShowReferencePoints)) ?? ShowReferencePoints;
            Color = element.Element(nameof(Color)).FromColorString(Color);
        }

        /// <summary>
        /// Colours are compared with Equals, and file names by ordinal string equality.
        /// </summary>
        public bool Equals(FrameGraphicsConfig other) {
            if (other == null) {
                return false;
            }

            if (ReferenceEquals(this, other)) {
                return true;
            }

            return Outline2DFileName == other.Outline2DFileName
                   && Color.Equals(other.Color)
                   && Model3DFileName == other.Model3DFileName
                   && ShowReferencePoints == other.ShowReferencePoints;
        }
    }
}
