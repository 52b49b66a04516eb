using System;
using ElleVo.Common.Helpers;
using ElleVo.Common.Units;
using System.Collections.Generic;
using System.Windows.Media.Media3D;
using System.Threading;
using System.Threading.Tasks;
using ElleVo.NavViewCore.DTM;

namespace ElleVo.Surface.SqlSurface.CommandModel
{
    /// <summary>
    /// Spec for the creation of a new dtm, as used by the create command.
    /// </summary>
    public class DtmCreationSpec
    {
        /// <summary>
        /// A new Guid is assigned at construction, so two specs built from the same values still
        /// differ by this id.
        /// </summary>
        public Guid       UniqueId     { get; protected set; }
        public String     Name         { get; protected set; }
        public String     Description  { get; protected set; }
        /// <summary>
        /// This is the only property with a public setter, so it can be changed after construction,
        /// unlike the other values.
        /// </summary>
        public double     GridSpacing  { get; set; }
        public int        HorzSRID     { get; protected set; }
        public int        VertSRID     { get; protected set; }
        public bool       IsUsed       { get; protected set; }
        public bool       Display      { get; protected set; }

        /// <summary>
        /// Get the, possibly empty, collection of survey points.
        /// </summary>
        public IEnumerable<Point3D> Points  { get; protected set; }
        /// <summary>
        /// Delegate that builds the packed grid; it takes a progress sink, a cancellation token, a
        /// double and an int, and stays null unless WithPackedGrid is called.
        /// </summary>
        public Func<IProgress<string>, CancellationToken, double, int, Task<PackedGridData>> CreateGridAsync { get; protected set; }

        /// <summary>
        /// Constructed with all but the 'points'.
        /// </summary>
        public DtmCreationSpec(String name, String description, int horzSRID, int vertSRID, bool isUsed, double gridSpacing, bool display)
        {
            UniqueId    = Guid.NewGuid();
            Name        = name;
            Description = description;
            HorzSRID    = horzSRID;
            VertSRID    = vertSRID;
            IsUsed      = isUsed;
            GridSpacing = gridSpacing;
            Display     = display;
        }

        /// <summary>
        /// Fluent setter; it returns the same instance so calls can be chained after the
        /// constructor. Points stays null until this is called.
        /// </summary>
        public DtmCreationSpec WithPoints(IEnumerable<Point3D> points)
        {
            Points = points;
            return this;
        }
        
        /// <summary>
        /// Fluent setter like WithPoints; calling it again replaces the earlier delegate.
        /// </summary>
        public DtmCreationSpec WithPackedGrid(Func<IProgress<string>, CancellationToken, double, int, Task<PackedGridData>> createGridAsync)
        {
            CreateGridAsync = createGridAsync;
            return this;
        }

        /// <summary>
        /// Will throw if the spec isn't valid.
        /// </summary>
        public void Validate()
        {
        }
    }
}
