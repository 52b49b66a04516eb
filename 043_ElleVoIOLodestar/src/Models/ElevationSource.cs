/*
 * Two elevation sources; Surface is zero, so it is the default value.
 */
namespace ElleVo.IO.Lodestar.Models
{
	enum ElevationSource
	{
		Surface,
		Subsea
	}
}
