/*
 * Base for the three message kinds. A message holds either a raw payload, when parsed, or an
 * IMessageBody, when built to be sent; Send turns it into ASCII bytes.
 */
using System;
using System.Text;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Time;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.NetworkService.SerialTelemetry.Models
{
	public abstract class TelemetryMessage
	{
		const string Termination = "\r\n";

		public const string ACK = "ACK";

		#region Constructor

		/// <summary>
		/// MessageBody stays null on this path, so Encode and ToString work only on messages built
		/// from an IMessageBody.
		/// </summary>
		public TelemetryMessage( string payload )
		{
			MessageBodyPayload = payload;
		}

		public TelemetryMessage( IMessageBody messageBody )
		{
			MessageBody = messageBody;
		}

		#endregion

		public TimeSpan SystemTime { get; set; }

		public string MessageBodyPayload { get; private set; }

		public IMessageBody MessageBody { get; private set; }

		public string WireFormat { get; internal set; }

		public abstract string Encode();

		public override string ToString()
		{
			return Encode();
		}

		/// <summary>
		///  This is a bit tightly coupled
		/// </summary>
		public void Send( IStreamWriter streamWriter, bool includeCrc )
		{
			string format = Encode();
			// The checksum is taken over the Encode output, giving "<encoded>*<checksum>\r\n", or
			// "<encoded>\r\n" without it; WireFormat is replaced by what is actually written.
			WireFormat = includeCrc ? string.Format( "{0}*{1}{2}", format, NmeaSentence.GetChecksum( format ), Termination )
									: string.Format( "{0}{1}", format, Termination );
			var commandBytes = Encoding.ASCII.GetBytes( WireFormat );

			streamWriter.Write( commandBytes, 0, commandBytes.Length );
			// Stamped after the write, so it records when the bytes were handed to the writer.
			SystemTime = TimeController.SystemNow;
		}
	}
}
