using ElleVo.Common;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Extensions;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Units;
using ElleVo.LeastSquares.Charts;
using ElleVo.LeastSquares.Extensions;
using MathNet.Numerics.LinearAlgebra;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace ElleVo.LeastSquares.Models
{
    /// <summary>
    /// Class used for calculations.
    /// </summary>
    public class CalcStation : IUniqueName, IStationCoords
    {
        /// <summary>
        /// Missing sigmas become Invalid, so no coordinate observation is created for that axis.
        /// </summary>
        public CalcStation(String name, IUniqueLocation itemRefernece,
            Length x, Length y, Length z, Length? sigmaX, Length? sigmaY, Length? sigmaZ,
            Boolean calcX, Boolean calcY, Boolean calcZ)
        {
            Id = itemRefernece.Id;
            SourceObject = itemRefernece;
            Name = name;
            Description = string.Empty;
            StationObservations = new List<CalcObs>();

            OriginalX = x;
            OriginalY = y;
            OriginalZ = z;

            SigmaInputX = sigmaX.HasValue ? sigmaX.Value : ElleVo.Common.Units.Length.Invalid;
            SigmaInputY = sigmaY.HasValue ? sigmaY.Value : ElleVo.Common.Units.Length.Invalid;
            SigmaInputZ = sigmaZ.HasValue ? sigmaZ.Value : ElleVo.Common.Units.Length.Invalid;
            DeltaX = ElleVo.Common.Units.Length.Empty;
            DeltaY = ElleVo.Common.Units.Length.Empty;
            DeltaZ = ElleVo.Common.Units.Length.Empty;
            this.CalculateX = calcX;
            this.CalculateY = calcY;
            this.CalculateZ = calcZ;

            // Coordinate observations are built after the flags and sigmas are set, since
            // AddCoordinateObservations reads both.
            AddCoordinateObservations();
        }

        /// <summary>
        /// Rebuilds a station saved by ToXElement; the element names and attributes here must match
        /// those written there.
        /// </summary>
        public CalcStation(XElement element, IUniqueLocation sourceObject)
        {
            StationObservations = new List<CalcObs>();
            SourceObject = sourceObject;
            Id = (Guid)element.Element("Id");
            Name = element.GetElementValue<String>("Name");
            Description = element.GetElementValue<String>("Description");
            OriginalX = new Length(element.Element("OriginalX"));
            OriginalY = new Length(element.Element("OriginalY"));
            OriginalZ = new Length(element.Element("OriginalZ"));
            SigmaInputX = new Length(element.Element("SigmaInputX"));
            SigmaInputY = new Length(element.Element("SigmaInputY"));
            SigmaInputZ = new Length(element.Element("SigmaInputZ"));
            CalculateX = element.GetAttributeValue<Boolean>("CalculateX");
            CalculateY = element.GetAttributeValue<Boolean>("CalculateY");
            CalculateZ = element.GetAttributeValue<Boolean>("CalculateZ");
            CreateXObservation = element.GetAttributeValue<Boolean>("CreateXObservation");
            CreateYObservation = element.GetAttributeValue<Boolean>("CreateYObservation");
            CreateZObservation = element.GetAttributeValue<Boolean>("CreateZObservation");

            // Coordinate observations are not stored in the XML; they are recreated from the
            // loaded flags and sigmas.
            AddCoordinateObservations();
        }

        public XElement ToXElement(XName name)
        {
            var element = new XElement(name);
            element.Add(new XElement("Id", Id));
            element.Add(new XElement("Name", Name));

            element.Add(new XElement("Description", Description));
            element.Add(OriginalX.ToXElement("OriginalX"));
            element.Add(OriginalY.ToXElement("OriginalY"));
            element.Add(OriginalZ.ToXElement("OriginalZ"));
            element.Add(SigmaInputX.ToXElement("SigmaInputX"));
            element.Add(SigmaInputY.ToXElement("SigmaInputY"));
            element.Add(SigmaInputZ.ToXElement("SigmaInputZ"));
            element.Add(new XAttribute("CalculateX", CalculateX));
            element.Add(new XAttribute("CalculateY", CalculateY));
            element.Add(new XAttribute("CalculateZ", CalculateZ));
            element.Add(new XAttribute("CreateXObservation", CreateXObservation));
            element.Add(new XAttribute("CreateYObservation", CreateYObservation));
            element.Add(new XAttribute("CreateZObservation", CreateZObservation));
            return element;
        }

        public IUniqueLocation SourceObject { get; set; }

        public Guid Id { get; protected set; }

        /// <summary>
        /// Gets the name of the point.
        /// </summary>
        /// <value>The name of the point.</value>
        public string Name { get; protected set; }
        public string Description { get; protected set; }

        public Length OriginalX { get; set; }
        public Length OriginalY { get; set; }
        public Length OriginalZ { get; set; }
        public Length DeltaX { get; set; }
        public Length DeltaY { get; set; }
        public Length DeltaZ { get; set; }

        /// <summary>
        /// Gets the easting coordinate.
        /// </summary>
        /// <value>The easting coordinate, a quantity of distance in the <see cref="Units"/>.</value>
        public Length X
        {
            get
            {
                // Shifts are subtracted, so a positive accumulated DeltaX moves the station to a
                // smaller X.
                return OriginalX - DeltaX;
            }
        }

        /// <summary>
        /// Gets the northing coordinates.
        /// </summary>
        /// <value>The northing coordnate, a quantity of distance in the <see cref="Units"/>.</value>
        public Length Y
        {
            get
            {
                return OriginalY - DeltaY;
            }
        }

        /// <summary>
        /// Gets the height of the point.
        /// </summary>
        /// <value>The height of the point, a quantity of distance in the <see cref="Units"/>.</value>
        public Length Z
        {
            get
            {
                return OriginalZ - DeltaZ;
            }
        }

        /// <summary> 
        /// Gets the xy coordinates.
        /// </summary>
        /// <value>The xy coordinates.</value>
        public Projected2D Projected2D { get { return new Projected2D(X, Y) { }; } }

        /// <summary> 
        /// Gets the xyz coordinates.
        /// </summary>
        /// <value>The xyz coordinates.</value>
        public Projected3D Projected3D { get { return new Projected3D(Projected2D, Z) { }; } }

        /// <summary>
        /// Gets the num unknowns from this point.
        /// </summary>
        /// <value>The num unknowns from this point.</value>
        public int NumUnknownsFromThisStation
        {
            // Equals the number of solution vector entries this station needs, one per flagged
            // coordinate.
            get
            {
                int total = 0;
                if (CalculateX)
                    total++;
                if (CalculateY)
                    total++;
                if (CalculateZ)
                    total++;
                return total;
            }
        }

        /// <summary>
        /// Decimal value (e.g. m.cm in metres) of the quality ratin of the easting coordinate.
        /// </summary>
        /// <value>The std evnorthing.</value>
        public Length SigmaInputX { get; set; }

        /// <summary>
        /// Decimal value (e.g. m.cm in metres) of the quality ratin of the northing coordinate.
        /// </summary>
        /// <value>The std evnorthing.</value>
        public Length SigmaInputY { get; set; }

        /// <summary>
        /// Decimal value (e.g. m.cm in metres) of the quality ratin of the height.
        /// </summary>
        /// <value>The std evheight.</value>
        public Length SigmaInputZ { get; set; }

        /// <summary>
        /// Decimal value (e.g. m.cm in metres) of the quality ratin of the easting coordinate.
        /// </summary>
        /// <value>The std evnorthing.</value>
        public Length SigmaCalcX { get; set; }

        /// <summary>
        /// Decimal value (e.g. m.cm in metres) of the quality ratin of the northing coordinate.
        /// </summary>
        /// <value>The std evnorthing.</value>
        public Length SigmaCalcY { get; set; }

        /// <summary>
        /// Decimal value (e.g. m.cm in metres) of the quality ratin of the height.
        /// </summary>
        /// <value>The std evheight.</value>
        public Length SigmaCalcZ { get; set; }

        public Area CovarXY { get; set; }
        public Area CovarXZ { get; set; }
        public Area CovarYZ { get; set; }

        public ErrorEllipse GetErrorEllipseXY()
        {
            return ErrorEllipse.Calculate(SigmaCalcX, SigmaCalcY, CovarXY);
        }

        /// <summary>
        /// Gets or sets a value indicating whether easting coordinates need to be calculated.
        /// </summary>
        /// <value> a value indicating whether easting coordinates need to be calculated.</value>
        public bool CalculateX { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether northing coordinates need to be calculated.
        /// </summary>
        /// <value> a value indicating whether northing coordinates need to be calculated.</value>
        public bool CalculateY { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether heights need to be calculated.
        /// </summary>
        public bool CalculateZ { get; set; }

        public bool CreateXObservation { get; set; }
        public bool CreateYObservation { get; set; }
        public bool CreateZObservation { get; set; }

        /// <summary>
        /// Gets or sets the index of this point in the solution vector.
        /// </summary>
        /// <value>The i.</value>
        public int? IX { get; set; }
        /// <summary>
        /// Each index is only needed for a coordinate flagged for calculation and must be set
        /// before shifts or covariance are applied.
        /// </summary>
        public int? IY { get; set; }
        public int? IZ { get; set; }

        public List<CalcObs> StationObservations { get; set; }

        private void AddCoordinateObservations()
        {
            // A coordinate observation is added only for calculated axes with a valid sigma; fixed
            // axes need none.
            if (CalculateX)
            {
                if (SigmaInputX.IsValid)
                {
                    StationObservations.Add(new CoordinateObs(this, StationCoord.X, OriginalX, SigmaInputX));
                }
            }

            if (CalculateY)
            {
                if (SigmaInputY.IsValid)
                {
                    StationObservations.Add(new CoordinateObs(this, StationCoord.Y, OriginalY, SigmaInputY));
                }
            }

            if (CalculateZ)
            {
                if (SigmaInputZ.IsValid)
                {
                    StationObservations.Add(new CoordinateObs(this, StationCoord.Z, OriginalZ, SigmaInputZ));
                }
            }
        }

        /// <summary>
        /// Adds this iteration's solved shifts to the running totals and takes each sigma as the
        /// square root of its diagonal covariance entry.
        /// </summary>
        public async Task ApplyShifts(Vector<Double> delta, Matrix<Double> covariance)
        {

            await Task.Run(() =>
            {
                if (CalculateX)
                {
                    // The shift is accumulated, so X becomes OriginalX minus the sum of all
                    // iteration shifts.
                    DeltaX += Length.FromMetres(delta[IX.Value]);
                    SigmaCalcX = Length.FromMetres(Math.Sqrt(covariance[IX.Value, IX.Value]));
                    Console.WriteLine(String.Format("{0} {1}: Total Shift: {2} This Iteration: {3} Result: {4}", Name, "X", DeltaX, delta[IX.Value], X.ToDistanceString()));
                }

                if (CalculateY)
                {
                    DeltaY += Length.FromMetres(delta[IY.Value]);
                    SigmaCalcY = Length.FromMetres(Math.Sqrt(covariance[IY.Value, IY.Value]));
                    Console.WriteLine(String.Format("{0} {1}: Total Shift: {2} This Iteration: {3} Result: {4}", Name, "Y", DeltaY, delta[IY.Value], Y.ToDistanceString()));
                }

                if (CalculateZ)
                {
                    DeltaZ += Length.FromMetres(delta[IZ.Value]);
                    SigmaCalcZ = Length.FromMetres(Math.Sqrt(covariance[IZ.Value, IZ.Value]));
                    Console.WriteLine(String.Format("{0} {1}: Total Shift: {2} This Iteration: {3} Result: {4}", Name, "Z", DeltaZ, delta[IZ.Value], Z.ToDistanceString()));
                }
                // Covariances are stored only when both coordinates are unknowns, because
                // otherwise one index has no value.
                if (CalculateX && CalculateY)
                {
                    CovarXY = Area.FromSquareMetres(covariance[IX.Value, IY.Value]);
                }
                if (CalculateX && CalculateZ)
                {
                    CovarXZ = Area.FromSquareMetres(covariance[IX.Value, IZ.Value]);
                }
                if (CalculateY && CalculateZ)
                {
                    CovarYZ = Area.FromSquareMetres(covariance[IY.Value, IZ.Value]);
                }
            });
        }

        /// <summary>
        /// Updates only the sigmas and covariances, leaving the coordinates as they are.
        /// </summary>
        public void ApplyCovariance(Matrix<Double> covariance)
        {
            if (CalculateX)
            {
                SigmaCalcX = Length.FromMetres(Math.Sqrt(covariance[IX.Value, IX.Value]));
            }
            if (CalculateY)
            {
                SigmaCalcY = Length.FromMetres(Math.Sqrt(covariance[IY.Value, IY.Value]));
            }
            if (CalculateZ)
            {
                SigmaCalcZ = Length.FromMetres(Math.Sqrt(covariance[IZ.Value, IZ.Value]));
            }
            if (CalculateX && CalculateY)
            {
                CovarXY = Area.FromSquareMetres(covariance[IX.Value, IY.Value]);
            }
            if (CalculateX && CalculateZ)
            {
                CovarXZ = Area.FromSquareMetres(covariance[IX.Value, IZ.Value]);
            }
            if (CalculateY && CalculateZ)
            {
                CovarYZ = Area.FromSquareMetres(covariance[IY.Value, IZ.Value]);
            }
        }

        public async Task ApplyCovarianceAsync(Matrix<Double> covariance)
        {

            await Task.Run(() =>
            {
                ApplyCovariance(covariance);
            });
        }
        public override string ToString()
        {
            return string.Format("Stn:{0}\tX[{1}]:{2}+-{3}\tY[{4}]:{5}+-{6}\tZ[{7}]:{8}+-{9}",
                Name,
                CalculateX ? "calc" : "fix", X.ToDistanceString(), SigmaInputX.ToDistanceString(),
                CalculateY ? "calc" : "fix", Y.ToDistanceString(), SigmaInputY.ToDistanceString(),
                CalculateZ ? "calc" : "fix", Z.ToDistanceString(), SigmaInputZ.ToDistanceString());
        }

        /// <summary>
        /// Updates the Original Corrdinates from the source object
        /// </summary>
        public void UpdateOriginalFromSource()
        {
            // Overwrites the stored originals but keeps the accumulated deltas, so X, Y and Z move
            // by the same amount.
            this.OriginalX = new Length(SourceObject.Projected2D.Easting);
            this.OriginalY = new Length(SourceObject.Projected2D.Northing);
            this.OriginalZ = new Length(SourceObject.Elevation);
        }

        /// <summary>
        /// Determines whether this instance can update original from source.
        /// </summary>
        /// <returns><c>true</c> if this instance can update original from source; otherwise, <c>false</c>.</returns>
        public bool CanUpdateOriginalFromSource()
        {
            // Without a source object there is nothing to compare against.
            if(SourceObject == null)
            {
                return false;
            }
            // True as soon as any of the three source values differs from the stored originals.
            if (this.SourceObject.Projected2D.Easting != OriginalX || this.SourceObject.Projected2D.Northing != OriginalY || this.SourceObject.Elevation != OriginalZ)
            {
                return true;
            }
            return false;
        }
    }
}
