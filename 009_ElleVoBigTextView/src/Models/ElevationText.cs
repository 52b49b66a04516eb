/*
 * Shows an elevation, the matching depth and, optionally, its sigma as children of one parent. The
 * caller does not supply the depth: it is derived from the elevation with Inverse. The two
 * UpdateData overloads let callers skip the sigma value.
 */
using ElleVo.Common.Units;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Helpers;
using System;

namespace ElleVo.BigTextView.Models
{
    public class ElevationText : TextItem
    {
        private readonly TextItem<Length> elevationText;
        private readonly TextItem<Length> depthText;
        private readonly TextItem<Length> sigmaElevationText;

        public ElevationText(IUniqueName item, bool includeSigma = true) : base(item)
        {
            elevationText = new TextItem<Length>(UniqueName.CreateForNamespace(item.Id, "Elevation"), o => o.ToDisplayElevationString());
            depthText = new TextItem<Length>(UniqueName.CreateForNamespace(item.Id, "Depth"), o => o.ToDisplayElevationString());
            sigmaElevationText = new TextItem<Length>(UniqueName.CreateForNamespace(Id, "σ Elevation"), o => o.ToDisplayElevationString());

            AddItem(elevationText);
            AddItem(depthText);
            // With includeSigma false the sigma child still exists and the three-argument overload
            // still updates it, but it is never added as a child.
            if (includeSigma)
            {
                AddItem(sigmaElevationText);
            }
        }

        public TextItem<Length> ElevationTextItem => elevationText;
        public TextItem<Length> DepthText => depthText;
        public TextItem<Length> SigmaElevationText => sigmaElevationText;

        public void UpdateData(TimeSpan systemTime, Length item)
        {
            elevationText.UpdateData(systemTime, item);
            depthText.UpdateData(systemTime, item.Inverse());
        }

        public void UpdateData(TimeSpan systemTime, Length item, Length sigma)
        {
            // Reuses the two-value update, so elevation and depth are set before sigma.
            UpdateData(systemTime, item);
            sigmaElevationText.UpdateData(systemTime, sigma);
        }
    }
}
