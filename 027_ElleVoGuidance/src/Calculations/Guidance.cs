/*
 * Defines bit flags marking which inputs and results of a guidance calculation are valid, and a
 * choice between vertical and horizontal terrain clearance.
 */
using ElleVo.Common;
using ElleVo.Common.Units;
using ElleVo.Geodetics;
using ElleVo.Guidance.Models;
using ElleVo.NavViewCore.Observations;
using System;
using System.Windows.Media.Media3D;

namespace ElleVo.Guidance.Calculations;

[Flags]
public enum CalculationStateFlags
{
	None = 0,
	Geographic2DValid = 1,
	ElevationValid = 2,
	AzimuthValid = 4,
	DtmElevationValid = 8,
	DtmClearanceValid = 0x10,
	/// <summary>
	/// The composite masks combine single bits: 3 is Geographic2DValid plus ElevationValid, 7 adds
	/// AzimuthValid, and 0x18 is both DTM bits.
	/// </summary>
	VerticalInputValid = 3,
	VerticalResultValid = 0x18,
	HorizontalInputValid = 7,
	HorizontalResultValid = 0x18
}
internal enum DtmClearanceDirection
{
	Vertical,
	Horizontal
}
