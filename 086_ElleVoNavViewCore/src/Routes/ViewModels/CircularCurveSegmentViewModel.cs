/*
 * Turns a CircularCurveSegment into read-only display strings for a property grid, grouped under
 * PC, PT, PI, CP and Curve categories. The constructor works out every value once. Eastings,
 * northings and lengths go through ToProjected2DString. Latitude and longitude come from
 * converting each point with ToGeographic2D. Stations are formatted according to whether the
 * working geodesy is metric. The Xceed attributes set each property's group, label and position,
 * and the setters are private and only used in the constructor, so showing an edited segment means
 * building a new view model.
 */
using ElleVo.Common.Units;
using ElleVo.Geodetics;
using ElleVo.Geodetics.Extensions;
using System;
using System.ComponentModel;
using Xceed.Wpf.Toolkit.PropertyGrid.Attributes;

namespace ElleVo.NavViewCore.Routes.ViewModels
{
    public class CircularCurveSegmentViewModel
    {
        public CircularCurveSegmentViewModel(CircularCurveSegment segment)
        {
            // The check runs before any member of the segment is read; the exception is thrown
            // without a parameter name.
            if (segment == null)
            {
                throw new ArgumentNullException();
            }

            // The flag is read once here, so the PC and PT stations are always formatted under the
            // same unit choice.
            bool isMetric = Geodesy.Instance.Working.IsMetric;

            PCName = segment.StartLabel;
            PCEasting = segment.CircularCurve.PC.Easting.ToProjected2DString();
            PCNorthing = segment.CircularCurve.PC.Northing.ToProjected2DString();
            var pcGeo2D = segment.CircularCurve.PC.ToGeographic2D();
            PCLatitude = pcGeo2D.Lat.ToString();
            PCLongitude = pcGeo2D.Lon.ToString();
            // When metric, the start station is first converted to kilometres with ToUnitType
            // before Station.Format; otherwise it is passed in its own unit. PT uses the same
            // arguments.
            PCStation = isMetric ? Station.Format(segment.StationAtStart.ToUnitType(LengthUoMCode.Kilometre), -1) : Station.Format(segment.StationAtStart, -1);

            PTName = segment.EndLabel;
            PTEasting = segment.CircularCurve.PT.Easting.ToProjected2DString();
            PTNorthing = segment.CircularCurve.PT.Northing.ToProjected2DString();
            var ptGeo2D = segment.CircularCurve.PT.ToGeographic2D();
            PTLatitude = ptGeo2D.Lat.ToString();
            PTLongitude = ptGeo2D.Lon.ToString();
            PTStation = isMetric ? Station.Format(segment.StationAtEnd.ToUnitType(LengthUoMCode.Kilometre), -1) : Station.Format(segment.StationAtEnd, -1);

            // PI and CP get no station value, so their categories end at PropertyOrder 5, while PC
            // and PT run to 6.
            PIName = segment.PILabel;
            PIEasting = segment.CircularCurve.PI.Easting.ToProjected2DString();
            PINorthing = segment.CircularCurve.PI.Northing.ToProjected2DString();
            var piGeo2D = segment.CircularCurve.PI.ToGeographic2D();
            PILatitude = piGeo2D.Lat.ToString();
            PILongitude = piGeo2D.Lon.ToString();

            // CP gets a fixed literal name, while the other three names come from the segment's
            // labels.
            CPName = "CP";
            CPEasting = segment.CircularCurve.CP.Easting.ToProjected2DString();
            CPNorthing = segment.CircularCurve.CP.Northing.ToProjected2DString();
            var cpGeo2D = segment.CircularCurve.CP.ToGeographic2D();
            CPLatitude = cpGeo2D.Lat.ToString();
            CPLongitude = cpGeo2D.Lon.ToString();

            Radius = segment.CircularCurve.Radius.ToProjected2DString();
            Tangent = segment.CircularCurve.Subtangent.ToProjected2DString();
            // Unlike the lengths around it, the deflection angle is not passed through
            // ToProjected2DString; it is formatted with an explicit degrees, minutes and seconds
            // pattern string.
            Deflection = segment.CircularCurve.DeflectionAngle.ToString("d° mm' ss.ssss");
            Length = segment.CircularCurve.CurveLength.ToProjected2DString();
        }

        /// <summary>
        /// PropertyOrder starts again at 1 in each Category, so it only orders entries inside one
        /// group, e.g. Name before Easting under PC.
        /// </summary>
        [Category("PC")]
        [DisplayName("Name")]
        [PropertyOrder(1)]
        public string PCName { get; private set; }

        [Category("PC")]
        [DisplayName("Easting")]
        [PropertyOrder(2)]
        public string PCEasting { get; private set; }

        [Category("PC")]
        [DisplayName("Northing")]
        [PropertyOrder(3)]
        public string PCNorthing { get; private set; }

        [Category("PC")]
        [DisplayName("Latitude")]
        [PropertyOrder(4)]
        public string PCLatitude { get; private set; }

        [Category("PC")]
        [DisplayName("Longitude")]
        [PropertyOrder(5)]
        public string PCLongitude { get; private set; }

        [Category("PC")]
        [DisplayName("Station")]
        [PropertyOrder(6)]
        public string PCStation { get; private set; }

        [Category("PT")]
        [DisplayName("Name")]
        [PropertyOrder(1)]
        public string PTName { get; private set; }

        [Category("PT")]
        [DisplayName("Easting")]
        [PropertyOrder(2)]
        public string PTEasting { get; private set; }

        [Category("PT")]
        [DisplayName("Northing")]
        [PropertyOrder(3)]
        public string PTNorthing { get; private set; }

        [Category("PT")]
        [DisplayName("Latitude")]
        [PropertyOrder(4)]
        public string PTLatitude { get; private set; }

        [Category("PT")]
        [DisplayName("Longitude")]
        [PropertyOrder(5)]
        public string PTLongitude { get; private set; }

        [Category("PT")]
        [DisplayName("Station")]
        [PropertyOrder(6)]
        public string PTStation { get; private set; }

        [Category("PI")]
        [DisplayName("Name")]
        [PropertyOrder(1)]
        public string PIName { get; private set; }

        [Category("PI")]
        [DisplayName("Easting")]
        [PropertyOrder(2)]
        public string PIEasting { get; private set; }

        [Category("PI")]
        [DisplayName("Northing")]
        [PropertyOrder(3)]
        public string PINorthing { get; private set; }

        [Category("PI")]
        [DisplayName("Latitude")]
        [PropertyOrder(4)]
        public string PILatitude { get; private set; }

        [Category("PI")]
        [DisplayName("Longitude")]
        [PropertyOrder(5)]
        public string PILongitude { get; private set; }

        [Category("CP")]
        [DisplayName("Name")]
        [PropertyOrder(1)]
        public string CPName { get; private set; }

        [Category("CP")]
        [DisplayName("Easting")]
        [PropertyOrder(2)]
        public string CPEasting { get; private set; }

        [Category("CP")]
        [DisplayName("Northing")]
        [PropertyOrder(3)]
        public string CPNorthing { get; private set; }

        [Category("CP")]
        [DisplayName("Latitude")]
        [PropertyOrder(4)]
        public string CPLatitude { get; private set; }

        [Category("CP")]
        [DisplayName("Longitude")]
        [PropertyOrder(5)]
        public string CPLongitude { get; private set; }

        /// <summary>
        /// The Curve properties have no PropertyOrder attribute, so these attributes leave their
        /// order inside the group unset. Their labels are the short symbols R, T, Δ and L.
        /// </summary>
        [Category("Curve")]
        [DisplayName("R")]
        public string Radius { get; private set; }

        /// <summary>
        /// Although it is named Tangent, this holds the curve's Subtangent value.
        /// </summary>
        [Category("Curve")]
        [DisplayName("T")]
        public string Tangent { get; private set; }

        [Category("Curve")]
        [DisplayName("Δ")]
        public string Deflection { get; private set; }

        [Category("Curve")]
        [DisplayName("L")]
        public string Length { get; private set; }
    }
}
