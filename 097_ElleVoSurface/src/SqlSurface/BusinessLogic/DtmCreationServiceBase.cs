/*
 * Turns traced grid outlines into SQL Server geometry, and extracts those outlines from a packed
 * grid within a time limit. CreateOutlineGeometry makes each solid figure one polygon of a
 * MultiPolygon, and AddPolygon emits each ring as one figure. CreateGrid runs the outline
 * extraction on the thread pool and races it against a delay.
 */
namespace ElleVo.Surface.SqlSurface.BusinessLogic
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Data.Entity.Spatial;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Media.Media3D;
    using ElleVo.NavViewCore.DTM;
    using ElleVo.NavViewCore.DTM.GridTracing;
    using Microsoft.SqlServer.Types;


    /// <summary>Provide a base class for DtmCreation operations.</summary>
    public class DtmCreationServiceBase
    {
        /// <summary>Initializes a new instance of the DtmCreationServiceBase class.</summary>
        public DtmCreationServiceBase()
        {
        }


        /// <summary>Creates the outline geometry.</summary>
        /// <param name="figures">The figures.</param>
        /// <returns>A SqlGeometry.</returns>
        protected internal static SqlGeometry CreateOutlineGeometry(IEnumerable<SolidFigure> figures)
        {
            var builder = new SqlGeometryBuilder();
            // SRID 0 gives the geometry no spatial reference system, so its coordinates are plain
            // planar values.
            builder.SetSrid(0);
            builder.BeginGeometry(OpenGisGeometryType.MultiPolygon);

            foreach (var f in figures)
            {
                builder.BeginGeometry(OpenGisGeometryType.Polygon);
                // The exterior ring goes first because the builder treats the first figure of a
                // polygon as its outer boundary and each later figure as a hole.
                AddPolygon(builder, f.ExteriorRing);

                foreach (var r in f.InteriorRings)
                {
                    AddPolygon(builder, r);
                }

                builder.EndGeometry();
            }

            builder.EndGeometry();

            return builder.ConstructedGeometry;
        }


        /// <summary>Adds the polygon to 'list'.</summary>
        /// <param name="sqlBuilder">The builder.</param>
        /// <param name="points">The points.</param>
        protected static void AddPolygon(SqlGeometryBuilder sqlBuilder, IList<Point> points)
        {
            // An empty ring emits no figure at all, so the polygon gets one figure fewer.
            if (!points.Any())
            {
                return;
            }

            sqlBuilder.BeginFigure(points[0].X, points[0].Y);

            for (int i = 1; i < points.Count; i++)
            {
                sqlBuilder.AddLine(points[i].X, points[i].Y);
            }

            // The builder needs closed rings. For example, (0,0),(4,0),(4,3) gets a final line
            // back to (0,0), while a ring that already ends on its start point is left as it is.
            if (!points[0].Equals(points[points.Count - 1]))
            {
                sqlBuilder.AddLine(points[0].X, points[0].Y);
            }

            sqlBuilder.EndFigure();
        }


        /// <summary>
        /// Returns the extracted figures if extraction finishes within the timeout, and otherwise
        /// an empty collection. The extraction task is not cancelled and is not awaited again after
        /// the timeout.
        /// </summary>
        protected static async Task<Collection<SolidFigure>> CreateGrid(PackedGrid grid, TimeSpan timeout)
        {
            var extentsTask = Task.Run(() => GridShapeExtractor.ExtractSolidFigures(grid));
            var delayTask = Task.Delay(timeout);
            await Task.WhenAny(new List<Task> { extentsTask, delayTask });

            if (extentsTask.IsCompleted)
            {
                return extentsTask.Result;
            }
            else
            {
                return new Collection<SolidFigure>();
            }
        }

    }
}
