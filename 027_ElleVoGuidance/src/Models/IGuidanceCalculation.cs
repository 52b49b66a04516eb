using System;
using System.Xml.Linq;
using ElleVo.Common.Interfaces;
using ElleVo.NavViewCore.Guidance;

namespace ElleVo.Guidance.Models;

/// <summary>
/// A guidance calculation between two guidance objects: it is loaded to start calculating,
/// cleaned up to stop, and persisted as XML.
/// </summary>
public interface IGuidanceCalculation : IUniqueName
{
	IGuidanceObject FromItem { get; }

	IGuidanceObject ToItem { get; }

	void Load();

	void Cleanup();

	XElement ToXElement(XName name);

	void FromXElement(XElement element);
}
