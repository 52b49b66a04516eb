/*
 * Describes a service holding GuidanceCalculation items from one data source, with add and remove
 * methods and matching events.
 */
using ElleVo.Common;
using ElleVo.Common.Events;
using ElleVo.Common.Interfaces;
using ElleVo.Guidance.Calculations;
using ElleVo.NavViewCore.Observations;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;

namespace ElleVo.Guidance.Models;

/// <summary>
/// InheritedExport makes MEF export every implementing class under this contract, so implementers
/// need no attribute of their own.
/// </summary>
[InheritedExport(typeof(IGuidanceServiceEx))]
public interface IGuidanceServiceEx : IUniqueName
{
	DataSource DataSource { get; }

	void AddItem(GuidanceCalculation item);

	void RemoveItem(GuidanceCalculation item);

	ICollection<GuidanceCalculation> Items { get; }

	event EventHandler<EventArgs<GuidanceCalculation>> ItemAdded;

	event EventHandler<EventArgs<GuidanceCalculation>> ItemRemoved;
}
