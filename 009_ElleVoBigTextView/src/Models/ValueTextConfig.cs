namespace ElleVo.BigTextView.Models
{
    using ElleVo.Common.Extensions;
    using System;
    using System.Windows.Media;
    using System.Xml.Linq;

    /// <seealso cref="ElleVo.BigTextView.Models.TextConfig" />
    public class ValueTextConfig : TextConfig
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ValueTextConfig"/> class.
        /// </summary>
        public ValueTextConfig()
        {
            this.IsFlashing = false;
            // By default, value text is struck through and the timeout of 30 s replaces the global
            // one.
            this.IsStrikeThrough = true;
            this.WarningForeground = new SolidColorBrush(Colors.Yellow);
            this.ErrorForeground = new SolidColorBrush(Colors.Red);
            this.OverrideGlobalTimeout = true;
            this.Timeout = TimeSpan.FromSeconds(30);
        }

        /// <summary>
        /// Gets or sets the warning foreground.
        /// </summary>
        /// <value>The warning foreground.</value>
        public SolidColorBrush WarningForeground { get; set; }

        /// <summary>
        /// Gets or sets the error foreground.
        /// </summary>
        /// <value>The error foreground.</value>
        public SolidColorBrush ErrorForeground { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is strike through.
        /// </summary>
        /// <value><c>true</c> if this instance is strike through; otherwise, <c>false</c>.</value>
        public bool IsStrikeThrough { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is flashing.
        /// </summary>
        /// <value><c>true</c> if this instance is flashing; otherwise, <c>false</c>.</value>
        public bool IsFlashing { get; set; }

        /// <summary>
        /// Gets or sets the timeout.
        /// </summary>
        /// <value>The timeout.</value>
        public TimeSpan Timeout { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [override global timeout].
        /// </summary>
        /// <value><c>true</c> if [override global timeout]; otherwise, <c>false</c>.</value>
        public bool OverrideGlobalTimeout { get; set; }

        /// <summary>
        /// Froms the XElement.
        /// </summary>
        /// <param name="element">The element.</param>
        public override void FromXElement(XElement element)
        {
            if ( element == null )
            {
                return;
            }

            base.FromXElement(element);
            // Missing elements keep the current value. WarningForeground, ErrorForeground,
            // IsStrikeThrough and IsFlashing are neither written by ToXElement nor read here, so
            // they are not carried through import and export.
            this.Timeout = (TimeSpan?)element.Element("Timeout") ?? this.Timeout;
            this.OverrideGlobalTimeout = (bool?)element.Element("OverrideGlobalTimeout") ?? this.OverrideGlobalTimeout;
        }

        /// <summary>
        /// Converts to XElement.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns>XElement.</returns>
        public override XElement ToXElement(XName name)
        {
            var xConfig = base.ToXElement(name);
            xConfig.Add(new XElement("OverrideGlobalTimeout", this.OverrideGlobalTimeout));
            xConfig.Add(new XElement("Timeout", this.Timeout));
            return xConfig;
        }
    }
}
