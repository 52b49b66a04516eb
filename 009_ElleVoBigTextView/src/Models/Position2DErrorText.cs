/*
 * Displays 2D position uncertainty: latitude and longitude sigmas, their XY covariance, and an
 * error ellipse group. Callers either supply a precomputed ellipse or let the three-argument
 * overload calculate one from the sigmas and covariance. Both paths end with the same four
 * children updated.
 */
using System;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Units;
using ElleVo.Common.Helpers;
using ElleVo.Common.Coordinates;

namespace ElleVo.BigTextView.Models
{
    public class Position2DErrorText : TextItem
    {
        private readonly TextItem<Length> sigmaLatText;
        private readonly TextItem<Length> sigmaLontext;
        /// <summary>
        /// Covariance is typed as an Area, a product of two lengths, and is formatted with the area
        /// display helper.
        /// </summary>
        private readonly TextItem<Area> covarianceXYText;
        private readonly ErrorEllipseText errorEllipseText;

        public Position2DErrorText(IUniqueName item) : base(item)
        {
            sigmaLatText = new TextItem<Length>(UniqueName.CreateForNamespace(item.Id, "Sigma Lat"), o => o.ToDistanceString());
            sigmaLontext = new TextItem<Length>(UniqueName.CreateForNamespace(item.Id, "Sigma Lon"), o => o.ToDistanceString());
            covarianceXYText = new TextItem<Area>(UniqueName.CreateForNamespace(item.Id, "CovarianceXY"), o => o.ToDisplayString());
            errorEllipseText = new ErrorEllipseText(UniqueName.CreateForNamespace(item.Id, "Error Ellipse"));

            AddItem(sigmaLatText);
            AddItem(sigmaLontext);
            AddItem(covarianceXYText);
            AddItem(errorEllipseText);
        }

        /// <summary>
        /// Uses the caller's ellipse as-is; it is not checked against the sigmas and covariance
        /// passed alongside.
        /// </summary>
        public void UpdateData(TimeSpan systemTime, Length sigmaLat, Length sigmaLon, Area covarianceXY, ElleVo.Common.ErrorEllipse errorEllipse)
        {
            sigmaLatText.UpdateData(systemTime, sigmaLat);
            sigmaLontext.UpdateData(systemTime, sigmaLon);
            covarianceXYText.UpdateData(systemTime, covarianceXY);
            errorEllipseText.UpdateData(systemTime, errorEllipse);
        }

        public void UpdateData(TimeSpan systemTime, Length sigmaLat, Length sigmaLon, Area covarianceXY)
        {
            sigmaLatText.UpdateData(systemTime, sigmaLat);
            sigmaLontext.UpdateData(systemTime, sigmaLon);
            covarianceXYText.UpdateData(systemTime, covarianceXY);
            // Calculate is given sigmaLon before sigmaLat, then the covariance. The ellipse is
            // derived anew on every call and not stored.
            var errorEllipse = ElleVo.Common.ErrorEllipse.Calculate(sigmaLon, sigmaLat, covarianceXY);
            errorEllipseText.UpdateData(systemTime, errorEllipse);
        }
    }
}
