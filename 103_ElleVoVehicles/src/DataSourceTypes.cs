/*
 * Names two kinds of source: a data source or a calculation.
 */
#region Using Directives


#endregion

namespace ElleVo.Vehicles
{
    public enum DataSourceTypes
    {
        DataSource,

        Calculation
    }
}
