/*
 * Sends an NMEA ZDA time sentence about once a second, on a UTC-aligned schedule, through
 * LodestarAiding, so each sentence is also logged. Initialize starts the loop and Cleanup stops
 * it. Config is read on every tick, so turning output on or off takes effect without a restart.
 */
using System;
using System.Diagnostics;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using ElleVo.Common.Time;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.IO.Lodestar.Models
{
    internal class ZdaOutput
    {
        private readonly LodestarAiding lodestarAiding;
        private readonly AsyncProcessingLoopUtc periodicAsync;

        public ZdaOutput(LodestarAiding lodestarAiding)
        {
            this.lodestarAiding = lodestarAiding;

            Config = new ZdaOutputConfig();

            periodicAsync = new AsyncProcessingLoopUtc()
            {
                Interval = TimeSpan.FromSeconds(1),
            };
        }

        public ZdaOutputConfig Config { get; private set; }

        /// <summary>
        /// Calls Cleanup first, so calling Initialize twice never leaves two loops running.
        /// </summary>
        public void Initialize()
        {
            Cleanup();
            periodicAsync.Start(DoPeriodic, CancellationToken.None);
        }

        /// <summary>
        /// Stores a copy, so the caller's object can change later without affecting output; null is
        /// ignored.
        /// </summary>
        public void UpdateConfig(ZdaOutputConfig config)
        {
            if (config == null)
            {
                return;
            }

            Config = new ZdaOutputConfig(config);
        }

        public void Cleanup()
        {
            periodicAsync.Stop();
        }

        /// <summary>
        /// Exceptions are traced here rather than rethrown, because an exception escaping into
        /// AsyncProcessingLoopUtc would end the loop.
        /// </summary>
        private async Task DoPeriodic()
        {
            try
            {
                if (!Config.IsEnabled)
                {
                    return;
                }

                var nmeaZda = NmeaZda.FormatZda(TimeController.UtcNow, TimeSpan.Zero);
                await SendZda(nmeaZda);
            }
            catch (Exception e)
            {
                Trace.WriteLine(e.Message);
            }
        }

        /// <summary>
        /// The ASCII sentence is wrapped in the multiplex framing, and the plain sentence text is
        /// what appears in the log.
        /// </summary>
        private Task SendZda(string zdaMessage)
        {
            var buffer = Encoding.ASCII.GetBytes(zdaMessage);
            var multiplexMessage = MultiplexDataTransport.ToMultiplexFormat(0, 61, buffer, 0, buffer.Length);
            return lodestarAiding.SendMessageNoReplyAsync(multiplexMessage, 0, multiplexMessage.Length, zdaMessage);
        }
    }
}
