/*
 * Holds the user-editable settings of a geoid height transformation and moves them to and from
 * XML. The copy constructor lets an editor work on a detached copy. Equals compares every setting,
 * so the editor can tell whether its copy differs from the calculation's own instance. The two
 * static option lists pair enum values with display labels for selection lists, and each
 * enumeration yields fresh tuples.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using ElleVo.Common.Extensions;

namespace ElleVo.Calculations.Geoid.Models
{
    internal class GeoidTransformationConfig : IEquatable<GeoidTransformationConfig>
    {
        public static IEnumerable<Tuple<InterpolationMethod, string>> InterpolationMethodOptions
        {
            get
            {
                yield return Tuple.Create(InterpolationMethod.Bilinear, "Bilinear");
                yield return Tuple.Create(InterpolationMethod.InverseDistanceWeighted, "Inverse distance weighted (IDW)");
            }
        }

        public static IEnumerable<Tuple<Conversion, string>> ConversionOptions
        {
            get
            {
                yield return Tuple.Create(Conversion.EllipsoidalToOrthometric, "Ellipsoidal to orthometric");
                yield return Tuple.Create(Conversion.OrthometricToEllipsoidal, "Orthometric to ellipsoidal");
            }
        }
        
        /// <summary>
        /// The file name starts empty, which reaches the default branch of GeoidTransformation's
        /// extension check and loads no model until a file is chosen.
        /// </summary>
        public GeoidTransformationConfig()
        {
            Name = "Vertical Transformation";
            Geographic2DDataSourceId = Guid.Empty;
            ElevationDataSourceId = Guid.Empty;
            OutputVerticalCrsCode = 0;
            GeoidModelFile = string.Empty;
            InterpolationMethod = InterpolationMethod.Bilinear;
            Conversion = Conversion.EllipsoidalToOrthometric;
        }

        /// <summary>
        /// Copies every setting; all are value types or strings, so the copy shares no mutable
        /// state with other.
        /// </summary>
        public GeoidTransformationConfig(GeoidTransformationConfig other)
        {
            Name = other.Name;
            Geographic2DDataSourceId = other.Geographic2DDataSourceId;
            ElevationDataSourceId = other.ElevationDataSourceId;
            OutputVerticalCrsCode = other.OutputVerticalCrsCode;
            GeoidModelFile = other.GeoidModelFile;
            InterpolationMethod = other.InterpolationMethod;
            Conversion = other.Conversion;
        }

        /// <summary>
        /// Each setting becomes a child element named after its property, holding its value as
        /// text; enum values are written by name.
        /// </summary>
        public XElement ToXElement(XName name)
        {
            return new XElement(name,
                new XElement(nameof(Name), Name),
                new XElement(nameof(Geographic2DDataSourceId), Geographic2DDataSourceId),
                new XElement(nameof(ElevationDataSourceId), ElevationDataSourceId),
                new XElement(nameof(OutputVerticalCrsCode), OutputVerticalCrsCode),
                new XElement(nameof(GeoidModelFile), GeoidModelFile),
                new XElement(nameof(ElevationDataSourceId), ElevationDataSourceId),
                new XElement(nameof(InterpolationMethod), InterpolationMethod),
                new XElement(nameof(Conversion), Conversion));
        }

        /// <summary>
        /// A null element changes nothing. For the ids, CRS code and file name, a missing child
        /// keeps the current value through the nullable cast and ??. Name has no fallback and
        /// becomes null when its element is missing. A Guid or int element whose text does not
        /// parse throws FormatException.
        /// </summary>
        public void FromXElement(XElement element)
        {
            if (element == null)
                return;

            Name = (string)element.Element(nameof(Name));
            Geographic2DDataSourceId = (Guid?)element.Element(nameof(Geographic2DDataSourceId)) ?? Geographic2DDataSourceId;
            ElevationDataSourceId = (Guid?)element.Element(nameof(ElevationDataSourceId)) ?? ElevationDataSourceId;
            OutputVerticalCrsCode = (int?)element.Element(nameof(OutputVerticalCrsCode)) ?? OutputVerticalCrsCode;
            GeoidModelFile = (string)element.Element(nameof(GeoidModelFile)) ?? GeoidModelFile;
            InterpolationMethod = element.GetElementValue(nameof(InterpolationMethod), InterpolationMethod);
            Conversion = element.GetElementValue(nameof(Conversion), Conversion);
        }

        public string Name { get; set; }
        
        public Guid Geographic2DDataSourceId { get; set; }

        public Guid ElevationDataSourceId { get; set; }
        
        public int OutputVerticalCrsCode { get; set; }

        public string GeoidModelFile { get; set; }

        public InterpolationMethod InterpolationMethod { get; set; }
        
        public Conversion Conversion { get; set; }

        /// <summary>
        /// A null other is unequal; strings are compared with ordinal equality. The editor uses
        /// this to detect unsaved edits.
        /// </summary>
        public bool Equals(GeoidTransformationConfig other)
        {
            if (other is null)
                return false;

            return Name == other.Name &&
                   Geographic2DDataSourceId == other.Geographic2DDataSourceId &&
                   ElevationDataSourceId == other.ElevationDataSourceId &&
                   OutputVerticalCrsCode == other.OutputVerticalCrsCode &&
                   GeoidModelFile == other.GeoidModelFile &&
                   InterpolationMethod == other.InterpolationMethod &&
                   Conversion == other.Conversion;
        }
    }
}
