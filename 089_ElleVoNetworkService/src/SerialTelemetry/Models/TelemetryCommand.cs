/*
 * Parses and encodes command sentences; a command is parsed from text with the matching prefix and
 * built for sending from an IMessageBody.
 */
using System;
using ElleVo.Common.Extensions;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Time;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.NetworkService.SerialTelemetry.Models
{
	/// <summary>
	///  $P4DT,C,TYP[,Id,Value]*CRC\CR\LN
	/// </summary>
	public class TelemetryCommand : TelemetryMessage
	{
        public const string Prefix = "$P4DT,C,";
		public const int PrefixLength = 8;

        /// <summary>
        /// Example: "$P4DT,C,ABC*12\r\n" has '*' at index 11, so the payload is the 3 characters
        /// from index 8, "ABC". A sentence with another prefix throws ArgumentException.
        /// </summary>
        public static TelemetryCommand Create( string sentence )
        {
            if (sentence.StartsWith( Prefix ))
            {
                if (NmeaSentence.HasChecksum( sentence ))
                {
                    if (!NmeaSentence.IsChecksumValid( sentence ))
                    {
                        throw new ArgumentException( "Invalid checksum." );
                    }

                    return new TelemetryCommand( sentence.Substring( PrefixLength, sentence.LastIndexOf( '*' ) - PrefixLength ) )
                    {
                        WireFormat = sentence
                    };
                }
                else
                {
                    // Without a checksum the payload keeps everything after the prefix, trailing
                    // line ending included: "$P4DT,C,PING\r\n" gives "PING\r\n".
                    return new TelemetryCommand( sentence.Substring( PrefixLength ) )
                    {
                        WireFormat = sentence
                    };
                }
            }

            throw new ArgumentException( "Telegram is not a command." );
        }

        #region Constructor

        /// <summary>
        /// Private so parsed commands come only from Create, which also sets WireFormat.
        /// </summary>
        private TelemetryCommand( string payload )
			: base( payload ) { }

		public TelemetryCommand( IMessageBody messageBody )
			: base( messageBody ) { }

		#endregion

		public override string Encode()
		{
			return string.Format( "{0}{1}", Prefix, MessageBody.FormatPayload() );
		}
	}
}
