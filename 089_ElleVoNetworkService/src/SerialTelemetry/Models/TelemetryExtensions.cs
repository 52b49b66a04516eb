/*
 * Maps a Guid to its ShortGuid string and back, turning Guid.Empty into an empty string and a null
 * or empty string into Guid.Empty.
 */
using ElleVo.Common.Helpers;

namespace ElleVo.NetworkService.SerialTelemetry.Models
{
	public static class TelemetryExtensions
	{
		public static string ToWireFormat( this System.Guid id )
		{
			if( id == System.Guid.Empty )
			{
				return string.Empty;
			}

			return ( new ShortGuid( id ) ).Value;
		}

		public static System.Guid GuidFromWireFormat( this string guidString )
		{
			if( string.IsNullOrEmpty( guidString ) )
			{
				return System.Guid.Empty;
			}

			return ( new ShortGuid( guidString ) ).Guid;
		}
	}
}
