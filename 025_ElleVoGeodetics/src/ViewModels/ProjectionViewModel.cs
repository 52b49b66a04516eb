/*
 * Base for projection editing pages shown with OK and Cancel buttons. A static factory picks the
 * concrete view-model from the type of the operation's method. Subclasses fill the shared
 * coordinateOperation, projection and projected2DUoM fields in their revert logic. Name and
 * Projected2DUoM notify only on real changes, and ParameterList refreshes the projection's
 * parameters from its properties each time it is read.
 */
using System.Collections.Generic;
using ElleVo.Geodetics.Conversions;
using ElleVo.Common.Units;
using ElleVo.Framework;
using ElleVo.Framework.ViewModels;

namespace ElleVo.Geodetics.ViewModels;

public abstract class ProjectionViewModel : ConfigurationPageViewModelBase
{
    public static ProjectionViewModel CreateProjectionViewModel(CoordinateOperation coordinateOperation)
    {
        if (coordinateOperation.CoordOpMethod is TransverseMercator)
        {
            return new TransverseMercatorViewModel(coordinateOperation);
        }
        if (coordinateOperation.CoordOpMethod is LambertTwoStandardParallels)
        {
            return new LambertTwoStandardParallelsViewModel(coordinateOperation);
        }
        // Methods other than Transverse Mercator and Lambert two-standard-parallels yield null.
        return null;
    }

    public MapProjection MapProjection { get { return projection; } }
    public string Name
    {
        get { return name; }
        set
        {
            if (value != name)
            {
                name = value;
                NotifyOfPropertyChange("Name");
            }
        }
    }
    private string name;

    public List<Parameter> ParameterList
    {
        // update the parameter_list on the projection so that the parameters are correctly displayed in the interface.
        get
        {
            // The list is recomputed from the projection's own properties on every read, so edits
            // still held only in the view-model, before SaveChanges, do not appear in it.
            projection.UpdateParametersFromProperties(coordinateOperation.coord_op_code);
            return projection.ParameterList;
        }
    }

    public virtual LengthUnit Projected2DUoM
    {
        get { return projected2DUoM; }
        set
        {
            if (value != projected2DUoM)
            {
                projected2DUoM = value;
                NotifyOfPropertyChange("Projected2DUoM");
            }
        }
    }

    public IEnumerable<System.Tuple<LengthUnit, string>> UnitOfMeasureHorizontalOptions => LengthUnits.LengthUnitOptions;


    #region Methods

    public override void SaveChanges()
    {
    }
    public override void RevertChanges()
    {
    }

    #endregion

    #region Variables

    protected CoordinateOperation coordinateOperation;
    protected MapProjection projection;

    protected ProjectionViewModel() : base(DialogButtons.OkCancel)
    {
    }

    protected LengthUnit projected2DUoM; // the unit of measure of the projection

    #endregion
}
