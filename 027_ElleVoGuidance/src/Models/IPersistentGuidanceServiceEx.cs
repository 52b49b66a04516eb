/*
 * Extends the guidance service with XML serialization and loading, a ConfigChanged event with a
 * NotifyConfigChanged method, and searches for calculations by a list of Guids.
 */
using ElleVo.Common.Interfaces;
using ElleVo.Guidance.Calculations;
using System;
using System.Collections.Generic;

namespace ElleVo.Guidance.Models;

public interface IPersistentGuidanceServiceEx : IGuidanceServiceEx, IUniqueName, IXSerializable, ILoadable
{
	event EventHandler<EventArgs> ConfigChanged;

	void NotifyConfigChanged();

	IEnumerable<GuidanceCalculation> FindExistingGuidanceCalculationsFromOrTo(IList<Guid> fromToIds);

	IEnumerable<GuidanceCalculation> FindExistingGuidanceCalculationsFrom(IList<Guid> fromToIds);
}
