using System;
using System.Collections.Generic;
using System.Linq;
using ElleVo.Common;

namespace ElleVo.Maps3DX.Terrains
{
	/// <summary>
	/// Supplies terrain color map brushes, each keyed by a config Guid.
	/// </summary>
	public interface IColorMapBrushProvider
	{
        /// <summary>
        /// Supposed to return a copy of the colormap brush so that it is independent from brushes in the provider.
        /// </summary>
		ColormapBrushType GetColorMapBrush(Guid colorMapConfigId);
		string GetColorMapConfigName(Guid colorMapConfigId);
		/// <summary>
		/// The Guids accepted by the two lookup methods.
		/// </summary>
		IEnumerable<Guid> ColorMapConfigIds { get; }


	}
}
