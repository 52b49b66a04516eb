/*
 * Edits a Lambert two-standard-parallels projection held by a coordinate operation. RevertChanges
 * runs from the constructor, builds a LambertTwoStandardParallels from the operation, and copies
 * its origin, parallels, central meridian, false offsets and unit into editable properties.
 * SaveChanges writes these back to that projection object, and the name to the operation.
 * HasChanges compares the two sides value by value.
 */
using ElleVo.Common.Units;
using ElleVo.Geodetics.Conversions;

namespace ElleVo.Geodetics.ViewModels;

public class LambertTwoStandardParallelsViewModel : ProjectionViewModel
{
    public LambertTwoStandardParallelsViewModel(CoordinateOperation coordinateOperation)
    {
        DisplayName = "Lambert Two Standard Parallels";
        Description = "Enter the parameters for the projection.";
        this.coordinateOperation = coordinateOperation;
        // This fills every property and the projection field; the casts in SaveChanges and
        // HasChanges rely on it having stored a LambertTwoStandardParallels.
        RevertChanges();
    }

    #region Parameters

    public Latitude OriginLat { get; set; }
    public Latitude SouthParallel { get; set; }
    public Latitude NorthParallel { get; set; }
    public Longitude CentralMeridian { get; set; }
    public Length FalseEasting { get; set; }
    public Length FalseNorthing { get; set; }

    public override LengthUnit Projected2DUoM
    {
        get { return projected2DUoM; }
        set
        {
            // Only a real unit change converts the false easting and northing, so the offsets stay
            // equivalent lengths expressed in the new unit.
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

    #endregion Parameters

    #region Methods

    public override void SaveChanges()
    {
        coordinateOperation.coord_op_name = Name;
        var projection = this.projection as LambertTwoStandardParallels;
        projection.OriginLat = OriginLat;
        projection.CentralMeridian = CentralMeridian;
        projection.SouthParallel = SouthParallel;
        projection.NorthParallel = NorthParallel;
        projection.FalseEasting = FalseEasting;
        projection.FalseNorthing = FalseNorthing;

        // Maps the enum back to a unit object. RevertChanges casts UoM.Code to LengthUnit, so this
        // round trip needs the enum's numbers to equal the unit codes.
        projection.UoM = LengthUnits.GetUnit(projected2DUoM);
    }

    public override bool HasChanges()
    {
        // Any single differing value reports a change; the unit check casts the enum to int and
        // compares it with the projection's unit code.
        return Name != coordinateOperation.coord_op_name ||
               OriginLat != (this.projection as LambertTwoStandardParallels).OriginLat ||
               CentralMeridian != (this.projection as LambertTwoStandardParallels).CentralMeridian ||
               SouthParallel != (this.projection as LambertTwoStandardParallels).SouthParallel ||
               NorthParallel != (this.projection as LambertTwoStandardParallels).NorthParallel ||
               FalseEasting != (this.projection as LambertTwoStandardParallels).FalseEasting ||
               FalseNorthing != (this.projection as LambertTwoStandardParallels).FalseNorthing ||
               (int)projected2DUoM != projection.UoM.Code;
    }

    public override void RevertChanges()
    {
        Name = coordinateOperation.coord_op_name;

        this.projection = new LambertTwoStandardParallels(coordinateOperation);
        var projection = this.projection as LambertTwoStandardParallels;
        OriginLat = projection.OriginLat;
        CentralMeridian = projection.CentralMeridian;
        SouthParallel = projection.SouthParallel;
        NorthParallel = projection.NorthParallel;
        FalseNorthing = projection.FalseNorthing;
        FalseEasting = projection.FalseEasting;
        // This goes through the Projected2DUoM setter after the lengths are copied. When the
        // previous field value differs from the projection's unit, the false easting and northing
        // are converted to that unit and notifications are raised.
        Projected2DUoM = (LengthUnit)(this.projection).UoM.Code;
    }

    #endregion
}
