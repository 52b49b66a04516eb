/*
 * Wraps each AutoCadEntity in a SpatialEntity and bulk-loads them all into an RBush tree, which is
 * exposed only through the ISpatialIndex interface.
 */
using System.Collections.Generic;
using System.Linq;
using ElleVo.Common.Cad;
using ElleVo.Common.Cad.SpatialIndex;

namespace ElleVo.NavViewCore.Visualizations
{
	public class SpatialEntities
	{
		public static SpatialEntities Create(IEnumerable<AutoCadEntity> items)
		{
			var entityTree = new RBush<SpatialEntity<AutoCadEntity>>();
			entityTree.BulkLoad(items.Select(i => new SpatialEntity<AutoCadEntity>(i)));
			return new SpatialEntities(entityTree);
		}

		/// <summary>
		/// Private, so Create is the only way to build an instance.
		/// </summary>
		private SpatialEntities(ISpatialIndex<SpatialEntity<AutoCadEntity>> entities)
		{
			this.Entities = entities;
		}

		public ISpatialIndex<SpatialEntity<AutoCadEntity>> Entities { get; }
	}
}
