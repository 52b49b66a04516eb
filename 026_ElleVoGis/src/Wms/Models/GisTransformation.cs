/*
 * Converts envelopes and geometries between a layer's own CRS, given by a numeric code, and the
 * working CRS held by Geodesy.Instance. Both reprojectors are built together on first use of
 * either property. They are rebuilt when the cached one no longer matches the source code. If the
 * code is not among the available horizontal CRSs, both stay null and every Transform returns its
 * input unchanged.
 */
using System.Linq;
using ElleVo.Geodetics;
using ElleVo.Gis.Core;
using NetTopologySuite.Geometries;
using IReprojector = ElleVo.Gis.Core.IReprojector;

namespace ElleVo.Gis.Wms.Models
{
    internal class GisTransformation
    {
        private readonly int _sourceCrsId;
        private readonly GeometryFactory _targetFactory;
        private IReprojector _toTargetTransformation;
        private IReprojector _toSourceTransformation;
        /// <summary>
        /// Starts at 1e-7 and is reset by CreateTransformation to 1e-7 for a geographic source CRS
        /// or 0.01 for any other.
        /// </summary>
        protected double MinReductionTolerance = 1e-7;

        public GisTransformation(int sourceCrsId)
        {
            _sourceCrsId = sourceCrsId;
            _targetFactory = GeometryFactory.Fixed;
        }

        public IReprojector ToTargetTransformation
        {
            get
            {
                // Only the source side is compared, so a change of working CRS is not noticed
                // here; a caller that needs the new working CRS has to create a new instance.
                if (_toTargetTransformation == null || _toTargetTransformation.SourceCrsId != _sourceCrsId)
                    CreateTransformation();
                return _toTargetTransformation;
            }
            private set => _toTargetTransformation = value;
        }

        public IReprojector ToSourceTransformation
        {
            get
            {
                if (_toSourceTransformation == null || _toSourceTransformation.TargetCrsId != _sourceCrsId)
                    CreateTransformation();
                return _toSourceTransformation;
            }
            private set => _toSourceTransformation = value;
        }

        private bool RequiresTransformation()
        {
            if (_sourceCrsId == 0)
                return false;

            return _sourceCrsId != Geodesy.Instance.Working.CrsCode;
        }

        private void CreateTransformation()
        {
            // A lookup miss, such as code 0 or an unknown code, takes the else branch and leaves
            // both reprojectors null.
            var sourceCrs = Geodesy.Instance.AllAvailableHorizontalCrs.FirstOrDefault(i => i.CrsCode == _sourceCrsId);
            if (sourceCrs != null)
            {
                ToSourceTransformation =
                    RepojectorFactory.CreateFromWorking(Geodesy.Instance.Working, sourceCrs);

                ToTargetTransformation =
                    RepojectorFactory.CreateToWorking(sourceCrs, Geodesy.Instance.Working);

                MinReductionTolerance = sourceCrs.IsGeographic2D ? 1e-7 : 0.01;
            }
            else
            {
                ToSourceTransformation = null;
                ToTargetTransformation = null;
            }
        }

        private Envelope Transform(Envelope envelope, IReprojector reprojector)
        {
            // With a null reprojector the same envelope instance is returned, not a copy.
            return reprojector == null ? envelope : GeometryTransform.TransformBox(envelope, reprojector);
        }

        public Envelope ToTarget(Envelope envelope)
        {
            return Transform(envelope, ToTargetTransformation);
        }

        public Envelope ToSource(Envelope envelope)
        {
            return Transform(envelope, ToSourceTransformation);
        }

        protected Geometry Transform(Geometry geometry, IReprojector reprojector, GeometryFactory geometryFactory)
        {
            // Geometries produced by ToTarget are built with the fixed-precision factory chosen in
            // the constructor.
            return reprojector == null
                ? geometry
                : GeometryTransform.TransformGeometry(geometry, reprojector, geometryFactory);
        }

        internal virtual Geometry ToTarget(Geometry geometry)
        {
            return Transform(geometry, ToTargetTransformation, _targetFactory);
        }
    }
}
