/*
 * Wraps one EPSG coordinate reference system record as the shared base for horizontal CRS types.
 * The constructor stores the record and sets the three kind flags once, and the descriptive
 * properties read straight from the stored record. Subclasses supply the geographic 2D code and
 * name, coordinate building and working-transformation setup. Removal works in two steps: callers
 * first ask CanRemove, which lets Removing subscribers veto, and after removing they call
 * NotifyRemoved to tell Removed subscribers.
 */
using System;
using System.Text;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Events;
using ElleVo.EPSGModel;

namespace ElleVo.Geodetics.Models
{
    public abstract class HorizontalCrs : IHorizontalCrs
    {
        /// <summary>
        /// The EPSG record that the descriptive properties read. The constructor sets it and never
        /// leaves it null, and subclasses can see it.
        /// </summary>
        protected CoordinateReferenceSystem crs;

        protected HorizontalCrs(CoordinateReferenceSystem crs)
        {
            if (crs == null)
            {
                throw new ArgumentNullException();
            }

            this.crs = crs;
            // The kind flags are computed once from the enum kind, so later changes to the record
            // do not change them. At most one of the three can be true, and all three are false
            // for any other kind.
            IsGeocentric = crs.CoordinateReferenceSystemKind == CoordinateReferenceSystemKind.Geocentric;
            IsGeographic2D = crs.CoordinateReferenceSystemKind == CoordinateReferenceSystemKind.Geographic2D;
            IsProjcted2D = crs.CoordinateReferenceSystemKind == CoordinateReferenceSystemKind.Projected;
        }

        public CoordinateReferenceSystem CoordinateReferenceSystem => crs;

        public int CrsCode => crs.coord_ref_sys_code;

        public string CrsName => crs.coord_ref_sys_name;

        public string CrsKind => crs.coord_ref_sys_kind;

        public DateTime RevisionDate => crs.revision_date;

        public string InformationSource => crs.information_source;

        public string DataSource => crs.data_source;

        public string Summary
        {
            get
            {
                var sb = new StringBuilder();
                // Area text longer than 200 characters is cut short. A 250-character area becomes
                // its first 200 characters plus a pointer to the Area details, while an area of
                // 200 characters or fewer is used as is.
                var area = crs.epsg_area.area_of_use.Length > 200
                    ? crs.epsg_area.area_of_use.Substring(0, 200) + " (...more, see 'Area' for details)."
                    : crs.epsg_area.area_of_use;

                sb.Append(CrsName);
                sb.Append(" is a ");
                sb.Append(crs.coord_ref_sys_kind);
                sb.Append(" CRS last revised on ");
                sb.Append(crs.revision_date.Date.ToShortDateString());
                sb.Append(" and is suitable for use in ");
                sb.Append(area);
                sb.Append(" ");
                // The datum sentence and the base-CRS sentence are added only when those records
                // exist, so a CRS without them gets a shorter summary.
                if (crs.Datum != null)
                {
                    sb.Append(CrsName);
                    sb.Append(" uses the ");
                    sb.Append(crs.Datum.datum_name);
                    sb.Append(" as its datum. ");
                }

                if (crs.SourceGeogCoordRefSystem != null)
                {
                    sb.Append(CrsName);
                    sb.Append(" is based on ");
                    sb.Append(crs.SourceGeogCoordRefSystem.coord_ref_sys_kind);
                    sb.Append(" ");
                    sb.Append(crs.SourceGeogCoordRefSystem.coord_ref_sys_name);
                    sb.Append(". ");
                }

                sb.Append(CrsName);
                sb.Append(" is a CRS for ");
                sb.Append(crs.crs_scope);
                sb.Append(" It was defined by information from ");
                sb.Append(crs.data_source);
                sb.Append(".");
                return sb.ToString();
            }
        }

        public CrsDescription CrsDescription => new()
        {
            CrsName = CrsName, CrsCode = CrsCode, CrsKind = CrsKind
        };

        /// <summary>
        /// Pairs the subclass's geographic 2D code and name with this CRS's own kind.
        /// </summary>
        public CrsDescription Geog2DCrsDescription => new()
        {
            CrsName = Geog2DCrsName, CrsCode = Geog2DCrsCode, CrsKind = CrsKind
        };

        public bool IsGeocentric { get; }

        public bool IsGeographic2D { get; }

        public bool IsProjcted2D { get; }

        #region Type Specific

        public abstract int Geog2DCrsCode { get; }

        public abstract string Geog2DCrsName { get; }

        public abstract Common.Coordinates.Coordinate ToCoordinate(double x, double y, double? z);

        public abstract void SetWorkingTransformation(Transformation transform);

        #endregion

        // Handling Removing Events
        public event EventHandler<CancelEventArgs<TraceData>> Removing;

        /// <summary>
        /// Returns true when nothing is subscribed. Otherwise handlers run one at a time, in
        /// subscription order, on one shared event argument. The first handler that sets Cancel
        /// ends the loop with false, and the handlers after it are not called.
        /// </summary>
        public virtual bool CanRemove(TraceData traceData)
        {
            var removing = Removing;
            if (removing != null)
            {
                var e = new CancelEventArgs<TraceData>(traceData);
                foreach (var handler in removing.GetInvocationList())
                {
                    ((EventHandler<CancelEventArgs<TraceData>>)handler)(this, e);
                    if (e.Cancel)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        // Handling Removed Events
        public event EventHandler<EventArgs> Removed;

        /// <summary>
        /// The delegate is copied to a local first, so an unsubscribe between the null check and
        /// the call cannot leave it null. Any handler exception is swallowed, and because the
        /// multicast delegate is invoked as one call, handlers after a throwing one do not run.
        /// </summary>
        public void NotifyRemoved()
        {
            var removed = Removed;
            if (removed != null)
            {
                try
                {
                    removed(this, EventArgs.Empty);
                }
                catch
                {
                    // ignored
                }
            }
        }
    }
}
