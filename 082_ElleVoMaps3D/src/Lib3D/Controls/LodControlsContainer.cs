/*
 * Gathers the level-of-detail controls among this visual's children and asks each to refresh its
 * geometry for the current camera. UpdateVisibility builds, on the dispatcher thread, each child's
 * camera position and frustum in that child's local space, then runs the updates after that call
 * returns. The typed list properties filter children and return null, not an empty list, when
 * nothing matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using HelixToolkit.Wpf;
using ElleVo.Common;
using ElleVo.Maps3D.Lib3D;
using ElleVo.Maps3D.Lib3D.Core;

namespace ElleVo.Maps3D.Lib3D.Controls
{
	public class LodControlsContainer : ModelVisual3D
	{
		public void UpdateVisibility(Point3D cameraPosition, Matrix3D cameraTransform)
		{

			Tuple<LodControlBase, Point3D, Frustum>[] children = null;

			// Ordering by a bool key puts false first, so terrain controls are updated after all
			// other controls. The inverse child transform maps the camera into local coordinates.
			this.Dispatcher.Invoke(() => (children = this.Children.OfType<LodControlBase>().
				OrderBy(c => c is TerrainControl).Select(c => new Tuple<LodControlBase, Point3D, Frustum>(c,
				c.Transform.Inverse.Transform(cameraPosition), new Frustum(c.Transform.Value * cameraTransform))).ToArray()));

			// children is assigned only inside the synchronous Invoke, so it is filled before this
			// loop runs.
			foreach (var child in children)
			{
				child.Item1.UpdateLevelOfDetail(child.Item2, child.Item3);
			}
		}
		public List<TerrainControl> TerrainControlList
		{
			get
			{
				// With no children at all, this returns null before building a list, matching the
				// empty-match result below.
				if (!Children.Any())
					return null;

				List<TerrainControl> list = new List<TerrainControl>();
				foreach(TerrainControl control in Children.OfType<TerrainControl>())
				{
					list.Add(control);
				}

				if (list.Count <= 0) 
					return null;
					
				return list;
			}
		}

		public List<ModelControl> ModelControlList
		{
            get
			{
				List<ModelControl> list = new List<ModelControl>();
				foreach (ModelControl control in Children.OfType<ModelControl>())
				{
					list.Add(control);
				}
				if (list.Count <= 0)
					return null;
				return list;
			}
		}

		public List<TubeControl> TubeControlList
		{
			get
			{
				List<TubeControl> list = new List<TubeControl>();
				foreach (TubeControl control in Children.OfType<TubeControl>())
				{
					list.Add(control);
				}
				if (list.Count <= 0)
					return null;
				return list;
			}
		}

		public List<RouteControl> RouteControlList
        {
			get
            {
				List<RouteControl> list = new List<RouteControl>();
                foreach (RouteControl control in Children.OfType<RouteControl>())
                {
					list.Add(control);
                }
                if (list.Count <= 0)
                    return null;
                return list;
            }
        }

		public List<LodControlBase> LodControlList
		{
			get
			{
				List<LodControlBase> list = new List<LodControlBase>();
				foreach (LodControlBase control in Children.OfType <LodControlBase>())
				{
					list.Add(control);
				}
				if (list.Count <= 0)
					return null;
				return list;
			}
        }
    }
}
