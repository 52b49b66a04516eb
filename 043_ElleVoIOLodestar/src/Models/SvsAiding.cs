/*
 * Sends sound velocity aiding to the Lodestar in one of two ways. SvsAiding keeps the config, and
 * UpdateConfig cleans up the current method and gets a DirectSvsAiding or NavSystemSvsAiding from
 * SvsAidingFactory, which it then initializes. Method is null before the first UpdateConfig, and
 * Cleanup and InitializeAidingAsync then do nothing. When enabled, both methods register the SVS
 * multiplex input message. The nav-system method also takes speeds from its SpeedProvider, formats
 * each as a PSONSS sentence, wraps it in a multiplex frame and sends it with no reply expected.
 */
using System.Threading.Tasks;
using System.Xml.Linq;

namespace ElleVo.IO.Lodestar.Models
{
    internal abstract class SvsAidingMethod
    {
        public abstract void Initialize();

        public abstract void Cleanup();

        public abstract Task InitializeAidingAsync();

        protected SvsAidingMethod(LodestarAiding lodestarAiding)
        {
            LodestarAiding = lodestarAiding;
        }

        public LodestarAiding LodestarAiding { get; }

        /// <summary>
        /// This is read through LodestarAiding on every access, so a method sees whatever
        /// SvsAidingConfig LodestarAiding holds at that moment.
        /// </summary>
        public SvsAidingConfig Config => LodestarAiding.Config.SvsAidingConfig;
    }

    internal class DirectSvsAiding : SvsAidingMethod
    {
        public DirectSvsAiding(LodestarAiding lodestarAiding) : base(lodestarAiding)
        {
        }

        public override void Initialize()
        {
        }

        public override void Cleanup()
        {
        }

        public override async Task InitializeAidingAsync()
        {
            if (Config.IsEnabled)
                await LodestarAiding.LodestarSystem.Config.PortManager.AddMultiplexInputMessageAsync("SVS");
        }
    }

    internal class NavSystemSvsAiding : SvsAidingMethod
    {
        public NavSystemSvsAiding(LodestarAiding lodestarAiding) : base(lodestarAiding)
        {
            SpeedProvider = new SpeedProvider();
            SpeedProvider.NewObservation += OnNewObservation;
        }

        public SpeedProvider SpeedProvider { get; }

        /// <summary>
        /// Called when a new speed observation is received
        /// </summary>
        private void OnNewObservation(object sender, NavViewCore.Observations.Events.ObservationEventArgs<NavViewCore.Observations.SpeedObservation> e)
        {
            // Speeds are dropped unless the current config still selects the NavSystem method.
            if (Config.AidingMethodType != SvsAidingMethodType.NavSystem)
                return;

            string psonSsMessage =
                NavViewCore.Observations.DataSentences.PsonSs.Format(e.Observation.Speed);

            // Send the PSONSS sentence
            SendSoundSpeed(psonSsMessage);
        }

        public override void Initialize()
        {
            SpeedProvider.Initialize();
            // The provider first binds with its own current config; ApplyConfig then rebinds only
            // if the SVS provider config differs by value.
            ApplyConfig();
        }

        public override void Cleanup()
        {
            SpeedProvider.Cleanup();
        }

        /// <summary>
        /// Send the sound velocity as a PSONSS sentence
        /// </summary>
        private void SendSoundSpeed(string psonSsMessage)
        {
            byte[] asciiData = System.Text.Encoding.ASCII.GetBytes(psonSsMessage);
            // Sent with sid 0 and id 146; the ASCII sentence is the payload, which
            // ToMultiplexFormat DLE-stuffs and checksums.
            byte[] espData = MultiplexDataTransport.ToMultiplexFormat(0,
                146, asciiData, 0,
                asciiData.Length);

            LodestarAiding.SendMessageNoReply(espData, 0, espData.Length, psonSsMessage);
        }

        private void ApplyConfig()
        {
            if (!SpeedProvider.Config.Equals(Config.SvsProviderConfig))
                SpeedProvider.UpdateConfig(Config.SvsProviderConfig);
        }

        public override async Task InitializeAidingAsync()
        {
            // The SVS input is pointed at the multiplex port and set to PSONSS, matching the
            // frames SendSoundSpeed writes, before the input message is registered.
            LodestarAiding.LodestarSystem.Config.Svs.Config.SvsPort = LodestarAiding.LodestarSystem.Config.PortManager.MultiplexPort;
            LodestarAiding.LodestarSystem.Config.Svs.Config.SvsType = ElleVo.IO.Lodestar.Config.SvsType.PSONSS;

            if (Config.IsEnabled)
                await LodestarAiding.LodestarSystem.Config.PortManager.AddMultiplexInputMessageAsync("SVS");
        }
    }


    /// <summary>
    /// Sound velocity aiding.
    /// </summary>
    internal class SvsAiding
    {
        private readonly LodestarAiding lodestarAiding;


        public SvsAiding(LodestarAiding lodestarAiding)
        {
            this.lodestarAiding = lodestarAiding;

            Config = new SvsAidingConfig();
        }

        public XElement ToXElement(XName name)
        {
            var element = new XElement(name, Config.ToXElement("Config"));
            return element;
        }

        public void FromXElement(XElement element)
        {
            if (element is null)
                return;
            Config.FromXElement(element.Element("Config"));
        }

        public SvsAidingConfig Config { get; private set; }

        public SvsAidingMethod Method { get; private set; }

        /// <summary>
        /// Called to intialize the instance
        /// </summary>
        public void Initialize()
        {
        }

        /// <summary>
        /// Called when the system is terminating
        /// </summary>
        public void Cleanup()
        {
            Method?.Cleanup();
        }

        public void UpdateConfig(SvsAidingConfig config)
        {
            if (config is null)
                return;
            // The config is stored as a new object, and the old method is cleaned up before the
            // factory builds its replacement.
            Config = new SvsAidingConfig(config);

            Method?.Cleanup();
            Method = SvsAidingFactory.Create(Config.AidingMethodType, lodestarAiding);
            Method?.Initialize();
        }

        public Task InitializeAidingAsync()
        {
            return Method?.InitializeAidingAsync() ?? Task.CompletedTask;
        }
    }

    internal static class SvsAidingFactory
    {
        public static SvsAidingMethod Create(SvsAidingMethodType method, LodestarAiding lodestarAiding)
        {
            switch (method)
            {
                case SvsAidingMethodType.Direct:
                    return new DirectSvsAiding(lodestarAiding);

                case SvsAidingMethodType.NavSystem:
                    return new NavSystemSvsAiding(lodestarAiding);

                default:
                    // Any method type other than Direct or NavSystem throws.
                    throw new System.ArgumentOutOfRangeException();
            }
        }
    }
}
