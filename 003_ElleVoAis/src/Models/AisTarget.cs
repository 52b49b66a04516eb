/*
 * Holds the latest state of one AIS vessel target, identified by its MMSI, and turns incoming AIS
 * messages into display data. Position reports replace DynamicData on every call. Static messages
 * are skipped when their hash matches the last one accepted, and they rebuild the lazily created
 * hull shape only when the vessel's dimensions change. A graphic config, when assigned, creates a
 * data source that both update paths publish to, and removing the config drops that source.
 * Accepted updates raise Updated through the application dispatcher, and config changes raise
 * StaticConfigChanged the same way.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using ElleVo.Common.Ais;
using ElleVo.Common.Extensions;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Time;
using ElleVo.Framework.Framework;
using ElleVo.Geodetics;
using ElleVo.Maps;
using ElleVo.Maps3D.Models;
using ElleVo.Maps3DX.Data;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Visualizations;

namespace ElleVo.Ais.Models
{
    internal class AisTarget : IAisTarget, IUniqueName, IDisposable
    {
        /// <summary>
        /// Creation is deferred until Value is first read, so the shape is built from whatever
        /// StaticData holds at that moment rather than when the Lazy is made.
        /// </summary>
        private Lazy<SpatialEntities> lazySpatialEntities;

        public AisTarget(Guid id, ICommonDynamic dynamicData)
        {
            Id = id;
            DynamicData = new AisDynamicData(dynamicData);
            // Until a static message arrives, the shape comes from the fallback branch of
            // CreateStaticDataSpatialEntities.
            lazySpatialEntities = new Lazy<SpatialEntities>(CreateStaticDataSpatialEntities);
        }

        public AisTarget WithRealTimeVehicle(IHaveBodyState vehicle)
        {
            Vehicle = vehicle;
            return this;
        }

        public AisTargetDataSource DataSource { get; set; }
        public AisDynamicData DynamicData { get; private set; }
        public AisStaticData StaticData { get; private set; }
        public AisStaticConfig AisStaticConfig { get; private set; }
        public IHaveBodyState Vehicle { get; private set; }

        /// <summary>
        /// The comparison is strict, so a position whose age exactly equals MaxDisplayAge still
        /// counts as fresh.
        /// </summary>
        public bool IsStalePosition => TimeController.UtcNow - DynamicData.UtcPositionLastUpdated > AisService.MaxDisplayAge;

        public Guid Id { get; protected set; }
        public uint Mmsi => DynamicData.MMSI;

        /// <summary>
        /// The name is chosen in this order: the config's display name, then the vessel name, then
        /// the MMSI digits. A blank or whitespace-only value counts as absent.
        /// </summary>
        public string Name
        {
            get
            {
                if (string.IsNullOrWhiteSpace(AisStaticConfig?.Config.DisplayName))
                {
                    if (string.IsNullOrWhiteSpace(StaticData?.VesselName))
                    {
                        return Mmsi.ToString();
                    }

                    return StaticData?.VesselName;
                }

                return AisStaticConfig?.Config.DisplayName;
            }
        }

        public string Description => StaticData?.CallSign ?? string.Empty;

        public DateTime Timestamp => DynamicData.UtcPositionLastUpdated;
        /// <summary>
        /// The X coordinate carries latitude and the Y coordinate carries longitude.
        /// </summary>
        public Point Point => new Point(DynamicData.Latitude.DecimalDegrees, DynamicData.Longitude.DecimalDegrees);

        /// <summary>
        /// This is the hash of the last accepted static message, and Update compares against it to
        /// drop repeats.
        /// </summary>
        public int StaticHash { get; set; }
        public SpatialEntities StaticDataSpatialEntities => lazySpatialEntities.Value;

        public event EventHandler<EventArgs> Updated;

        internal void NotifyUpdated()
        {
            // Handlers are queued through the current Application's dispatcher, so if there is no
            // Application, no event is raised. Exceptions thrown by subscribers are swallowed, so
            // one failing handler cannot break the update path.
            Application.Current?.Dispatcher.InvokeWithoutBlocking(() =>
            {
                var handler = Updated;
                if (handler != null)
                {
                    try
                    {
                        handler(this, EventArgs.Empty);
                    }
                    catch
                    {
                    }
                }
            });
        }

        public event EventHandler<EventArgs> StaticConfigChanged;

        internal void NotifyStaticConfigChanged()
        {
            // This uses the same dispatcher pattern and exception swallowing as NotifyUpdated.
            Application.Current?.Dispatcher.InvokeWithoutBlocking(() =>
            {
                var handler = StaticConfigChanged;
                if (handler != null)
                {
                    try
                    {
                        handler(this, EventArgs.Empty);
                    }
                    catch
                    {
                    }
                }
            });
        }

        /// <summary>
        /// A target with a graphic config is kept. Only targets without a config report that they
        /// can be removed.
        /// </summary>
        public bool CanRemove() => AisStaticConfig == null;

        /// <returns>true/false if updated</returns>
        public bool Update(AisMessageStatic staticData)
        {
            if (staticData == null)
            {
                throw new ArgumentNullException();
            }

            if (staticData.Mmsi != Mmsi)
            {
                throw new InvalidOperationException("Data is from wrong target");
            }

            var hash = staticData.GetHashCode();

            // An equal hash is treated as an unchanged message: the method returns false and
            // nothing is published or raised.
            if (hash == this.StaticHash)
            {
                return false;
            }

            var newData = new AisStaticData(staticData);

            // The cached shape is discarded and the config's default 2D entities are refreshed
            // only when dimensions differ. Changes to other fields keep the existing shape.
            if (!newData.DimensionsEquals(this.StaticData))
            {
                lazySpatialEntities = new Lazy<SpatialEntities>(CreateStaticDataSpatialEntities);
                this.AisStaticConfig?.ObjectGraphics2D.UpdateDefaultEntities(newData.GetAutoCadEntities());
            }

            this.StaticData = newData;
            this.StaticHash = hash;

            // Publishing happens only if a config has created the data source.
            this.DataSource?.Publish(this.StaticData);

            this.NotifyUpdated();

            return true;
        }

        public void Update(ICommonDynamic positionReportClassA)
        {
            if (positionReportClassA == null)
            {
                throw new ArgumentNullException();
            }

            if (positionReportClassA.Mmsi != Mmsi)
            {
                throw new InvalidOperationException("Data is from wrong target");
            }

            // Position reports are not checked for duplicates, so every matching report is stored,
            // published and notified.
            DynamicData = new AisDynamicData(positionReportClassA);
            DataSource?.Publish(DynamicData);

            NotifyUpdated();
        }

        /// <summary>
        /// updates all associated configuration for this AIS track. If the configuration is null, nulls out the associated items.
        /// if the configuration is changed, update the default geometry, if possible, then assigns the configuration
        /// </summary>
        public void UpdateStaticConfig(AisTargetGraphicConfig config, IFileSyncService fileService)
        {
            //has config, no current config, create the current config
            if (this.AisStaticConfig == null && config != null)
            {
                // When a config arrives for the first time, its default entities are seeded from
                // any static data already received. A data source is then created, so later
                // updates publish through it.
                this.AisStaticConfig = new AisStaticConfig(config, fileService);

                if (this.StaticData != null)
                {
                    this.AisStaticConfig.ObjectGraphics2D.UpdateDefaultEntities(this.StaticData.GetAutoCadEntities());
                }

                this.DataSource = new AisTargetDataSource(this);

            }
            //has config, has current config, check to see if the values are the same
            else if (config != null && this.AisStaticConfig != null)
            {
                // An equal config returns early, so StaticConfigChanged is not raised.
                if (config.Equals(this.AisStaticConfig.Config) == true)
                {
                    //same values, do nothing
                    return;
                }
                else
                {
                    //values changed, update the config
                    this.AisStaticConfig.UpdateConfig(config);
                }
            }
            //no config, has current config, remove current config.
            else if (config == null && this.AisStaticConfig != null)
            {
                this.AisStaticConfig = null;
                this.DataSource = null;
            }
            else
            {
                // When both the new and current configs are null there is nothing to change, and
                // no event is raised.
                return;
            }

            NotifyStaticConfigChanged();


        }

        private SpatialEntities CreateStaticDataSpatialEntities()
        {
            if (StaticData != null)
            {
                return StaticData.SpatialEntities;
            }

            // This fallback shape is used until static data exists. After a dimension change, the
            // replacement Lazy builds the shape from StaticData instead.
            return SpatialEntities.Create(AisStaticData.CreateVesselShape(4, 4, 2, 2));
        }

        public SolidColorBrush GetBrush()
        {
            // If there is no static data, or it yields no brush, the target is drawn green-yellow.
            return this.StaticData?.GetBrush() ?? Brushes.GreenYellow;
        }

        public void Dispose()
        {
            // The data source only exists while a config is assigned, so disposal is skipped
            // otherwise.
            DataSource?.Dispose();
        }
    }
}
