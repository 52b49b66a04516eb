/*
 * Two heave types, FULL at zero and ROT at one.
 */
namespace ElleVo.IO.Lodestar.Models
{
	enum RemoteHeaveType
	{
		FULL,
		ROT
	}
}
