/*
 * Describes a named, removable, disposable guidance object placed by a lazily held 2D geographic
 * position and an elevation.
 */
using ElleVo.Common;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Units;
using ElleVo.Geodetics;
using ElleVo.NavViewCore.Guidance;
using System;

namespace ElleVo.Guidance.Models;

public interface IGuidancePoint : IGuidanceObject, IUniqueName, IRemovable, IDisposable
{
	LazyGeographic2D Geographic2D { get; }

	Length Elevation { get; }
}
