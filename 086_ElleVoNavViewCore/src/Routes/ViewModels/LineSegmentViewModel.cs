/*
 * Turns one LineSegment into read-only display strings for a property grid. The constructor reads
 * the segment once and formats the start point, end point and grid measurements, and nothing
 * changes them afterwards. Each endpoint is shown three ways: as projected easting and northing,
 * as latitude and longitude converted from those projected coordinates, and as a station. The
 * Category, DisplayName and PropertyOrder attributes group the strings under From, To and Grid
 * headings in the Xceed property grid.
 */
using ElleVo.Common.Units;
using ElleVo.Common.Coordinates;
using ElleVo.Geodetics;
using ElleVo.Geodetics.Extensions;
using System.ComponentModel;
using System.Dynamic;
using System;
using Xceed.Wpf.Toolkit.PropertyGrid.Attributes;

namespace ElleVo.NavViewCore.Routes.ViewModels
{
	// This is the 2D definition of Distance			
	public class LineSegmentViewModel
	{
        public LineSegmentViewModel(LineSegment segment)
        {
            // A null segment fails here, before any property has been filled, rather than partway
            // through the conversions below.
            if (segment is null) { throw new ArgumentNullException(); }
            // True when the working geodesy setting is metric. In that case the two station lines
            // below convert the stored station to metres before formatting; otherwise the stored
            // length goes to Station.Format unchanged.
            bool working = Geodesy.Instance.Working.IsMetric;

            FromName = segment.StartLabel;
            FromEasting = segment.Start.Easting.ToProjected2DString();
            FromNorthing = segment.Start.Northing.ToProjected2DString();
            Geographic2D start = segment.Start.ToGeographic2D();
            FromLatitude = start.Lat.ToString();
            FromLongitude = start.Lon.ToString();
            FromStation = working ? Station.Format(segment.StationAtStart.ToUnitType(LengthUoMCode.Metre), -1) : Station.Format(segment.StationAtStart, -1);

            ToName = segment.EndLabel;
            ToEasting = segment.End.Easting.ToProjected2DString();
            ToNorthing = segment.End.Northing.ToProjected2DString();
            Geographic2D end = segment.End.ToGeographic2D();
            ToLatitude = end.Lat.ToString();
            ToLongitude = end.Lon.ToString();
            ToStation = working ? Station.Format(segment.StationAtEnd.ToUnitType(LengthUoMCode.Metre), -1) : Station.Format(segment.StationAtEnd, -1);

            // Distance and bearing are taken from the segment as stored and do not depend on the
            // metric check above.
            GridDistance = segment.SegmentLength.ToProjected2DString();
            GridBearing = segment.ForwardBearing.ToString("d° mm' ss.ssss");
        }

        #region Properties
        /// <summary>
        /// PropertyOrder fixes the row order inside each category, so From and To both list Name,
        /// Easting, Northing, Latitude, Longitude and Station in the same sequence.
        /// </summary>
        [Category("From"), DisplayName("Name"), PropertyOrder(1)] public string FromName { get; private set; }
        [Category("From"), DisplayName("Easting"), PropertyOrder(2)] public string FromEasting {get; private set;}
        [Category("From"), DisplayName("Northing"), PropertyOrder(3)] public string FromNorthing {get; private set;}
        [Category("From"), DisplayName("Latitude"), PropertyOrder(4)] public string FromLatitude {get; private set;}
        [Category("From"), DisplayName("Longitude"), PropertyOrder(5)] public string FromLongitude {get; private set;}
        [Category("From"), DisplayName("Station"), PropertyOrder(6)] public string FromStation {get; private set;}

        [Category("To"), DisplayName("Name"), PropertyOrder(1)] public string ToName {get; private set;}
        [Category("To"), DisplayName("Easting"), PropertyOrder(2)] public string ToEasting {get; private set;}
        [Category("To"), DisplayName("Northing"), PropertyOrder(3)] public string ToNorthing {get; private set;}
        [Category("To"), DisplayName("Latitude"), PropertyOrder(4)] public string ToLatitude {get; private set;}
        [Category("To"), DisplayName("Longitude"), PropertyOrder(5)] public string ToLongitude {get; private set;}
        [Category("To"), DisplayName("Station"), PropertyOrder(6)] public string ToStation {get; private set;}

        /// <summary>
        /// The Grid rows carry no PropertyOrder, so their order is left to the property grid's
        /// default.
        /// </summary>
        [Category("Grid"), DisplayName("Distance")]  public string GridDistance {get; private set;}
        [Category("Grid"), DisplayName("Bearing")]  public string GridBearing {get; private set;}
        #endregion

    }
}
