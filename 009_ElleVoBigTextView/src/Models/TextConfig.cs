namespace ElleVo.BigTextView.Models
{
    using ElleVo.Common.Extensions;
    using ElleVo.Common.ViewModel;
    using System;
    using System.Windows;
    using System.Windows.Markup;
    using System.Windows.Media;
    using System.Xml.Linq;

    /// <seealso cref="ElleVo.Common.ViewModel.BindableObject" />
    public class TextConfig : BindableObject
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TextConfig"/> class.
        /// </summary>
        public TextConfig()
        {
            this.FontSize = 12;
            this.FontWeight = FontWeights.Bold;
            // Takes the colour of the application's LightColorBrush resource when one exists,
            // falling back to white.
            SolidColorBrush lightBrush = Application.Current.Resources.Contains("LightColorBrush")
                ? (SolidColorBrush)Application.Current.Resources["LightColorBrush"]
                : Brushes.White;
            if ( lightBrush != null )
            {
                // A new brush is built from the colour so that the shared resource brush is never
                // held or changed through this config.
                this.Foreground = new SolidColorBrush(lightBrush.Color);
            }
            else
            {
                this.Foreground = new SolidColorBrush(Colors.White);
            }

            this.TextAlignment = TextAlignment.Left;
            this.Margin = new Thickness(8);
            this.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Gets or sets the font size.
        /// </summary>
        /// <value>The font size.</value>
        public double FontSize { get; set; }

        /// <summary>
        /// Gets or sets the font weight.
        /// </summary>
        /// <value>The font weight.</value>
        public FontWeight FontWeight { get; set; }

        /// <summary>
        /// Gets or sets the foreground.
        /// </summary>
        /// <value>The foreground.</value>
        public SolidColorBrush Foreground { get; set; }

        /// <summary>
        /// Gets or sets the text alignment.
        /// </summary>
        /// <value>The text alignment.</value>
        public TextAlignment TextAlignment { get; set; }

        /// <summary>
        /// Gets or sets the margin.
        /// </summary>
        /// <value>The margin.</value>
        public Thickness Margin { get; set; }

        /// <summary>
        /// Gets or sets the visibility.
        /// </summary>
        /// <value>The visibility.</value>
        public Visibility Visibility { get; set; }

        /// <summary>
        /// Converts to XElement.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns>XElement.</returns>
        public virtual XElement ToXElement(XName name)
        {
            XElement xConfig = new XElement(name,
                    new XElement("FontSize", this.FontSize),
                    new XElement("FontWeight", this.FontWeight),
                    new XElement("Foreground", this.Foreground.Color.ToColorString()),
                    new XElement("TextAlignment", this.TextAlignment),
                    new XElement("Margin", this.Margin));
            // Visibility is written only when it differs from Visible, which keeps files small. On
            // read, a missing element leaves the current value unchanged.
            if ( this.Visibility != Visibility.Visible )
            {
                xConfig.Add(new XElement("Visibility", this.Visibility));
            }

            return xConfig;
        }

        /// <summary>
        /// Froms the XElement.
        /// </summary>
        /// <param name="element">The element.</param>
        public virtual void FromXElement(XElement element)
        {
            if ( element == null )
            {
                return;
            }

            // Missing elements keep the current value, so a partial XML file only overrides the
            // settings it contains.
            this.FontSize = (double?)element.Element("FontSize") ?? this.FontSize;
            var xFontSizeWeight = element.Element("FontWeight");
            if ( xFontSizeWeight != null )
            {
                try
                {
                    FontWeightConverter conv = new FontWeightConverter();
                    this.FontWeight = (FontWeight)conv.ConvertFromString(xFontSizeWeight.Value);
                }
                catch
                {
                    // An unparsable weight resets to Bold, which is the constructor default,
                    // rather than keeping the current weight.
                    this.FontWeight = FontWeights.Bold;
                }
            }

            // Goes through the current colour so that a missing or unreadable Foreground element
            // leaves the colour as it was.
            Color color = element.Element("Foreground").FromColorString(this.Foreground.Color);
            this.Foreground = new SolidColorBrush(color);
            // Unlike the other settings, no fallback is passed here, so what a missing
            // TextAlignment becomes depends on GetElementValue's default.
            this.TextAlignment = element.GetElementValue<TextAlignment>("TextAlignment");
            var xMargin = element.Element("Margin");
            if ( xMargin != null )
            {
                try
                {
                    ThicknessConverter conv = new ThicknessConverter();
                    this.Margin = (Thickness)conv.ConvertFromString(xMargin.Value);
                }
                catch
                {
                }

            }

            this.Visibility = element.GetElementValue("Visibility", this.Visibility);
            // An empty property name tells bindings that every property may have changed, since
            // several were set above without individual notifications.
            this.NotifyOfPropertyChange(string.Empty);
        }
    }
}
