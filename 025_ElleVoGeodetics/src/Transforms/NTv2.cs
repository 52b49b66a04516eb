/*
 * Applies an NTv2 grid-shift file to geographic 2D coordinates, loading the file named by the
 * first parameter lazily on first use. IsValid only checks that the file can be found. Init loads
 * the file once and records success, and Forward and Reverse call Init when needed. They return
 * Geographic2D.Invalid if loading failed or the grid yields no valid shift for the point.
 */
using System;
using System.Windows;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Extensions;
using ElleVo.Common.Units;
using ElleVo.EPSGModel;

namespace ElleVo.Geodetics.Transforms
{
	internal class NTv2 : CoordinateOperationMethod
	{
		private readonly string fileName;
		private bool isInitialized;
		private GridShiftFile gridShiftFile;

		public NTv2(epsg_coordoperationmethod epsgCoordOpMethod, CoordinateOperation coordOperation)
			: base(epsgCoordOpMethod, coordOperation)
		{
			coord_op_method_code = (int)EpsgMethodCode.NTv2;

			fileName = ParameterList[0].param_value_file_ref;
		}

        public override bool IsValid()
        {
            var fileInfo = AncillaryFileHelper.FindFile(fileName);
            return (fileInfo != null);
        }

		public override bool Init()
        {
            if (isInitialized)
                return true;

            if (IsValid())
            {
                var gridFileInfo = AncillaryFileHelper.FindFile(fileName);
                if (gridFileInfo != null)
                {
                    // Any load error is swallowed and leaves isInitialized false, so the next call
                    // tries to load again.
                    try
					{
						gridShiftFile = new GridShiftFile();
						gridShiftFile.LoadGridShiftFile(gridFileInfo.FullName);
                        isInitialized = true;
					}
					catch (Exception)
					{
					}
                }
			}
			return isInitialized;
		}

		public override Coordinate Forward(Coordinate value)
		{
			if (!isInitialized && !Init())
				return Geographic2D.Invalid;

			var geographic2D = value as Geographic2D;

			// The grid is queried in arc-seconds with the longitude sign flipped: −75.5° is passed
			// as 271800. The returned X shift is therefore subtracted from the longitude, while
			// the Y shift is added to the latitude.
			var gridShiftSeconds = gridShiftFile.GridShiftForward(-geographic2D.Lon.DecimalDegrees * 3600.0, geographic2D.Lat.DecimalDegrees * 3600.0);
			if (!gridShiftSeconds.IsValid())
				return Geographic2D.Invalid;

			return new Geographic2D()
			{
				Lat = Latitude.FromDegrees(geographic2D.Lat.DecimalDegrees + gridShiftSeconds.Y / 3600.0),
				Lon = Longitude.FromDegrees(geographic2D.Lon.DecimalDegrees - gridShiftSeconds.X / 3600.0)
            };
		}

		public override Coordinate Reverse(Coordinate value)
		{
			if (!isInitialized && !Init())
				return Geographic2D.Invalid;

			var geographic2D = value as Geographic2D;

			// Uses the same query convention and sign handling as Forward.
			var gridShiftSeconds = gridShiftFile.GridShiftReverse(-geographic2D.Lon.DecimalDegrees * 3600.0, geographic2D.Lat.DecimalDegrees * 3600.0);

			if (gridShiftSeconds == GridShiftFile.Invalid)
				return Geographic2D.Invalid;

			return new Geographic2D()
			{
				Lat = Latitude.FromDegrees(geographic2D.Lat.DecimalDegrees + gridShiftSeconds.Y / 3600.0),
				Lon = Longitude.FromDegrees(geographic2D.Lon.DecimalDegrees - gridShiftSeconds.X / 3600.0)
			};
		}
	}
}
