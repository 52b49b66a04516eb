/*
 * Lists the available horizontal coordinate reference systems for selection. When given a WKT
 * string, it preselects the one whose name has the smallest Levenshtein distance to the name found
 * in the WKT. Save does nothing; callers read HorizontalCrs afterwards.
 */
using ElleVo.Common.Extensions;
using ElleVo.Common.ViewModel;
using ElleVo.Framework;
using ElleVo.Geodetics;
using System;
using System.Collections.ObjectModel;

namespace ElleVo.NavViewCore.Routes.ViewModels
{
    public class SelectCrsViewModel : WizardScreen
    {
        readonly string _wkt;

        public SelectCrsViewModel(string wkt = null)
        {
            DisplayName = "Select CRS";
            AvailableHorizontalCrses = new ObservableCollection<IHorizontalCrs>(Geodesy.Instance.AllAvailableHorizontalCrs);
            _wkt = wkt;
            if (wkt != null)
            {
                // Takes the text between the first and second double quote, so
                // PROJCS["Example",...] yields Example. A string with no quote makes the index
                // throw. The strict < keeps the earliest entry when distances tie.
                var name = wkt.Split('"')[1];
                var nearest = int.MaxValue;
                foreach (var crs in AvailableHorizontalCrses)
                {
                    var d = crs.CrsName.LevenshteinDistance(name);
                    if (d < nearest)
                    {
                        nearest = d;
                        HorizontalCrs = crs;
                    }
                }

            }
        }

        public bool HasWkt => WKT != null;
        public string WKT => _wkt;

        public IHorizontalCrs HorizontalCrs { get; set; }
        public ObservableCollection<IHorizontalCrs> AvailableHorizontalCrses { get; }

        public override void Save()
        {
        }
    }
}
