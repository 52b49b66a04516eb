/*
 * Wraps a vertical coordinate reference system looked up by code or passed in, and exposes its
 * identity fields, its datum and a length unit taken from the first axis of its coordinate system.
 * Heights convert to and from a working system through a Transformation that callers must first
 * set with SetWorkingTransformation. The conversion runs Forward or Reverse depending on which end
 * of that transformation this system is. Removal is coordinated through a cancellable Removing
 * event checked by CanRemove and a Removed notification.
 */
using ElleVo.Common.Coordinates;
using ElleVo.Common.Events;
using ElleVo.Common.Units;
using ElleVo.Geodetics.Models;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Xml.Linq;

namespace ElleVo.Geodetics
{
    public class VerticalCrs : IVerticalCrs
    {
        #region Private Fields

        private CoordinateReferenceSystem crs;
        private Transformation workingTransformation;

        #endregion Private Fields

        #region Public Constructors

        /// <summary>
        /// All three constructors throw ArgumentNullException when no system is available, so crs
        /// and UoM are set once construction succeeds.
        /// </summary>
        public VerticalCrs(CoordinateReferenceSystem crs)
        {
            if (crs == null)
            {
                throw new ArgumentNullException();
            }
            this.CoordinateReferenceSystem = crs;
        }

        public VerticalCrs(int crsCode)
        {
            // Create yields null for a code it cannot resolve, and that case is turned into the
            // exception below.
            var crs = Geodetics.CoordinateReferenceSystem.Create(crsCode);
            if (crs == null)
            {
                throw new ArgumentNullException();
            }
            this.CoordinateReferenceSystem = crs;
        }

        internal VerticalCrs(XElement element)
        {
            // The explicit int cast of the "Code" attribute throws if the attribute is absent and
            // a FormatException if its text is not an integer.
            var crs = Geodetics.CoordinateReferenceSystem.Create((int)element.Attribute("Code"));
            if (crs == null)
            {
                throw new ArgumentNullException();
            }
            this.CoordinateReferenceSystem = crs;
        }

        #endregion Public Constructors

        #region Public Properties

        /// <summary>
        /// The underlying crs object
        /// </summary>
        public CoordinateReferenceSystem CoordinateReferenceSystem
        {
            get { return crs; }
            // Setting the system also sets UoM, so the unit always follows the current system.
            private set
            {
                crs = value;

                // The unit code of the first axis is cast to the length unit enumeration and
                // mapped to a Unit.
                var uom = (LengthUoMCode)value.CoordinateSystem.CoordAxisList.First().UomCode;
                UoM = LengthUnits.ToUnit(uom);
            }
        }

        /// <summary>
        /// The code of the underlying crs object
        /// </summary>
        public int CrsCode { get { return crs.coord_ref_sys_code; } }

        public string CrsName { get { return crs.coord_ref_sys_name; } }

        public string CrsKind { get { return crs.coord_ref_sys_kind; } }

        public DateTime RevisionDate { get { return crs.revision_date; } }

        public string DataSource { get { return crs.data_source; } }

        public string InformationSource { get { return crs.information_source; } }

        public VerticalDatum VerticalDatum
        {
            get
            {
                return crs.Datum as VerticalDatum;
            }
        }

        public CrsDescription CrsDescription => new CrsDescription()
        { CrsName = this.CrsName, CrsCode = this.CrsCode, CrsKind = this.CrsKind };

        public Unit UoM { get; private set; }

        #endregion Public Properties

        /// <summary>
        /// Built when the type initialises, so a failure to resolve this code would surface as a
        /// type initialisation error.
        /// </summary>
        public static VerticalCrs Default = new VerticalCrs(GeodeticConstants.MslMetersCode);

        #region Public Methods

        /// <summary>
        /// Forward is used when this system is the transformation's source, and Reverse otherwise.
        /// The "as" cast yields null if the result is not a Vertical1D.
        /// </summary>
        public Vertical1D ToWorking(Vertical1D vertical1D)
        {
            if (workingTransformation.Source.CrsCode == CrsCode)
                return workingTransformation.Forward(vertical1D) as Vertical1D;
            else return workingTransformation.Reverse(vertical1D) as Vertical1D;
        }

        /// <summary>
        /// This mirrors ToWorking, going Forward when this system is the target, because the value
        /// is then moving from the working system into this one.
        /// </summary>
        public Vertical1D FromWorking(Vertical1D vertical1D)
        {
            if (workingTransformation.Target.CrsCode == CrsCode)
                return workingTransformation.Forward(vertical1D) as Vertical1D;
            else return workingTransformation.Reverse(vertical1D) as Vertical1D;
        }

        /// <summary>
        /// The number is taken to be in this system's own axis unit.
        /// </summary>
        public Length ToVerticalLength(double value)
        {
            return Length.FromUnit(value, UoM);
        }

        public event EventHandler<CancelEventArgs<TraceData>> Removing;

        /// <summary>
        /// Handlers run one at a time in subscription order, and the first one that sets Cancel
        /// stops the loop and vetoes removal. With no subscribers, removal is allowed.
        /// </summary>
        public virtual bool CanRemove(TraceData traceData)
        {
            var handler = Removing;
            if (handler != null)
            {
                var args = new CancelEventArgs<TraceData>(traceData);
                foreach (EventHandler<CancelEventArgs<TraceData>> theHandler in handler.GetInvocationList())
                {
                    theHandler.Invoke(this, args);
                    if (args.Cancel) return false;
                }
            }
            return true;
        }

        public event EventHandler<EventArgs> Removed;

        /// <summary>
        /// Exceptions from handlers are swallowed, so the caller never fails here, but a throwing
        /// handler stops the invocation of any handlers after it.
        /// </summary>
        public void NotifyRemoved()
        {
            var handler = Removed;
            if (handler != null)
            {
                try
                {
                    handler.Invoke(this, EventArgs.Empty);
                }
                catch { }
            }
        }

        public Transformation WorkingTransformation
        {
            get { return workingTransformation; }
        }

        /// <summary>
        /// The change is logged through Trace and reads transform.Description, so a null transform
        /// throws here after it has been stored.
        /// </summary>
        public void SetWorkingTransformation(Transformation transform)
        {
            this.workingTransformation = transform;

            Trace.WriteLine($"Set CRS {this.CrsCode}({this.CrsName}) transformation to {transform.Description}");
        }
        #endregion Public Methods
    }
}
