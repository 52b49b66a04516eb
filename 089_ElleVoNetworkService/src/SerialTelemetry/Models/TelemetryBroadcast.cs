/*
 * Parses and encodes broadcast sentences; the payload is the text after the prefix, up to the last
 * '*' when a checksum is present or the last carriage return otherwise.
 */
using System;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.NetworkService.SerialTelemetry.Models
{
	/// <summary>
	///  $P4DT,B,
	///  $P4DT,B,Id,Value*CRC\CR\LN
	/// </summary>
	public class TelemetryBroadcast : TelemetryMessage
	{
		public const string Prefix = "$P4DT,B,";
		/// <summary>
		/// Length of the prefix above: "$P4DT,B," is 8 characters.
		/// </summary>
		const int PrefixLength = 8;

		public static TelemetryBroadcast Create( string sentence )
		{
			if (sentence.StartsWith( Prefix ))
			{
				if (NmeaSentence.HasChecksum( sentence ))
				{
					if (!NmeaSentence.IsChecksumValid( sentence ))
					{
						throw new ArgumentException( "Invalid checksum." );
					}

					// A bad checksum throws before any message is built; WireFormat keeps the full
					// sentence as received.
					return new TelemetryBroadcast( sentence.Substring( PrefixLength, sentence.LastIndexOf( '*' ) - PrefixLength ) )
					{
						WireFormat = sentence
					};
				}
				else
				{
					// If the sentence holds no '\r', LastIndexOf gives -1, the length passed to
					// Substring is negative and it throws ArgumentOutOfRangeException.
					return new TelemetryBroadcast( sentence.Substring( PrefixLength, sentence.LastIndexOf( '\r' ) - PrefixLength ) )
					{
						WireFormat = sentence
					};
				}
			}

			throw new ArgumentException( "Telegram is not a response." );
		}

		#region Constructor

		private TelemetryBroadcast( string payload )
			: base( payload ) { }

		public TelemetryBroadcast( IMessageBody messageBody )
			: base( messageBody ) { }

		#endregion

		public override string Encode()
		{
			// Gives only prefix and payload; Send adds the checksum and line ending.
			return string.Format( "{0}{1}", Prefix, MessageBody.FormatPayload() );
		}
	}
}
