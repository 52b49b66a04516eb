/*
 * Elevation archive source whose display name tracks a vertical CRS chosen at call time. The name
 * lambda and CrsCode both call verticalCrsSelector on every read, so a CRS change shows up without
 * rebuilding the source.
 */
using System;
using ElleVo.Common.Helpers;
using ElleVo.Geodetics;

namespace ElleVo.NavViewCore.Observations
{
	public class ElevationDataSource: ArchiveDataSource<ElevationObservation>
	{
		private Func<IVerticalCrs> verticalCrsSelector;

		public static ElevationDataSource Create(Guid namespaceId,
								 string staticName,
								 Func<IVerticalCrs> verticalCrsSelector,
								 string displayNameSuffix = null,
								 int capacity = 5)
		{
			return new ElevationDataSource(namespaceId, staticName, verticalCrsSelector, displayNameSuffix, capacity);
		}

		/// <summary>
		/// With CRS name N, code 1234 and a null suffix, the name reads "Elevation (N-1234)",
		/// because Trim removes the space left by the empty suffix. Capacity goes to the archive
		/// base and defaults to 5.
		/// </summary>
		private ElevationDataSource(Guid namespaceId,
										string staticName,
										Func<IVerticalCrs> verticalCrsSelector,
										string displayNameSuffix = null,
										int capacity = 5):
			base(
				DynamicUniqueName.CreateForNamespace(namespaceId,
					                                 staticName,
					                                 () => $"Elevation ({verticalCrsSelector().CrsName}-{verticalCrsSelector().CrsCode}) {displayNameSuffix??string.Empty}".Trim(),
						null),
				capacity,
				null)
		{
			this.verticalCrsSelector = verticalCrsSelector;
		}

		public int CrsCode => verticalCrsSelector().CrsCode;
	}
}
