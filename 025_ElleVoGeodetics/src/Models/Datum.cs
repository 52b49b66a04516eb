/*
 * Holds one datum's fields as snake_case properties that mirror the epsg_datum row. A Datum is
 * built from a row, copied from another Datum, or created as a placeholder user vertical datum.
 * GetEpsgDatum builds a new row from the fields, and UpdateEpsgDatum writes them onto an existing
 * row; neither one carries epsg_area or Area. Area is never set by a constructor and is filled in
 * afterwards by internal code such as DatumFactory.
 */
using System;
using System.Globalization;
using ElleVo.EPSGModel;

namespace ElleVo.Geodetics.Models
{
    public class Datum
    {
        public enum DatumTypes
        {
            Horizontal = 0,
            Vertical
        }

        #region Constructors

        /// <summary>
        /// Only the Vertical branch assigns anything. For Horizontal, datumCode is not stored and
        /// every field keeps its default (0, null or false).
        /// </summary>
        internal Datum(DatumTypes datumType, int datumCode)
        {
            if (datumType == DatumTypes.Vertical)
            {
                datum_code = datumCode;
                datum_name = "New Datum";
                datum_type = "vertical";
                origin_description = string.Empty;
                realization_epoch = string.Empty;
                // A vertical datum has no ellipsoid or prime meridian, so both codes are null.
                ellipsoid_code = null;
                prime_meridian_code = null;
                area_of_use_code = Area.WorldCode; // Default to world
                datum_scope = "User";
                remarks = string.Empty;
                information_source = "User";
                data_source = "User";
                // DateTime.Now.Date gives today's local date at midnight.
                revision_date = DateTime.Now.Date;
                change_id = string.Empty;
                deprecated = false;
            }
        }

        /// <summary>
        /// Leaves every field at its default, for subclasses that fill the values themselves.
        /// </summary>
        protected Datum()
        {
        }

        /// <summary>
        /// Copies every column plus the epsg_area reference, but Area stays null until it is
        /// assigned separately.
        /// </summary>
        internal Datum(epsg_datum datum)
        {
            datum_code = datum.datum_code;
            datum_name = datum.datum_name;
            datum_type = datum.datum_type;
            origin_description = datum.origin_description;
            realization_epoch = datum.realization_epoch;
            ellipsoid_code = datum.ellipsoid_code;
            prime_meridian_code = datum.prime_meridian_code;
            area_of_use_code = datum.area_of_use_code;
            datum_scope = datum.datum_scope;
            remarks = datum.remarks;
            information_source = datum.information_source;
            data_source = datum.data_source;
            revision_date = datum.revision_date;
            change_id = datum.change_id;
            deprecated = datum.deprecated;
            epsg_area = datum.epsg_area;
        }

        /// <summary>
        /// Copies the same fields as the row constructor, including epsg_area. Area is not copied,
        /// so the new Datum has a null Area until it is set.
        /// </summary>
        internal Datum(Datum datum)
        {
            datum_code = datum.datum_code;
            datum_name = datum.datum_name;
            datum_type = datum.datum_type;
            origin_description = datum.origin_description;
            realization_epoch = datum.realization_epoch;
            ellipsoid_code = datum.ellipsoid_code;
            prime_meridian_code = datum.prime_meridian_code;
            area_of_use_code = datum.area_of_use_code;
            datum_scope = datum.datum_scope;
            remarks = datum.remarks;
            information_source = datum.information_source;
            data_source = datum.data_source;
            revision_date = datum.revision_date;
            change_id = datum.change_id;
            deprecated = datum.deprecated;
            epsg_area = datum.epsg_area;
        }

        #endregion

        /// <summary>
        /// Set after construction by internal code; none of the constructors populate it.
        /// </summary>
        public Area Area { get; internal set; }

        public int EpsgCode => datum_code;
        public string EpsgName => datum_name;
        public string RealizationEpoch => realization_epoch;

        /// <summary>
        /// Returns null for a null or empty epoch and for any text that is not exactly yyyy-MM-dd.
        /// For example, "1997-01-01" gives midnight of that day with Kind Utc, while "1997" gives
        /// null.
        /// </summary>
        public DateTime? RealizationEpochDate
        {
            get
            {
                if (string.IsNullOrEmpty(realization_epoch))
                {
                    return null;
                }

                var format = "yyyy-MM-dd";

                // AssumeUniversal reads the date as UTC, and AdjustToUniversal keeps the result
                // in UTC, so the stored calendar day is kept.
                if (DateTime.TryParseExact(realization_epoch, format, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal,
                        out DateTime date))
                {
                    return date;
                }
                return null;
            }
        }

        #region epsg_datum Members

        public int datum_code { get; set; }
        public string datum_name { get; set; }
        public string datum_type { get; set; }
        public string origin_description { get; set; }
        public string realization_epoch { get; set; }
        public int? ellipsoid_code { get; set; }
        public int? prime_meridian_code { get; set; }
        public int area_of_use_code { get; set; }
        public string datum_scope { get; set; }
        public string remarks { get; set; }
        public string information_source { get; set; }
        public string data_source { get; set; }
        public DateTime revision_date { get; set; }
        public string change_id { get; set; }
        public bool deprecated { get; set; }
        public epsg_area epsg_area { get; set; }

        #endregion

        /// <summary>
        /// Builds a new detached row with every column field. The epsg_area navigation value is
        /// left unset on the result.
        /// </summary>
        public epsg_datum GetEpsgDatum()
        {
            return new epsg_datum
            {
                datum_code = datum_code,
                datum_name = datum_name,
                datum_type = datum_type,
                origin_description = origin_description,
                realization_epoch = realization_epoch,
                ellipsoid_code = ellipsoid_code,
                prime_meridian_code = prime_meridian_code,
                area_of_use_code = area_of_use_code,
                datum_scope = datum_scope,
                remarks = remarks,
                information_source = information_source,
                data_source = data_source,
                revision_date = revision_date,
                change_id = change_id,
                deprecated = deprecated
            };
        }

        /// <summary>
        /// Overwrites the columns of the given row in place, except epsg_area. A null argument
        /// throws NullReferenceException.
        /// </summary>
        public void UpdateEpsgDatum(epsg_datum datum)
        {
            datum.datum_code = datum_code;
            datum.datum_name = datum_name;
            datum.datum_type = datum_type;
            datum.origin_description = origin_description;
            datum.realization_epoch = realization_epoch;
            datum.ellipsoid_code = ellipsoid_code;
            datum.prime_meridian_code = prime_meridian_code;
            datum.area_of_use_code = area_of_use_code;
            datum.datum_scope = datum_scope;
            datum.remarks = remarks;
            datum.information_source = information_source;
            datum.data_source = data_source;
            datum.revision_date = revision_date;
            datum.change_id = change_id;
            datum.deprecated = deprecated;
        }
    }
}
