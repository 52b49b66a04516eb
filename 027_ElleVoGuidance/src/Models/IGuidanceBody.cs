/*
 * Describes a guidance point that also carries an attitude, given as heading, pitch and roll, and
 * a velocity split into east, north and up components.
 */
using ElleVo.Common;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Guidance;
using System;

namespace ElleVo.Guidance.Models;

public interface IGuidanceBody : IGuidancePoint, IGuidanceObject, IUniqueName, IRemovable, IDisposable
{
	Angle Heading { get; }

	Angle Pitch { get; }

	Angle Roll { get; }

	Speed VelocityEast { get; }

	Speed VelocityNorth { get; }

	Speed VelocityUp { get; }
}
