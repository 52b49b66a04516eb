/*
 * Exposes a line as a list of 3D nodes, with methods to replace them, to replace them given a
 * length tolerance, or to rebuild them from a callback that yields points.
 */
using ElleVo.Common.Units;
using System;
using System.Collections.Generic;
using System.Windows.Media.Media3D;

namespace ElleVo.Guidance.Models;

public interface IGuidanceLine
{
	IList<Point3D> Nodes { get; }

	void ReplaceNodes(IList<Point3D> items);

	bool ReplaceNodesIfDifferent(List<Point3D> items, Length tolerance);

	void UpdateLine(Func<IList<Point3D>> getPoints);
}
