namespace ElleVo.IO.QuavevikEvnevio.Profiler
{
    using System;
    using System.Xml.Linq;
    using Common.Interfaces;
    using NavViewCore.Observations;
    using NavViewCore.Observations.DataSentences;

    /// <summary>
    /// QuavevikProfilerDataSentenceStrategy.
    /// </summary>
    internal class QuavevikProfilerDataSentenceStrategy : DataSentenceStrategy, IDecodeDataSentence
    {
        /// <summary>   
        /// The master data source
        /// </summary>
        private readonly DataSource masterDataSource;

        /// <summary>
        /// The master velocity of sound data source
        /// </summary>
        private readonly DataSource<SpeedObservation> masterVelocityOfSoundDataSource;
        /// <summary>
        /// The slave data source
        /// </summary>
        private readonly DataSource slaveDataSource;

        /// <summary>
        /// The slave velocity of sound data source
        /// </summary>
        private readonly DataSource<SpeedObservation> slaveVelocityOfSoundDataSource;

        /// <summary>
        /// QuavevikProfilerDataSentenceStrategy constructor.
        /// </summary>
        /// <param name="parent">The parent.</param>
        public QuavevikProfilerDataSentenceStrategy(IUniqueName parent) : base(parent, "QuavevikProfiler", typeof(QuavevikProfilerDataSentence))
        {
            // A default configuration exists until FromXElement loads a saved one.
            Config = new QuavevikProfilerConfiguration();
            // master imaging
            masterDataSource = DataSource.AddChild("Master");
            // Each head has its own imaging and sound velocity sources so consumers can tell the
            // heads apart.
            MasterImagingDataDataSource = masterDataSource.AddChild<ImagingObservation>("Imaging", "Imaging");
            masterVelocityOfSoundDataSource = masterDataSource.AddChild<SpeedObservation>("SoundVelocity", "Sound Velocity");

            // slave imaging
            slaveDataSource = DataSource.AddChild("Slave");
            SlaveImagingDataDataSource = slaveDataSource.AddChild<ImagingObservation>("Imaging", "Imaging");
            slaveVelocityOfSoundDataSource = slaveDataSource.AddChild<SpeedObservation>("SoundVelocity", "Sound Velocity");

            // scan data
            scanDataSource = DataSource.AddChild<ScanDataObservation>("ScanData");
        }
        /// <summary>
        /// Writes the appropriate child properties to the XML element.
        /// </summary>
        /// <param name="name">The name for the element that represents this instance of the object.</param>
        /// <returns>An element filled with appropriate values for the properties of this object</returns>
        public override XElement ToXElement(XName name)
        {
            // The version attribute is written but FromXElement does not read it.
            var element = new XElement(name, new XAttribute("Version", "1.0"));
            element.Add(Config.ToXElement("ProfilerConfig"));
            return element;
        }
        /// <summary>
        /// Applies child properties in the element to the present object.
        /// </summary>
        /// <param name="element">The element.</param>
        public override void FromXElement(XElement element)
        {
            if (element == null)
                return;
            // A missing ProfilerConfig element passes null to the configuration.
            Config.FromXElement(element.Element("ProfilerConfig"));
        }

        /// <summary>
        /// Gets or sets the scan data source.
        /// </summary>
        /// <value>The scan data source.</value>
        private DataSource<ScanDataObservation> scanDataSource { get; }

        /// <summary>
        /// Gets the imaging data source.
        /// </summary>
        /// <value>The imaging data source.</value>
        public DataSource<ImagingObservation> MasterImagingDataDataSource { get; }

        /// <summary>
        /// Gets the slave imaging data data source.
        /// </summary>
        /// <value>The slave imaging data data source.</value>
        public DataSource<ImagingObservation> SlaveImagingDataDataSource { get; }

        /// <summary>
        /// Gets or sets the configuration.
        /// </summary>
        /// <value>The configuration.</value>
        public QuavevikProfilerConfiguration Config { get; internal set; }

        /// <summary>
        /// Function to decode the data sentence
        /// </summary>
        /// <param name="systemTime"></param>
        /// <param name="data"></param>
        /// <returns><c>true</c> if the data was decoded, <c>false</c> otherwise.</returns>
        public bool Decode(TimeSpan systemTime, byte[] data)
        {
            // Empty or one-byte input is not a recognised sentence.
            if (data.Length < 2)
            {
                return false;
            }

            byte firstChar = data[0];
            byte secondChar = data[1];

            // Sentences are recognised by the characters '%' and 'D'; anything else is left for
            // other decoders.
            if (firstChar == 0x25 && secondChar == 0x44)
            {
                var dataSentence = new QuavevikProfilerDataSentence(systemTime, data) { Data = data, Config = Config };
                if (Config.UseMessageTime)
                {
                    // With message time on, latency is taken from the scan's start time of day
                    // rather than from arrival time.
                    dataSentence.Latency =
                        NmeaSentence.LatencyFromMessageTime(systemTime, dataSentence.StartOfScanTimeOfDay);
                }

                // Must run before publishing, because publishing reads the observations this call
                // builds.
                dataSentence.ToObservations();
                PublishObservations(dataSentence);
                return true;
            }

            return false;
        }

        private void PublishObservations(QuavevikProfilerDataSentence sentence)
        {
            if (sentence != null)
            {
                // Slot matching decides the head: only the configured master slot goes to master,
                // every other slot to slave.
                if (sentence.SlotNumber == Config.Master.SlotNumber)
                {
                    Publish(MasterImagingDataDataSource, sentence.ImagingObservation);
                    Publish(masterVelocityOfSoundDataSource, sentence.SoundVelocityObservation);
                    masterDataSource.PublishDataSentence(sentence);
                }
                else
                {
                    Publish(SlaveImagingDataDataSource, sentence.ImagingObservation);
                    Publish(slaveVelocityOfSoundDataSource, sentence.SoundVelocityObservation);
                    slaveDataSource.PublishDataSentence(sentence);
                }

                // Published unguarded, unlike the per-head sources, so it may receive null when
                // there were no ranges.
                scanDataSource.Publish(sentence.ScanDataObservation);
            }
        }
        /// <summary>
        /// Publishes the specified sentence.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="dataSource">The data source.</param>
        /// <param name="obs">The observable.</param>
        private static void Publish<T>(DataSource<T> dataSource, T obs) where T : Observation
        {
            // Null observations are skipped, since sentences without valid velocity or ranges
            // leave them unset.
            if (dataSource != null && obs != null)
            {
                dataSource.Publish(obs);
            }
        }
    }
}
