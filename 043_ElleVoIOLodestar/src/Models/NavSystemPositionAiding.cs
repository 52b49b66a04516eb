/*
 * Turns each position observation from a Geographic2DProvider into a text sentence and sends it to
 * the Lodestar as aiding. The observation is dropped if aiding is disabled or the position is
 * invalid. Otherwise a standard deviation is taken from the observation's sigmas or from the
 * configured override. The factory-supplied function formats the sentence, which is ASCII-encoded,
 * wrapped in a multiplex frame tagged with messageId, and sent without waiting for a reply.
 * InitializeAidingAsync registers macroName as a multiplex input on the port manager.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.Events;

namespace ElleVo.IO.Lodestar.Models
{
    internal class NavSystemPositionAiding : PositionAidingMethod
    {
        private readonly ushort messageId;
        private readonly Func<Geographic2DObservation, Length, Length, string> createMessageFunc;
        private readonly string macroName;

        public NavSystemPositionAiding(LodestarAiding lodestarAiding, PositionAidingSection section, ushort messageId,
            string macroName,
            Func<Geographic2DObservation, Length, Length, string> createMessage)
            : base(lodestarAiding, section)
        {
            this.messageId = messageId;
            this.createMessageFunc = createMessage;
            this.macroName = macroName;
            Geographic2DProvider = new Geographic2DProvider(lodestarAiding.LodestarSystem);
            // Subscribing here means observations reach this method from construction onward;
            // Config.IsEnabled is what gates sending.
            Geographic2DProvider.NewDeviceCrsObservation += OnGeo2DObservation;
        }

        public Geographic2DProvider Geographic2DProvider { get; }


        private void OnGeo2DObservation(object sender, ObservationEventArgs<Geographic2DObservation> e)
        {
            if (!Config.IsEnabled)
            {
                return;
            }
            
            var sigmaX = e.Observation.SigmaLongitude.Metres;
            var sigmaY = e.Observation.SigmaLatitude.Metres;
            // Combines the longitude and latitude sigmas into one horizontal figure: sigmas of 3 m
            // and 4 m give 5 m.
            var hypotenuse = Math.Sqrt(sigmaX*sigmaX + sigmaY*sigmaY);
            var stdDev = Length.FromMetres(hypotenuse);

            if (e.Observation.Geographic2D.IsInvalid)
            {
                return;
            }

            // When the override is set, the configured value replaces the computed one entirely.
            if (Config.Geographic2DProviderConfig.OverrideAccuracy)
            {
                stdDev = Config.Geographic2DProviderConfig.PositionStdDev;
            }

            // Elevation is passed as Length.Empty, so the GGA altitude and the XPOS depth both
            // come from that value.
            var message = createMessageFunc(e.Observation, Length.Empty, stdDev);
            SendMessage(message);
        }

        public override void Initialize()
        {
            Geographic2DProvider.Initialize();
            // The provider is initialised before any config is pushed to it.
            ApplyConfig();
        }

        public override void Cleanup()
        {
            Geographic2DProvider.Cleanup();
        }

        private void SendMessage(string ssbMessage)
        {
            var bytes = Encoding.ASCII.GetBytes(ssbMessage);
            var message = MultiplexDataTransport.ToMultiplexFormat(0, messageId, bytes, 0, bytes.Length);
            LodestarAiding.SendMessageNoReply(message, 0, message.Length, ssbMessage);
        }

        private void ApplyConfig()
        {
            // The provider's config is replaced only when it differs from this method's section
            // config.
            if (!Geographic2DProvider.Config.Equals(Config.Geographic2DProviderConfig))
            {
                Geographic2DProvider.UpdateConfig(Config.Geographic2DProviderConfig);
            }
        }

        public override async Task InitializeAidingAsync()
        {
            await LodestarAiding.LodestarSystem.Config.PortManager.AddMultiplexInputMessageAsync(macroName);
        }
    }
}
