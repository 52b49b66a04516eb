/*
 * Turns the elevation aiding config into concrete aiding behaviour. A factory picks either direct
 * pressure aiding, which only registers the PRESS INS aiding source, or navigation-system aiding.
 * Navigation-system aiding runs a subsea and a surface elevation provider and forwards the active
 * one's observations to the device as XDEPTH sentences in multiplex frames. Both kinds read their
 * config live from the owning aiding object. ElevationAiding calls Initialize right after creating
 * a method and Cleanup before replacing it.
 */
using System;
using System.Threading.Tasks;
using ElleVo.Common.Units;
using ElleVo.IO.Lodestar.Config;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.DataSentences;
using ElleVo.NavViewCore.Observations.Events;

namespace ElleVo.IO.Lodestar.Models
{
    internal static class PressureDepthAidingMethodFactory
    {
        public static PressureDepthAidingMethod Create(PressureDepthAidingMethodType method, LodestarAiding lodestarAiding)
        {
            // Unknown method types throw ArgumentOutOfRangeException.
            switch (method)
            {
                case PressureDepthAidingMethodType.Direct:
                    return new DirectPressureDepthAiding(lodestarAiding);
                case PressureDepthAidingMethodType.NavSystem:
                    return new NavSystemElevationAiding(lodestarAiding);
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }

    internal abstract class PressureDepthAidingMethod
    {
        protected PressureDepthAidingMethod(LodestarAiding lodestarAiding)
        {
            LodestarAiding = lodestarAiding;
        }

        public LodestarAiding LodestarAiding { get; }

        /// <summary>
        /// Read through the owner on each access rather than cached, so changes to LodestarAiding's
        /// elevation config are seen at once.
        /// </summary>
        public ElevationAidingConfig Config => LodestarAiding.Config.ElevationAidingConfig;

        public abstract void Initialize();

        public abstract void Cleanup();

        public abstract Task InitializeAidingAsync();
    }

    internal class DirectPressureDepthAiding : PressureDepthAidingMethod
    {
        public DirectPressureDepthAiding(LodestarAiding lodestarAiding) : base(lodestarAiding)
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
            // PRESS is removed first, so a disabled config leaves it removed and an enabled one
            // ends with it added once.
            await LodestarAiding.RemoveInsAidingSourceAsync("PRESS");

            if (Config.IsEnabled)
                await LodestarAiding.AddInsAidingSourceAsync("PRESS");
        }
    }

    internal class NavSystemElevationAiding : PressureDepthAidingMethod
    {
        public NavSystemElevationAiding(LodestarAiding lodestarAiding) : base(lodestarAiding)
        {
            // Both providers are created and subscribed here, so both run even when only one
            // source is active; the handlers decide which one forwards data.
            SubseaElevationProvider = new ElevationProvider();
            SubseaElevationProvider.NewObservation += OnSubseaElevationProviderOnNewObservation;

            SurfaceElevationProvider = new ElevationProvider();
            SurfaceElevationProvider.NewObservation += OnSurfaceElevationProviderOnNewObservation;
        }

        public ElevationProvider SubseaElevationProvider { get; }

        public ElevationProvider SurfaceElevationProvider { get; }

        private void OnSubseaElevationProviderOnNewObservation(object sender, ObservationEventArgs<ElevationObservation> e)
        {
            // Config is read on each observation, so a change of method or active source takes
            // effect at the next observation without re-subscribing.
            if (Config.AidingMethodType != PressureDepthAidingMethodType.NavSystem)
                return;

            if (Config.ActiveSource != ElevationSource.Subsea)
                return;

            // The sentence carries the observation's UTC time, the Inverse() of its elevation and
            // its elevation sigma.
            string xDepthMessage = XDepth.FormatXDepth(e.Observation.UtcTime, e.Observation.Elevation.Inverse(), e.Observation.SigmaElevation);
            SendXDepth(xDepthMessage);
        }

        private void OnSurfaceElevationProviderOnNewObservation(object sender, ObservationEventArgs<ElevationObservation> e)
        {
            if (Config.AidingMethodType != PressureDepthAidingMethodType.NavSystem)
                return;

            if (Config.ActiveSource != ElevationSource.Surface)
                return;

            string xDepthMessage = XDepth.FormatXDepth(e.Observation.UtcTime, e.Observation.Elevation.Inverse(), e.Observation.SigmaElevation);
            SendXDepth(xDepthMessage);
        }

        public override void Initialize()
        {
            SubseaElevationProvider.Initialize();
            SurfaceElevationProvider.Initialize();
            // ApplyConfig runs after both providers are initialized, pushing the stored provider
            // settings into them.
            ApplyConfig();
        }

        public override void Cleanup()
        {
            SubseaElevationProvider.Cleanup();
            SurfaceElevationProvider.Cleanup();
        }

        /// <summary>
        /// The ASCII text is wrapped in a multiplex frame tagged with the bundled-streams
        /// descriptor and the XDEPTH message code, then sent without waiting for a reply, with the
        /// plain text passed alongside the framed bytes.
        /// </summary>
        private void SendXDepth(string xDepthMessage)
        {
            byte[] xDepthMessageBody = System.Text.Encoding.ASCII.GetBytes(xDepthMessage);
            byte[] xDepthMultiplexData = MultiplexDataTransport.ToMultiplexFormat(
                (byte)MultiplexStreamDescriptor.BundledStreams,
                (byte)MultiplexMessageCode.XDEPTH_SENTENCE,
                xDepthMessageBody, 0, xDepthMessageBody.Length);

            LodestarAiding.SendMessageNoReply(xDepthMultiplexData, 0, xDepthMultiplexData.Length, xDepthMessage);
        }

        private void ApplyConfig()
        {
            // Each provider is reconfigured only when its current config differs from the stored
            // one, so unchanged providers are left alone.
            if (!SubseaElevationProvider.Config.Equals(Config.SubseaElevationProviderConfig))
                SubseaElevationProvider.UpdateConfig(Config.SubseaElevationProviderConfig);
            if (!SurfaceElevationProvider.Config.Equals(Config.SurfaceElevationProviderConfig))
                SurfaceElevationProvider.UpdateConfig(Config.SurfaceElevationProviderConfig);
        }

        public override async Task InitializeAidingAsync()
        {
            await LodestarAiding.RemoveInsAidingSourceAsync("PRESS");
            // The pressure input is pointed at the multiplex port and set to the PRDXDEPTH message
            // type whether or not aiding is enabled.
            LodestarAiding.LodestarSystem.Config.Pressure.Config.InputPort = LodestarAiding.LodestarSystem.Config.PortManager.MultiplexPort;
            LodestarAiding.LodestarSystem.Config.Pressure.Config.MessageType = PressureDepthMessageType.PRDXDEPTH;
            if (Config.IsEnabled)
            {
                // When enabled, PRESS is added back and PRDXDEPTH is registered as a multiplex
                // input message.
                await LodestarAiding.AddInsAidingSourceAsync("PRESS");
                await LodestarAiding.LodestarSystem.Config.PortManager.AddMultiplexInputMessageAsync(PressureDepthMessageType.PRDXDEPTH.ToLodestarString());
            }
        }
    }
}
