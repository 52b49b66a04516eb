using ElleVo.Common.Extensions;
using ElleVo.Common.Helpers;
using System.Windows.Media;

namespace ElleVo.Maps
{
    /// <summary>
    /// Represents a text annotation on the map, including its appearance and visibility.
    /// </summary>
    public class Text
    {
        #region Properties
        /// <summary>
        /// Initializes a new instance of the <see cref="Text"/> class with default settings.
        /// </summary>
        public Text()
        {
            // Set some defaults
            Typeface = new Typeface("Tahoma");
            // The font size goes through the clamping setter, so any value given is kept between 1
            // and 100.
            Foreground = Brushes.Red;
            Size = 10.0;
            IsVisible = true;
        }

        /// <summary>
        /// Gets or sets the text's typeface.
        /// </summary>
        public Typeface Typeface { get; set; }

        /// <summary>
        /// Gets or sets the text's foreground color..
        /// </summary>
        public Brush Foreground { get; set; }

        /// <summary>
        /// Backing store for <see cref="Size"/>.
        /// </summary>
        private double size;

        /// <summary>
        /// Clamped on set to between 1 and 100. Default is 10.
        /// </summary>
        public double Size
        {
            get => size;
            // The value is clamped, never rejected; for example, 0 is stored as 1 and 250 is
            // stored as 100.
            set => size = MathHelpers.Clamp(value, 1.0, 100.0);
        }

        /// <summary>
        /// Gets or sets whether the text will be rendered..
        /// </summary>
        public bool IsVisible { get; set; }
        #endregion

        /// <summary>
        /// Test if this config is valid.
        /// </summary>
        /// <returns>True if the Typeface and Foreground properties are set.</returns>
        public bool IsValid() =>
            Typeface != null &&
            Foreground != null;

        /// <summary>
        /// Update these values with the values in the supplied text configuration.
        /// </summary>
        /// <param name="config"></param>
        public void UpdateConfig(TextConfig config)
        {
            // The typeface is left unchanged because TextConfig supplies only size, colour and
            // visibility.
            Size = config.Size;
            // A new brush is created on every update; this replaces any brush the caller had
            // assigned.
            Foreground = new SolidColorBrush(config.Color);
            IsVisible = config.IsVisible;
        }
    }
}
