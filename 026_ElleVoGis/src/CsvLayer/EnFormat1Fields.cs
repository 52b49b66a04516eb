/*
 * Names three fields: a date-time, an easting and a northing.
 */
namespace ElleVo.Gis.CsvLayer
{
    enum EnFormat1Fields
    {
        DateTime,
        Easting,
        Northing,
    }
}
