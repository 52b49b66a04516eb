/*
 * Gives cached reprojectors between a fixed source CRS, identified by its code, and the working
 * projected CRS read from Geodesy.Instance. Each getter checks that its cached reprojector still
 * matches the current source and working codes. When it does not, the getter rebuilds both
 * directions together, so a change of working CRS is picked up on the next access. If the source
 * code is not among the available horizontal CRSs, both reprojectors are null.
 */
using System.Linq;

using ElleVo.Geodetics;
using ElleVo.Gis.Core;
using IReprojector = ElleVo.Gis.Core.IReprojector;

namespace ElleVo.Gis.Tiles
{
    internal class GeodesyWorkingReprojector
    {
        private IReprojector _toTargetReprojector;
        private IReprojector _toSourceReprojector;

        public GeodesyWorkingReprojector(int sourceCrsCode)
        {
            SourceCrsId = sourceCrsCode;
        }

        public int SourceCrsId { get; }

        public IProjectedCrs TargetCrs
        {
            get
            {
                // Read on every access rather than stored, so it reflects whatever the working CRS
                // is at that moment.
                return Geodesy.Instance.Working;
            }
        }

        public int TargetCrsId
        {
            get { return TargetCrs.CrsCode; }
        }

        public IReprojector ToTargetReprojector
        {
            get
            {
                // Rebuilds when nothing is cached or the codes have changed; because
                // CreateTransformation also refreshes the reverse direction, one rebuild serves
                // both getters.
                if (_toTargetReprojector == null || _toTargetReprojector.SourceCrsId != SourceCrsId || _toTargetReprojector.TargetCrsId != TargetCrsId)
                {
                    CreateTransformation();
                }
                return _toTargetReprojector;
            }
            private set { _toTargetReprojector = value; }
        }

        public IReprojector ToSourceReprojector
        {
            get
            {
                // The reverse reprojector must go from the working CRS code back to the source
                // code.
                if (_toSourceReprojector == null || _toSourceReprojector.TargetCrsId != SourceCrsId || _toSourceReprojector.SourceCrsId != TargetCrsId)
                {
                    CreateTransformation();
                }
                return _toSourceReprojector;
            }
            private set { _toSourceReprojector = value; }
        }

        private void CreateTransformation()
        {
            // The local named targetCrs is the CRS matching SourceCrsId; the property TargetCrs is
            // the working CRS.
            var targetCrs = Geodesy.Instance.AllAvailableHorizontalCrs.FirstOrDefault(i => i.CrsCode == SourceCrsId);
            if (targetCrs != null)
            {
                ToSourceReprojector = RepojectorFactory.CreateFromWorking(TargetCrs, targetCrs);
                ToTargetReprojector = RepojectorFactory.CreateToWorking(targetCrs, TargetCrs);
            }
            else
            {
                // With both null, every later getter call repeats the lookup and returns null
                // again.
                ToSourceReprojector = null;
                ToTargetReprojector = null;
            }
        }
    }
}
