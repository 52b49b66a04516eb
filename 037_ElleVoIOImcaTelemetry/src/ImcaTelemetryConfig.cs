/*
 * Holds the receive and transmit settings as one unit and writes them to XML as "Receive" and
 * "Transmit" child elements. It also provides a copy constructor and equality by value.
 */
using System;
using System.Xml.Linq;

namespace ElleVo.IO.ImcaTelemetry
{
    internal class ImcaTelemetryConfig : IEquatable<ImcaTelemetryConfig>
	{
		public ImcaTelemetryConfig()
		{
			ReceiveConfig = new Models.ReceiveConfig();
            TransmitConfig = new Models.TransmitConfig();
        }

		/// <summary>
		/// Each part is copied through its own model's copy constructor, so the new config does not
		/// share part instances with other.
		/// </summary>
		public ImcaTelemetryConfig(ImcaTelemetryConfig other)
		{
			ReceiveConfig = new Models.ReceiveConfig(other.ReceiveConfig);
            TransmitConfig = new Models.TransmitConfig(other.TransmitConfig);
        }

		public XElement ToXElement(XName name)
		{
			return new XElement(name,
				ReceiveConfig.ToXElement("Receive"),
                TransmitConfig.ToXElement("Transmit"));
		}

		public void FromXElement(XElement element)
		{
			if (element == null)
				return;

            // When no "Receive" element exists, receive settings are read from an "IMCA" element
            // instead, so XML that uses that name still loads.
            ReceiveConfig.FromXElement(element.Element("Receive") ?? element.Element("IMCA"));
            TransmitConfig.FromXElement(element.Element("Transmit"));
        }

		public Models.ReceiveConfig ReceiveConfig { get; set; }
		public Models.TransmitConfig TransmitConfig { get; set; }

		#region IEquatable Members

		/// <summary>
		/// Two configs are equal when both their receive parts and their transmit parts compare
		/// equal.
		/// </summary>
		public bool Equals(ImcaTelemetryConfig other)
		{
			if (other == null)
				return false;

            if (ReferenceEquals(this, other))
            {
                return true;
            }

			return ReceiveConfig.Equals(other.ReceiveConfig) &&
                   TransmitConfig.Equals(other.TransmitConfig);
        }

		#endregion
	}
}
