/*
 * Backs the MRU OPVT configuration screen by editing a private copy of the decoder's OpvtConfig.
 * Property setters write into that copy and raise change notifications. HasChanges compares the
 * copy with the decoder's config by value, SaveChanges hands it to the decoder and reloads, and
 * RevertChanges simply reloads, discarding edits. Reloading also refreshes the list of selectable
 * geographic systems.
 */
using System;
using System.Linq;
using Caliburn.Micro;
using ElleVo.Geodetics;
using ElleVo.IO.InertialLabs.MruOpvt;

namespace ElleVo.IO.InertialLabs.MruOpvt.ViewModels
{
    /// <summary>
    /// MRU-specific user interface
    /// </summary>
    internal class ConfigureMruOpvtViewModel : ConfigureDecodeStrategyViewModel
    {
        #region construction

        public ConfigureMruOpvtViewModel(MruOpvtDecodeStrategy decodeStrategy)
            : base(decodeStrategy)
        {
            AvailableGeographicCRSs = new BindableCollection<IGeographic2DCrs>();
            VerticalPositionTypes = new BindableCollection<Tuple<VerticalPositionType, String>>(OpvtConfig.VerticalPositionTypes);

            UpdateFromModel();
        }

        #endregion

        #region properties

        /// <summary>
        /// The constructor only accepts an MruOpvtDecodeStrategy, so this cast does not yield null
        /// here.
        /// </summary>
        public MruOpvtDecodeStrategy MruOpvtDecodeStrategy => DecodeStrategy as MruOpvtDecodeStrategy;

        public OpvtConfig Config { get; private set; }

        public Int32 GyroRange
        {
            get
            {
                return Config.GyroRange;
            }
            set
            {
                // Each range setter returns early when the value is unchanged, so bindings are not
                // notified of writes that change nothing.
                if (Config.GyroRange == value)
                    return;

                Config.GyroRange = value;
                NotifyOfPropertyChange(() => GyroRange);
            }
        }

        public Int32 AccelerometerRange
        {
            get
            {
                return Config.AccelerometerRange;
            }
            set
            {
                if (Config.AccelerometerRange == value)
                    return;

                Config.AccelerometerRange = value;
                NotifyOfPropertyChange(() => AccelerometerRange);
            }
        }

        public Int32 HeaveRange
        {
            get
            {
                return Config.HeaveRange;
            }
            set
            {
                if (Config.HeaveRange == value)
                    return;

                Config.HeaveRange = value;
                NotifyOfPropertyChange(() => HeaveRange);
            }
        }

        public BindableCollection<Tuple<VerticalPositionType, String>> VerticalPositionTypes { get; }

        public VerticalPositionType VerticalPositionType
        {
            get
            {
                return Config.VerticalPositionType;
            }
            set
            {
                if (Config.VerticalPositionType == value)
                    return;

                Config.VerticalPositionType = value;
                NotifyOfPropertyChange(() => VerticalPositionType);
            }
        }
        
        public BindableCollection<IGeographic2DCrs> AvailableGeographicCRSs { get; set; }

        private IGeographic2DCrs geographicCRS;

        /// <summary>
        /// Setting the CRS also writes its code into the working config. Null is ignored, so if the
        /// stored code matches no available system the previous selection stays and the code is
        /// kept as it was.
        /// </summary>
        public IGeographic2DCrs GeographicCRS
        {
            get => geographicCRS;
            set
            {
                {
                    if (value == null)
                        return;

                    geographicCRS = value;
                    Config.GeographicCrsCode = value.CrsCode;
                    NotifyOfPropertyChange(nameof(GeographicCRS));
                }
            }
        }

        public Boolean UseGpsTime
        {
            get
            {
                return Config.UseGpsTime;
            }
            set
            {
                this.Config.UseGpsTime = value;
            }
        }
        #endregion

        #region methods

        /// <summary>
        /// Replaces the working copy with a fresh copy of the decoder's config and reselects the
        /// CRS whose code it holds; the empty property name tells bindings that every property may
        /// have changed.
        /// </summary>
        private void UpdateFromModel()
        {
            Config = new OpvtConfig(MruOpvtDecodeStrategy.Config);

            AvailableGeographicCRSs.Clear();
            AvailableGeographicCRSs.AddRange(Geodesy.Instance.Geographic2DSystems);
            GeographicCRS = AvailableGeographicCRSs.FirstOrDefault(i => i.CrsCode == Config.GeographicCrsCode);

            NotifyOfPropertyChange(String.Empty);
        }

        public override Boolean HasChanges()
        {
            return !Config.Equals(MruOpvtDecodeStrategy.Config);
        }

        public override void SaveChanges()
        {
            // UpdateConfig copies the working config, and the reload then gives this screen a new
            // copy, so the two never share an instance.
            MruOpvtDecodeStrategy.UpdateConfig(Config);
            UpdateFromModel();
        }

        public override void RevertChanges()
        {
            UpdateFromModel();
        }

        #endregion
    }
}
