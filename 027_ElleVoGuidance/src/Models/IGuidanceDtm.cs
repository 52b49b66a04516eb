using ElleVo.Common;
using ElleVo.Common.Interfaces;
using ElleVo.NavViewCore.Guidance;
using System;

namespace ElleVo.Guidance.Models;

/// <summary>
/// The terrain model as a guidance target: DTM clearance guidance measures from a point down to it.
/// </summary>
public interface IGuidanceDtm : IGuidanceObject, IUniqueName, IRemovable, IDisposable
{
}
