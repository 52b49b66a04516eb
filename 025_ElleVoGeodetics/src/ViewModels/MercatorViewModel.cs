/*
 * Holds a Mercator2SP projection with origin and false-offset properties. Its save and revert
 * methods do nothing, and HasChanges always reports no changes, so this class never fills the
 * properties from the projection or writes them back.
 */
using ElleVo.Common.ViewModel;
using ElleVo.Common.Units;
using ElleVo.Geodetics.Conversions;

namespace ElleVo.Geodetics.ViewModels;

public class MercatorViewModel : ProjectionViewModel
{
    public MercatorViewModel(Mercator2SP projection)
    {
        this.projection = projection;
    }

    #region Define the Mercator projection

    public Latitude OriginLat { get; set; }
    public Longitude OriginLon { get; set; }

    public Length FalseNorthing { get; set; }

    public Length FalseEasting { get; set; }

    #endregion Define the Mercator projection

    #region Methods

    public override void SaveChanges()
    {
        return;
    }
    public override bool HasChanges()
    {
        return false;
    }

    public override void RevertChanges()
    {
    }

    #endregion
}
