/*
 * Lets the user pick which registered live data source feeds each of seven selections (GPS 1 and
 * 2, depth, USBL 1 to 3, DVL), and shows the protocol, port and device that the INS state reports
 * for each. The constructor copies the current selections from the shared InsDataSources model
 * into private fields through the property setters, and later edits change only those fields.
 * HasChanges compares the fields with the model, SaveChanges writes all seven back, and
 * RevertChanges reloads them, so the model itself changes only on save.
 */
namespace ElleVo.IO.IxBlueIns.ViewModels
{
    using System.Collections.Generic;
    using System.Linq;

    using ElleVo.Framework;
    using ElleVo.IO.IxBlueIns.DataSentences;
    using ElleVo.IO.IxBlueIns.Models;
    using ElleVo.NavViewCore.Observations;

    public class ConfigureDataSourceViewModel : SaveableScreen
    {
        /// <summary>
        /// Working copies of the seven selections. They stay null until UpdateFromModel assigns
        /// them, and only SaveChanges writes them back to insDataSources.
        /// </summary>
        private DataSource<Geographic2DObservation> gps1Geographic2DDataSource;
        private DataSource<Geographic2DObservation> gps2Geographic2DDataSource;
        private DataSource<ElevationObservation> depthDataSource;
        private DataSource<Geographic2DObservation> usbl1DataSource;
        private DataSource<Geographic2DObservation> usbl2DataSource;
        private DataSource<Geographic2DObservation> usbl3DataSource;
        private DataSource<PitchRollObservation> dvlDataSource;
        /// <summary>
        /// Shared model that the selections are read from and saved to. Nothing in this class
        /// modifies it outside SaveChanges.
        /// </summary>
        private readonly InsDataSources insDataSources;
        /// <summary>
        /// Source of the read-only protocol, port and device values. These are looked up again on
        /// every property read rather than cached.
        /// </summary>
        private readonly InsState insState;

        public ConfigureDataSourceViewModel(InsDataSources insDataSources, InsState insState)
            : base(DialogButtons.Ok | DialogButtons.Cancel)
        {
            this.insDataSources = insDataSources;
            this.insState = insState;
            this.UpdateFromModel();
        }

        // geographic dataSources
        public IEnumerable<DataSource> AvailableGeographic2DDataSources => RealTimeObservationService.Instance.AllDataSources.OfType<DataSource<Geographic2DObservation>>();
        
        /// <summary>
        /// Like the position list above, the depth list has no None entry, so a selection made from
        /// it can only be a data source currently registered with RealTimeObservationService.
        /// </summary>
        public IEnumerable<DataSource> AvailableElevationDataSources => RealTimeObservationService.Instance.AllDataSources.OfType<DataSource<ElevationObservation>>();

        /// <summary>
        /// Heading and pitch/roll lists yield the type's None source first, then every registered
        /// source of that observation type. The sequence is rebuilt each time it is enumerated, so
        /// a source registered later appears on the next enumeration.
        /// </summary>
        public IEnumerable<DataSource> AvailableHeadingDataSources
        {
            get
            {
                yield return DataSource<HeadingObservation>.None;
                foreach (var dataSource in RealTimeObservationService.Instance.AllDataSources.OfType<DataSource<HeadingObservation>>())
                {
                    yield return dataSource;
                }
            }
        }

        public IEnumerable<DataSource> AvailablePitchRollDataSources
        {
            get
            {
                yield return DataSource<PitchRollObservation>.None;
                foreach (var dataSource in RealTimeObservationService.Instance.AllDataSources.OfType<DataSource<PitchRollObservation>>())
                {
                    yield return dataSource;
                }
            }
        }

        /// <summary>
        /// All seven selection setters follow one pattern. The incoming value is compared with the
        /// stored one and, if different, stored after an as-cast to the expected observation type,
        /// so a data source of another type is stored as null. A change notification is raised only
        /// when the compared values differ.
        /// </summary>
        public DataSource Gps1Geographic2DDataSource
        {
            get => this.gps1Geographic2DDataSource;
            set
            {
                if (this.gps1Geographic2DDataSource != value)
                {
                    this.gps1Geographic2DDataSource = value as DataSource<Geographic2DObservation>;
                    this.NotifyOfPropertyChange(nameof(this.Gps1Geographic2DDataSource));
                }
            }
        }

        /// <summary>
        /// Protocol, port and device are computed on each read, and this class raises no change
        /// notification for them, so the view shows whatever they were when it last read them.
        /// </summary>
        public Protocol Gps1Protocol => this.insState.GpsProtocol();

        public Port Gps1Port => this.insState.GpsPort();

        /// <summary>
        /// The device is looked up from the port value read at that moment, so it follows the port
        /// the state reports rather than the selected data source.
        /// </summary>
        public Device Gps1Device => this.insState.DeviceType(this.Gps1Port);

        public DataSource Gps2Geographic2DDataSource
        {
            get => this.gps2Geographic2DDataSource;
            set
            {
                if (this.gps2Geographic2DDataSource != value)
                {
                    this.gps2Geographic2DDataSource = value as DataSource<Geographic2DObservation>;
                    this.NotifyOfPropertyChange(nameof(this.Gps2Geographic2DDataSource));
                }
            }
        }

        public Protocol Gps2Protocol => this.insState.Gps2Protocol();

        public Port Gps2Port => this.insState.Gps2Port();

        public Device Gps2Device => this.insState.DeviceType(this.Gps2Port);

        public DataSource DepthDataSource
        {
            get => this.depthDataSource;
            set
            {
                if (this.depthDataSource != value)
                {
                    this.depthDataSource = value as DataSource<ElevationObservation>;
                    this.NotifyOfPropertyChange(nameof(this.DepthDataSource));
                }
            }
        }

        public Protocol DepthProtocol => this.insState.DepthProtocol();

        public Port DepthPort => this.insState.DepthPort();

        public Device DepthDevice => this.insState.DeviceType(this.DepthPort);

        public DataSource Usbl1DataSource
        {
            get => this.usbl1DataSource;
            set
            {
                if (this.usbl1DataSource != value)
                {
                    this.usbl1DataSource = value as DataSource<Geographic2DObservation>;
                    this.NotifyOfPropertyChange(nameof(this.Usbl1DataSource));
                }
            }
        }

        /// <summary>
        /// The three USBL rows differ only by the UsblBeacon value passed to the state's protocol
        /// and port lookups.
        /// </summary>
        public Protocol Usbl1Protocol => this.insState.UsblProtocol(UsblBeacon.USBL1);

        public Port Usbl1Port => this.insState.UsblPort(UsblBeacon.USBL1);

        public Device Usbl1Device => this.insState.DeviceType(this.Usbl1Port);

        public DataSource Usbl2DataSource
        {
            get => this.usbl2DataSource;
            set
            {
                if (this.usbl2DataSource != value)
                {
                    this.usbl2DataSource = value as DataSource<Geographic2DObservation>;
                    this.NotifyOfPropertyChange(nameof(this.Usbl2DataSource));
                }
            }
        }

        public Protocol Usbl2Protocol => this.insState.UsblProtocol(UsblBeacon.USBL2);

        public Port Usbl2Port => this.insState.UsblPort(UsblBeacon.USBL2);

        public Device Usbl2Device => this.insState.DeviceType(this.Usbl2Port);

        public DataSource Usbl3DataSource
        {
            get => this.usbl3DataSource;
            set
            {
                if (this.usbl3DataSource != value)
                {
                    this.usbl3DataSource = value as DataSource<Geographic2DObservation>;
                    this.NotifyOfPropertyChange(nameof(this.Usbl3DataSource));
                }
            }
        }

        public Protocol Usbl3Protocol => this.insState.UsblProtocol(UsblBeacon.USBL3);

        public Port Usbl3Port => this.insState.UsblPort(UsblBeacon.USBL3);

        public Device Usbl3Device => this.insState.DeviceType(this.Usbl3Port);

        /// <summary>
        /// The DVL selection is typed to pitch/roll observations, so only sources from
        /// AvailablePitchRollDataSources, None included, survive the cast in this setter.
        /// </summary>
        public DataSource DvlDataSource
        {
            get => this.dvlDataSource;
            set
            {
                if (this.dvlDataSource != value)
                {
                    this.dvlDataSource = value as DataSource<PitchRollObservation>;
                    this.NotifyOfPropertyChange(nameof(this.DvlDataSource));
                }
            }
        }

        public Protocol DvlProtocol => this.insState.DvlProtocol();

        public Port DvlPort => this.insState.DvlPort();

        public Device DvlDevice => this.insState.DeviceType(this.DvlPort);

        /// <summary>
        /// Assigns through the public setters rather than the fields, so each selection that
        /// differs from the current one raises a notification. At construction the fields are null,
        /// so every non-null model value notifies. Called by the constructor and by RevertChanges.
        /// </summary>
        private void UpdateFromModel()
        {
            this.Gps1Geographic2DDataSource = this.insDataSources.Gps1Geographic2DDataSource;
            this.Gps2Geographic2DDataSource = this.insDataSources.Gps2Geographic2DDataSource;
            this.DepthDataSource = this.insDataSources.DepthDataSource;
            this.Usbl1DataSource = this.insDataSources.Usbl1DataSource;
            this.Usbl2DataSource = this.insDataSources.Usbl2DataSource;
            this.Usbl3DataSource = this.insDataSources.Usbl3DataSource;
            this.DvlDataSource = this.insDataSources.DvlDataSource;
        }

        /// <summary>
        /// True as soon as any one of the seven fields differs from the model. For example, picking
        /// a different depth source makes it true, and picking the original source back makes it
        /// false again.
        /// </summary>
        public override bool HasChanges() => this.insDataSources.Gps1Geographic2DDataSource != this.gps1Geographic2DDataSource ||
                   this.insDataSources.Gps2Geographic2DDataSource != this.gps2Geographic2DDataSource ||
                   this.insDataSources.DepthDataSource != this.depthDataSource ||
                   this.insDataSources.Usbl1DataSource != this.usbl1DataSource ||
                   this.insDataSources.Usbl2DataSource != this.usbl2DataSource ||
                   this.insDataSources.Usbl3DataSource != this.usbl3DataSource ||
                   this.insDataSources.DvlDataSource != this.dvlDataSource;

        /// <summary>
        /// Writes all seven fields regardless of which changed, so every selection property on the
        /// model is assigned once per save.
        /// </summary>
        public override void SaveChanges()
        {
            this.insDataSources.Gps1Geographic2DDataSource = this.gps1Geographic2DDataSource;
            this.insDataSources.Gps2Geographic2DDataSource = this.gps2Geographic2DDataSource;
            this.insDataSources.DepthDataSource = this.depthDataSource;
            this.insDataSources.Usbl1DataSource = this.usbl1DataSource;
            this.insDataSources.Usbl2DataSource = this.usbl2DataSource;
            this.insDataSources.Usbl3DataSource = this.usbl3DataSource;
            this.insDataSources.DvlDataSource = this.dvlDataSource;
        }

        /// <summary>
        /// Discards edits by re-reading all seven selections from the model, raising notifications
        /// only for those that change.
        /// </summary>
        public override void RevertChanges() => this.UpdateFromModel();
    }
}
