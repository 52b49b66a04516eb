/*
 * Loads one EPSG area row by its code and returns it as an Area, copying every column of the
 * fetched row into a new instance before the database context is closed.
 */
using System.Linq;
using ElleVo.EPSGModel;

namespace ElleVo.Geodetics
{
    public class Area: epsg_area
    {
        /// <summary>
        /// EPSG area code that the database-free CRS constructor uses as its area of use.
        /// </summary>
        public const int WorldCode = 1262;

        public static Area Create(int code)
        {
            using (var epsgEntities = EPSGContextFactory.EpsgContext())
            {
                // First throws when no area has this code, unlike the FirstOrDefault lookup that
                // CRS creation uses.
                var area = epsgEntities.epsg_areas.First(i => i.area_code == code);
                return new Area(area);
            }
        }

        
        /// <summary>
        /// Private, so an Area can only be obtained through Create.
        /// </summary>
        private Area(epsg_area epsgArea)
        {
            area_code = epsgArea.area_code;
            area_name = epsgArea.area_name;
            area_of_use = epsgArea.area_of_use;
            area_south_bound_lat = epsgArea.area_south_bound_lat;
            area_north_bound_lat = epsgArea.area_north_bound_lat;
            area_west_bound_lon = epsgArea.area_west_bound_lon;
            area_east_bound_lon = epsgArea.area_east_bound_lon;
            area_polygon_file_ref = epsgArea.area_polygon_file_ref;
            iso_a2_code = epsgArea.iso_a2_code;
            iso_a3_code = epsgArea.iso_a3_code;
            iso_n_code = epsgArea.iso_n_code;
            remarks = epsgArea.remarks;
            information_source = epsgArea.information_source;
            data_source = epsgArea.data_source;
            revision_date = epsgArea.revision_date;
            change_id = epsgArea.change_id;
            deprecated = epsgArea.deprecated;
        }
    }
}
