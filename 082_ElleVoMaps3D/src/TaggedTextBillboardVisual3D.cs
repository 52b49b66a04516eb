/*
 * Extends the Helix billboard text visual with a free-form tag, an optional host id and a
 * translation.
 */
using HelixToolkit.Wpf;
using System;
using System.Windows.Media.Media3D;

namespace ElleVo.Maps3D
{
	public class TaggedTextBillboardVisual3D : BillboardTextVisual3D
	{
		public object Tag
		{
			get;
			set;
		}

		public Guid? HostId
		{
			get;
			set;
		}

		public TranslateTransform3D Translation
		{
			get;
			set;
		}
	}
}
