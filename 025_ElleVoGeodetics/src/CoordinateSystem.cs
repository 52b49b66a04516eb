/*
 * Loads a coordinate system and its axes from the registry database by code. The system row is
 * kept and read through properties, while each axis is copied into an immutable CoordinateAxis.
 * The axes are sorted by axis order while the database context is still open.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;

using ElleVo.EPSGModel;

namespace ElleVo.Geodetics
{
	public class CoordinateSystem
	{
		private readonly epsg_coordinatesystem epsgCoordinateSystem;

		public static CoordinateSystem Create(int code)
		{
            // The context is disposed when the using block ends, so every read that goes through
            // navigation properties has to happen inside it.
            using (var ctx = EPSGContextFactory.EpsgContext())
            {
                // First throws InvalidOperationException when no row has this code; no null is
                // returned.
                var epsg_cs = ctx.epsg_coordinatesystems.First(i => i.coord_sys_code == code);
                var cs = new CoordinateSystem(epsg_cs);
                // The ordering gives CoordAxisList the row's coord_axis_order sequence, so index 0
                // is the axis with the lowest order value.
                foreach (var axis in epsg_cs.epsg_coordinateaxes.OrderBy(a => a.coord_axis_order))
                {
                    cs.CoordAxisList.Add(new CoordinateAxis(axis));
                }

                return cs;
            }
		}

		/// <summary>
		/// Private, so instances are created only through Create, which fills the axis list after
		/// construction.
		/// </summary>
		private CoordinateSystem(epsg_coordinatesystem epsgCoordinateSystem)
		{
			this.epsgCoordinateSystem = epsgCoordinateSystem;
			CoordAxisList = new List<CoordinateAxis>();
		}

		public List<CoordinateAxis> CoordAxisList { get; private set; }

		public int CoordSysCode => epsgCoordinateSystem.coord_sys_code;
        public string CoordSysName => epsgCoordinateSystem.coord_sys_name;
		public string CoordSysType => epsgCoordinateSystem.coord_sys_type;
		public int Dimension => epsgCoordinateSystem.dimension;
		public string Remarks => epsgCoordinateSystem.remarks;
		public string InformationSource => epsgCoordinateSystem.information_source;
		public string DataSource => epsgCoordinateSystem.data_source;
		public DateTime RevisionDate => epsgCoordinateSystem.revision_date;
	}

    public class CoordinateAxis
    {
	    /// <summary>
	    /// Every value is copied while the row is in hand, including those reached through
	    /// epsg_coordinateaxisname. A null epsg_coordinateaxisname throws NullReferenceException.
	    /// EpsgUnitofMeasure keeps the related row object itself rather than copying its fields.
	    /// </summary>
	    public CoordinateAxis(epsg_coordinateaxis epsgCoordinateAxis)
	    {
		    CoordAxisCode = epsgCoordinateAxis.coord_axis_code;
			CoordSysCode = epsgCoordinateAxis.coord_sys_code;
			CoordAxisNameCode = epsgCoordinateAxis.coord_axis_name_code;
			CoordAxisOrientation = epsgCoordinateAxis.coord_axis_orientation;
			CoordAxisAbbreviation = epsgCoordinateAxis.coord_axis_abbreviation;
			UomCode = epsgCoordinateAxis.uom_code;
			CoordAxisOrder = epsgCoordinateAxis.coord_axis_order;
			CoordAxisName = epsgCoordinateAxis.epsg_coordinateaxisname.coord_axis_name;
		    Description = epsgCoordinateAxis.epsg_coordinateaxisname.description;
		    Remarks = epsgCoordinateAxis.epsg_coordinateaxisname.remarks;
		    InformationSource = epsgCoordinateAxis.epsg_coordinateaxisname.information_source;
		    DataSource = epsgCoordinateAxis.epsg_coordinateaxisname.data_source;
		    RevisionDate = epsgCoordinateAxis.epsg_coordinateaxisname.revision_date;
		    ChangeId = epsgCoordinateAxis.epsg_coordinateaxisname.change_id;
		    Deprecated = epsgCoordinateAxis.epsg_coordinateaxisname.deprecated;

		    EpsgUnitofMeasure = epsgCoordinateAxis.epsg_unitofmeasure;
		}

	    public int? CoordAxisCode { get; }
	    public int CoordSysCode { get; }
	    public int CoordAxisNameCode { get; }
	    public string CoordAxisOrientation { get; }
	    public string CoordAxisAbbreviation { get; }
	    public int UomCode { get; }
	    public short CoordAxisOrder { get; }
	    public epsg_unitofmeasure EpsgUnitofMeasure { get; }
        public string CoordAxisName { get; }
	    public string Description { get; }
	    public string Remarks { get; }
	    public string InformationSource { get; }
	    public string DataSource { get; }
	    public DateTime RevisionDate { get; }
	    public string ChangeId { get; }
	    public bool Deprecated { get; }
    }
}
