/*
 * Three options with Off at zero, so a default value means Off.
 */
namespace ElleVo.IO.Lodestar.Models
{
	enum VelocityAidingOption
	{
		Off,
		DVL,
		ZUPT
	}
}
