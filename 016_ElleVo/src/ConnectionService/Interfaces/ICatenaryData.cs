/*
 * Read-only access to a catenary line's lengths, tensions, payout, age and dynamic-payout flag,
 * plus UpdateData, which takes no input.
 */
using ElleVo.Common.Units;

namespace ElleVo.ConnectionService.Interfaces
{
    public interface ICatenaryData
    {
		string Name { get; }
		Length LineLength { get; }
		Length GroundedLength { get; }
		Force EndATension { get; }
		Force EndBTension { get; }
		Force ObservedEndATension { get; }
		Force TensionResidual { get; }
		Length Payout { get; }
		Length PayoutCMinusO { get; }
		string Age { get; }
		bool HasDynamicPayout { get; }

		void UpdateData();
	}
}
