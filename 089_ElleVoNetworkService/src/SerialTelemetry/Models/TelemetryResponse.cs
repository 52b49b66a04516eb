/*
 * Parses and encodes response sentences. Create checks the prefix, validates a checksum if one is
 * present, and cuts the payload from after the prefix up to the checksum marker or the line
 * ending.
 */
using System;
using ElleVo.Common.Interfaces;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.NetworkService.SerialTelemetry.Models
{
	/// <summary>
	///  $P4DT,R,payload*CRC\CR\LN
	/// </summary>
	public class TelemetryResponse : TelemetryMessage
	{
		public const string Prefix = "$P4DT,R,";
        /// <summary>
        /// Length of "$P4DT,R,", which is 8 characters.
        /// </summary>
        public const int PrefixLength = 8;
        
        public static TelemetryResponse Create( string sentence )
        {
            if (sentence.StartsWith( Prefix ))
            {
                if (NmeaSentence.HasChecksum( sentence ) )
			    {
				    if ( !NmeaSentence.IsChecksumValid( sentence ) )
				    {
					    throw new ArgumentException( "Invalid checksum." );
				    }

                    // Uses the last '*', so a '*' inside the payload stays part of it.
                    return new TelemetryResponse( sentence.Substring( PrefixLength, sentence.LastIndexOf( '*' ) - PrefixLength ) )
                    {
                        WireFormat = sentence
                    };
                }
                else
                {
                    // Example without a checksum: in "$P4DT,R,ACK\r\n" the last '\r' is at index
                    // 11, so the payload is the 3 characters from index 8, "ACK".
                    return new TelemetryResponse( sentence.Substring( PrefixLength, sentence.LastIndexOf( '\r' ) - PrefixLength ) )
                    {
                        WireFormat = sentence
                    };
                }
            }

            // Raised for any sentence whose prefix does not match, including another message
            // kind's.
            throw new ArgumentException( "Telegram is not a response." );
        }

        #region Constructor

        private TelemetryResponse( string payload )
			: base( payload ) { }

		public TelemetryResponse( IMessageBody messageBody )
			: base( messageBody ) { }

		#endregion

		public override string Encode()
		{
            return string.Format( "{0}{1}", Prefix, MessageBody.FormatPayload() );
		}
	}
}
