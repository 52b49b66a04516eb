/*
 * Three sections, GPS, SUSBL and XPOS, numbered zero to two.
 */
namespace ElleVo.IO.Lodestar.Models
{
	enum PositionAidingSection
	{
		GPS,
		SUSBL,
		XPOS
	}
}
