/*
 * Edits a Transverse Mercator projection held by a coordinate operation. RevertChanges, called
 * from the constructor, rebuilds a TransverseMercator from the operation and copies its origin,
 * central meridian, false offsets, scale factor and unit into editable properties. SaveChanges
 * writes these back to that projection object, and the name to the operation. HasChanges compares
 * both sides value by value.
 */
using ElleVo.Common.Units;
using ElleVo.Geodetics.Conversions;

namespace ElleVo.Geodetics.ViewModels
{
    public class TransverseMercatorViewModel : ProjectionViewModel
    {
        // Constructors
        public TransverseMercatorViewModel(CoordinateOperation coordinateOperation)
        {
            DisplayName = "Transverse Mercator";
            Description = "Enter the parameters for the projection.";
            this.coordinateOperation = coordinateOperation;
            // This leaves projection holding a TransverseMercator, which the casts in HasChanges
            // and SaveChanges depend on.
            RevertChanges();
        }

        #region Definition of Transverse Mercator projection

        public Latitude OriginLat { get; set; }

        public Longitude CentralMeridian { get; set; }

        public Length FalseEasting { get; set; }

        public Length FalseNorthing { get; set; }

        public Scale ScaleFactor { get; set; }

        public override LengthUnit Projected2DUoM
        {
            get { return projected2DUoM; }
            set
            {
                // Only a real unit change converts the false easting and northing, so the offsets
                // stay equivalent in the new unit.
                if (value != projected2DUoM)
                {
                    projected2DUoM = value;
                    NotifyOfPropertyChange("Projected2DUoM");
                    // When the unit of measure for the projection is changed, the unit of measure for the projection needs to be updated.

                    // Not currently dealing with the false easting and northing being in different units.
                    // For the current time just change the unit of measure for the projection to match.
                    FalseEasting = FalseEasting.ToUnitType(projected2DUoM);
                    FalseNorthing = FalseNorthing.ToUnitType(projected2DUoM);
                    NotifyOfPropertyChange("FalseNorthing");
                    NotifyOfPropertyChange("FalseEasting");

                }
            }
        }

        #endregion Definition of Transverse Mercator projection

        #region Methods

        public override bool HasChanges()
        {
            // Reports a change if any single value differs; the unit check casts the enum to int
            // and compares it with the projection's unit code.
            return Name != coordinateOperation.coord_op_name ||
                    OriginLat != (projection as TransverseMercator).OriginLat ||
                    CentralMeridian != (projection as TransverseMercator).CentralMeridian ||
                    FalseEasting != (projection as TransverseMercator).FalseEasting ||
                    FalseNorthing != (projection as TransverseMercator).FalseNorthing ||
                    ScaleFactor != (projection as TransverseMercator).ScaleFactor ||
                    (int)projected2DUoM != projection.UoM.Code;
        }

        public override void SaveChanges()
        {
            coordinateOperation.coord_op_name = Name;
            TransverseMercator transMercProj = projection as TransverseMercator;
            transMercProj.OriginLat = OriginLat;
            transMercProj.CentralMeridian = CentralMeridian;
            transMercProj.FalseEasting = FalseEasting;
            transMercProj.FalseNorthing = FalseNorthing;
            transMercProj.ScaleFactor = ScaleFactor;
            // Maps the enum back to a unit object. This relies on LengthUnit values equalling unit
            // codes, because RevertChanges casts the code the other way.
            projection.UoM = LengthUnits.GetUnit(projected2DUoM);
        }

        public override void RevertChanges()
        {
            Name = coordinateOperation.coord_op_name;

            projection = new TransverseMercator(coordinateOperation);     // Extract the projection information from the parameters of the coordinate operation
            // Sets the field directly rather than through the Projected2DUoM setter, so the
            // lengths copied next are taken unconverted and no change notification is raised for
            // the unit.
            projected2DUoM = (LengthUnit)projection.UoM.Code;

            TransverseMercator transMercProj = projection as TransverseMercator;
            OriginLat = transMercProj.OriginLat;
            CentralMeridian = transMercProj.CentralMeridian;
            FalseNorthing = transMercProj.FalseNorthing;
            FalseEasting = transMercProj.FalseEasting;
            ScaleFactor = transMercProj.ScaleFactor;
        }

        #endregion
    }
}
