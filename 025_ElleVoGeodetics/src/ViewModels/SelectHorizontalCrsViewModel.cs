/*
 * A dialog screen that lists every available horizontal CRS. When it is given WKT text containing
 * a quote, it preselects the CRS whose name is closest by Levenshtein distance to the quoted name.
 */
using Caliburn.Micro;
using ElleVo.Common.Extensions;
using System.Collections.ObjectModel;

namespace ElleVo.Geodetics.ViewModels
{
	public class SelectHorizontalCrsViewModel : Screen
	{
		private readonly string _wkt;

		public SelectHorizontalCrsViewModel(string wkt = null)
		{
			DisplayName = "Select CRS";
			AvailableHorizontalCrses = new ObservableCollection<IHorizontalCrs>(Geodesy.Instance.AllAvailableHorizontalCrs);
			_wkt = wkt;
			if (_wkt != null && _wkt.IndexOf('"') >= 0)
			{
				// The text between the first pair of double quotes is taken as the name. Text with
				// no quote leaves nothing preselected.
				var wktName = _wkt.Split('"')[1];
				var minDist = int.MaxValue;
				foreach (var crs in AvailableHorizontalCrses)
				{
					var dist = crs.CrsName.LevenshteinDistance(wktName);
					// Strict less-than keeps the earliest CRS on a tie, and an empty list leaves
					// HorizontalCrs null.
					if (dist < minDist)
					{
						minDist = dist;
						HorizontalCrs = crs;
					}
				}
			}
		}

		public bool HasWkt => WKT != null;
		public string WKT => _wkt;

		public IHorizontalCrs HorizontalCrs { get; set; }

		public ObservableCollection<IHorizontalCrs> AvailableHorizontalCrses { get; }

		public void Ok()
		{
			// Closes the screen with a true result.
			TryClose(true);
		}	
	}
}
