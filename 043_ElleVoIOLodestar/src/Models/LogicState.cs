/*
 * Three states; WaitingForConfig is zero, so a default value starts there.
 */
namespace ElleVo.IO.Lodestar.Models
{
	enum LogicState
	{
		WaitingForConfig,
		SetupNavSystemAiding,
		Operating
	}
}
