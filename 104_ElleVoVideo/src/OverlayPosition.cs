/*
 * Two small holders of settings for drawing on video frames. OverlayPosition stores a rectangle as
 * four doubles and turns it into the MF_RECT that the MFormats calls expect. TextForDisplay stores
 * font, style and alignment values as strings and joins them into one quoted attribute string.
 * Each class exposes a public EventHandler field, and TextForDisplay.UpdateEventRaiser raises its
 * handler with null sender and null args.
 */
using System;
using MFORMATSLib;

namespace ElleVo.Video
{
    public class OverlayPosition
    {
        public EventHandler UpdatePosition;
        /// <summary>
        /// The order is height, width, X, Y. For example, VideoPlayer's new OverlayPosition(100,
        /// 500, 100, 100) gives height 100, width 500 and position (100, 100).
        /// </summary>
        public OverlayPosition(double h, double w, double x, double y)
        {
            Height = h;
            Width = w;
            XPos = x;
            YPos = y;
        }

        public double Height { get; set; }
        public double Width { get; set; }
        public double XPos { get; set; }
        public double YPos { get; set; }

        public MF_RECT GetRect()
        {
            // eRectType is given the enum's zero value.
            MF_RECT configuredOverlay = new MF_RECT
            {
                dblHeight = Height,
                dblWidth = Width,
                dblPosX = XPos,
                dblPosY = YPos,
                eRectType = default(eMFRectType)
            };

            return configuredOverlay;
        }

        private void XPos_ValueChanged(object sender, EventArgs e)
        {
            UpdatePosition?.Invoke(null, null);
        }
    }

    public class TextForDisplay
    {
        public EventHandler UpdateTextOverlay;

        /// <summary>
        /// Color is left unset here, so it stays null until a caller assigns it.
        /// </summary>
        public TextForDisplay(string message)
        {
            Message = message;
            Face = "Arial";
            Weight = "1";
            Bold = "False";
            Italic = "False";
            Oblique = "False";
            VertAlign = "Center";
            HorzAlign = "Center";
            FontSize = 1.0;
        }

        public string Face { get; set; }
        public string Weight { get; set; }
        public string Message { get; set; }
        public string Color { get; set; }
        public string Bold { get; set; }
        public string Oblique { get; set; }
        public string Italic { get; set; }
        public string VertAlign { get; set; }
        public string HorzAlign { get; set; }
        public double FontSize { get; set; }

        /// <summary>
        /// With the constructor defaults this returns face='Arial' weight='1' italic='False'
        /// bold='False' oblique='False' align='Center' vert-align='Center' color=''. A null Color
        /// appends nothing. Message and FontSize are not part of the string.
        /// </summary>
        public string GetConfiguration()
        {
            var fontFlags = new System.Text.StringBuilder();
           
            fontFlags.Append("face='")
                .Append(Face)
                .Append("' weight='")
                .Append(Weight)
                .Append("' italic='")
                .Append(Italic)
                .Append("' bold='")
                .Append(Bold)
                .Append("' oblique='")
                .Append(Oblique)
                .Append("' align='")
                .Append(HorzAlign)
                .Append("' vert-align='")
                .Append(VertAlign)
                .Append("' color='")
                .Append(Color)
                .Append("'");

            return fontFlags.ToString();
        }

        public void UpdateEventRaiser()
        {
            // Subscribers receive null for both sender and args, so they cannot tell which
            // instance raised the event.
            UpdateTextOverlay?.Invoke( null, null);
        }
    }
}
