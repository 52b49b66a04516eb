/*
 * Abstract base for vector layers exposing the data source, a feature, the geometry type and a
 * feature count, all set only by subclasses. The typed config has no field of its own and is read
 * through the base GisLayerConfig.
 */
using ElleVo.Common;
using ElleVo.Common.Extensions;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Services;
using ElleVo.Framework;
using ElleVo.Geodetics;
using ElleVo.Gis.Core;
using ElleVo.Maps;
using ElleVo.ResourceLibrary.Wpf.StringItems;
using Microsoft.Extensions.Logging;
using NetTopologySuite.Features;
using NetTopologySuite.Geometries;
using System.Windows;

namespace ElleVo.Gis.Layers
{
    internal abstract class VectorGisLayer : GisLayer, IGisLayerData
    {
        #region Constructors

        protected VectorGisLayer(VectorGisLayerConfig config)
            : base(config)
        {
            VectorGisLayerConfig = config;
        }

        #endregion Constructors

        #region IGisLayerData

        public VectorGisLayerConfig VectorGisLayerConfig
        {
            // The as cast yields null if GisLayerConfig is later set to a config of another type.
            get => GisLayerConfig as VectorGisLayerConfig;
            protected set => GisLayerConfig = value;
        }

        public virtual IVectorDataSource VectorDataSource { get; protected set; }

        public virtual Feature Feature { get; protected set; }

        public GisGeometryType GisGeometryType { get; protected set; }

        /// <summary>
        /// Gets the number of features.
        /// </summary>
        /// <value>
        /// The feature count.
        /// </value>
        public int FeatureCount { get; protected set; }

        #endregion IGisLayerData
    }
}
