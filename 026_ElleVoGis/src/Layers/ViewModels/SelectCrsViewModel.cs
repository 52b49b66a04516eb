/*
 * Dialog view model for choosing a horizontal CRS from those Geodesy offers. It preselects the CRS
 * whose name is closest, by Levenshtein distance, to the first quoted name in an optional WKT
 * string. Save and revert do nothing; the choice lives only in HorizontalCrs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElleVo.Common.Extensions;
using ElleVo.Framework;
using ElleVo.Geodetics;
using ElleVo.Gis.LocalizedResources;

namespace ElleVo.Gis.Layers.ViewModels
{
    internal class SelectCrsViewModel : SaveableScreen
    {
        #region Private Member

        private readonly string wkt;

        #endregion Private Member

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="SelectCrsViewModel"/> class.
        /// </summary>
        /// <param name="wkt">The well-known text of the coordinate reference system.</param>
        public SelectCrsViewModel(string wkt = null) : base(DialogButtons.OkCancel)
        {
            DisplayName = Strings.SelectCrs;

            this.wkt = wkt;

            // The default pick is the last available CRS, or null when none exist. It stays when
            // wkt is null or holds no quoted name.
            HorizontalCrs = AvailableHorizontalCrses.LastOrDefault();
            if (wkt != null)
            {
                try
                {

                    var projectedSplit = wkt.Split('"');
                    try
                    {
                        // Example: for PROJCS["WGS 84 / UTM zone 31N",... element 1 is WGS 84 /
                        // UTM zone 31N. With no quote the index throws and the catch keeps the
                        // default.
                        var projectedName = projectedSplit[1]; // gets the text between the first two "
                        int leven = int.MaxValue;
                        foreach (var crs in AvailableHorizontalCrses)
                        {
                            var dist = Common.Extensions.StringExtensions.LevenshteinDistance(crs.CrsName, projectedName);
                            // Strict less-than keeps the first CRS among equal distances.
                            if (dist < leven)
                            {
                                leven = dist;
                                HorizontalCrs = crs;
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
                catch
                {

                }
            }
        }

        #endregion Constructors

        #region Properties

        public string WKT => wkt;

        public IHorizontalCrs HorizontalCrs { get; set; }

        public IEnumerable<IHorizontalCrs> AvailableHorizontalCrses => Geodesy.Instance.AllAvailableHorizontalCrs;

        #endregion Properties

        #region Overrides

        /// <summary>
        /// Always reports changes, whatever was selected.
        /// </summary>
        public override bool HasChanges() => true;

        public override void SaveChanges()
        {

        }

        public override void RevertChanges()
        {
        }

        #endregion Overrides
    }
}
