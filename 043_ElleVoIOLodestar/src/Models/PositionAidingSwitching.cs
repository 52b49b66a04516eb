/*
 * Chooses which one of three position aiding sources, named GPS, XPOS and SUSBL, is added to the
 * INS through LodestarAiding. InitializeAidingAsync removes all three sources, initializes the
 * three PositionAiding helpers and then adds one source chosen by Config.SwitchingMethod.
 * CheckSources re-evaluates that choice for the elevation-threshold and priority methods, while
 * Manual and Disable keep what was set. The priority methods depend on per-source ages, which the
 * status handlers refresh from the UtcTime of each status that has no rejection flags. Initialize
 * attaches those handlers and Cleanup detaches them.
 */
using System;
using System.Threading.Tasks;
using ElleVo.Common.Time;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.Events;

namespace ElleVo.IO.Lodestar.Models
{
    internal class PositionAidingSwitching
    {
        private readonly LodestarAiding lodestarAiding;

        /// <summary>
        /// These start at 1970, so each age is very large until a first accepted status arrives,
        /// and every source counts as stale at startup.
        /// </summary>
        private DateTime lastXposValidTime = new DateTime(1970, 1, 1);
        private DateTime lastGpsValidTime = new DateTime(1970, 1, 1);
        private DateTime lastSusblValidTime = new DateTime(1970, 1, 1);

        /// <summary>
        /// Constructor
        /// </summary>
        public PositionAidingSwitching(LodestarAiding lodestarAiding)
        {
            // Save the reference
            this.lodestarAiding = lodestarAiding;

            // Create the instance of components
            Config = new PositionAidingSwitchingConfig();
            SUsblAiding = new PositionAiding(lodestarAiding, PositionAidingSection.SUSBL);
            GpsAiding = new PositionAiding(lodestarAiding, PositionAidingSection.GPS);
            XposAiding = new PositionAiding(lodestarAiding, PositionAidingSection.XPOS);
        }

        public PositionAidingSwitchingConfig Config { get; set; }

        /// <summary>
        /// Initialize aiding
        /// </summary>
        public async Task InitializeAidingAsync()
        {
            // Remove all aiding source
            await lodestarAiding.RemoveInsAidingSourceAsync("GPS");
            await lodestarAiding.RemoveInsAidingSourceAsync("XPOS");
            await lodestarAiding.RemoveInsAidingSourceAsync("SUSBL");

            // Initialize each aiding
            await SUsblAiding.InitializeAidingAsync();
            await GpsAiding.InitializeAidingAsync();
            await XposAiding.InitializeAidingAsync();

            // Add source
            switch (Config.SwitchingMethod)
            {
                // Disable leaves no source added, since all three were removed above.
                case SwitchingMethod.Disable:
                    break;

                case SwitchingMethod.Manual:
                    await AddSource(Config.ManualSource);
                    break;

                case SwitchingMethod.PrioritySubsea:
                    await AddSource(Config.SubseaSource);
                    break;

                case SwitchingMethod.PriortySurface:
                    await AddSource(Config.SurfaceSource);
                    break;

                case SwitchingMethod.ElevationThreshold:
                    // Only an elevation strictly above SwitchDepth counts as surface; an equal
                    // value selects the subsea source, the same rule VerifyThreshold applies
                    // later.
                    if (lodestarAiding.LodestarSystem.LodestarElevation > Config.SwitchDepth)
                        await AddSource(Config.SurfaceSource);
                    else
                        await AddSource(Config.SubseaSource);
                    break;
            }
        }


        /// <summary>
        /// Check aiding
        /// </summary>
        public async Task CheckSources()
        {
            // Manual and Disable match none of these branches, so the source added by
            // InitializeAidingAsync stays in place.
            if (Config.SwitchingMethod == SwitchingMethod.ElevationThreshold)
            {
                await VerifyThreshold();
                return;
            }

            if (Config.SwitchingMethod == SwitchingMethod.PrioritySubsea)
            {
                await VerifyPrioritySubsea();
                return;
            }

            if (Config.SwitchingMethod == SwitchingMethod.PriortySurface)
            {
                await VerifyPrioritySurface();
                return;
            }
        }

        /// <summary>
        /// Verify the threshold
        /// </summary>
        private async Task VerifyThreshold()
        {
            bool isSurface = lodestarAiding.LodestarSystem.LodestarElevation > Config.SwitchDepth;

            await SetSource(isSurface);
        }

        /// <summary>
        /// Set the source
        /// </summary>
        private async Task SetSource(bool isSurface)
        {
            // Switching only moves between the configured surface and subsea sources; any other
            // active source is left alone.
            string surfaceSourceName = GetSourceName(Config.SurfaceSource);
            string subseaSourceName = GetSourceName(Config.SubseaSource);

            if (isSurface)
            {
                // Returning when the wanted source is already active stops repeated checks from
                // adding it again. Otherwise the other source is removed before the wanted one is
                // added.
                if (lodestarAiding.HasAidingSource(surfaceSourceName))
                    return;

                await lodestarAiding.RemoveInsAidingSourceAsync(subseaSourceName);
                await lodestarAiding.AddInsAidingSourceAsync(surfaceSourceName);
            }
            else
            {
                if (lodestarAiding.HasAidingSource(subseaSourceName))
                    return;

                await lodestarAiding.RemoveInsAidingSourceAsync(surfaceSourceName);
                await lodestarAiding.AddInsAidingSourceAsync(subseaSourceName);
            }
        }

        /// <summary>
        /// Verify the subsea priority
        /// </summary>
        private async Task VerifyPrioritySubsea()
        {
            // Subsea keeps priority while it is fresh. With MaxAge at 5 s, a subsea status last
            // accepted 6 s ago gives isSurface true and switches to surface, while 4 s keeps
            // subsea.
            bool isSurface = SourceAge(Config.SubseaSource) >= MaxAge;

            await SetSource(isSurface);
        }

        /// <summary>
        /// Verify the surface priority
        /// </summary>
        private async Task VerifyPrioritySurface()
        {
            // Surface keeps priority only while it is fresh: an age of 3 s keeps surface, and 5 s
            // or more switches to subsea.
            bool isSurface = SourceAge(Config.SurfaceSource) < MaxAge;

            await SetSource(isSurface);
        }

        /// <summary>
        /// MaxAge is static and shared by all instances: a source whose last accepted status is
        /// 5 s old or older counts as stale.
        /// </summary>
        private static TimeSpan MaxAge { get; set; } = TimeSpan.FromSeconds(5);

        private TimeSpan SourceAge(PositionAidingSection section)
        {
            // A section value other than the three throws ArgumentOutOfRangeException, which
            // propagates out of CheckSources.
            return section switch
            {
                PositionAidingSection.GPS => GpsAge,
                PositionAidingSection.SUSBL => SUsblAge,
                PositionAidingSection.XPOS => XposAge,
                _ => throw new ArgumentOutOfRangeException(nameof(section), section, null)
            };
        }

        /// <summary>
        /// Get aiding from the configuration
        /// </summary>
        private PositionAiding GetAiding(PositionAidingSection section)
        {
            return section switch
            {
                PositionAidingSection.GPS => GpsAiding,
                PositionAidingSection.SUSBL => SUsblAiding,
                PositionAidingSection.XPOS => XposAiding,
                _ => throw new ArgumentOutOfRangeException(nameof(section), section, null)
            };
        }

        /// <summary>
        /// Get source name from the configuration
        /// </summary>
        private static string GetSourceName(PositionAidingSection section)
        {
            // These names must match the literals in InitializeAidingAsync, because sources are
            // added and removed by name.
            return section switch
            {
                PositionAidingSection.GPS => "GPS",
                PositionAidingSection.SUSBL => "SUSBL",
                PositionAidingSection.XPOS => "XPOS",
                _ => throw new ArgumentOutOfRangeException(nameof(section), section, null)
            };
        }

        private async Task AddSource(PositionAidingSection section)
        {
            string name = GetSourceName(section);
            await lodestarAiding.AddInsAidingSourceAsync(name);
        }

        /// <summary>
        /// Automatically called on startup
        /// </summary>
        public void Initialize()
        {
            SUsblAiding.Initialize();
            GpsAiding.Initialize();
            XposAiding.Initialize();

            // Subscribing here starts age tracking; until a status arrives, the ages keep growing
            // from the 1970 start values.
            lodestarAiding.LodestarSystem.NewGpsPositionObservationStatus += NewGpsStatus;
            lodestarAiding.LodestarSystem.NewSUsblObservationStatus += NewSusblStatus;
            lodestarAiding.LodestarSystem.NewXPosObservationStatus += NewXposStatus;
        }

        public TimeSpan XposAge
        {
            get
            {
                var utcNow = TimeController.UtcNow;
                // Age is measured from the status's own UtcTime, not from when it arrived, so a
                // delayed status already counts as older.
                return utcNow - lastXposValidTime;
            }
        }

        private void NewXposStatus(object sender, DataSentenceEventArgs<XPosObservationStatus> e)
        {
            // Only statuses with no rejection flag refresh the timestamp. Rejected fixes let the
            // source age and eventually lose priority.
            if (e.DataSentence.RejectionStatus != XPosObservationStatus.RejectionFlags.None)
                return;

            // Each accepted status overwrites the stored time as it arrives, without comparing it
            // to the earlier value.
            lastXposValidTime = e.DataSentence.UtcTime;
        }

        public TimeSpan GpsAge
        {
            get
            {
                var utcNow = TimeController.UtcNow;
                return utcNow - lastGpsValidTime;
            }
        }

        private void NewGpsStatus(object sender, DataSentenceEventArgs<GpsPositionObservationStatus> e)
        {
            // As for XPOS, a rejected GPS status leaves the timestamp unchanged, so GpsAge keeps
            // growing.
            if (e.DataSentence.RejectionStatus != GpsPositionObservationStatus.RejectionFlags.None)
                return;

            lastGpsValidTime = e.DataSentence.UtcTime;
        }

        public TimeSpan SUsblAge
        {
            get
            {
                var utcNow = TimeController.UtcNow;
                return utcNow - lastSusblValidTime;
            }
        }

        private void NewSusblStatus(object sender, DataSentenceEventArgs<SUsblObservationStatus> e)
        {
            // A rejected SUSBL status leaves the timestamp unchanged, so SUsblAge keeps growing.
            if (e.DataSentence.RejectionStatus != SUsblObservationStatus.RejectionFlags.None)
                return;

            lastSusblValidTime = e.DataSentence.UtcTime;
        }

        /// <summary>
        /// Automatically called on cleanup
        /// </summary>
        public void Cleanup()
        {
            SUsblAiding.Cleanup();
            XposAiding.Cleanup();
            GpsAiding.Cleanup();

            // Detaching the handlers stops age updates; each one removes the same method that
            // Initialize attached.
            lodestarAiding.LodestarSystem.NewGpsPositionObservationStatus -= NewGpsStatus;
            lodestarAiding.LodestarSystem.NewSUsblObservationStatus -= NewSusblStatus;
            lodestarAiding.LodestarSystem.NewXPosObservationStatus -= NewXposStatus;
        }

        /// <summary>
        /// Update the configuration
        /// </summary>
        public void UpdateConfig(PositionAidingSwitchingConfig config)
        {
            // A new config object is built from the given one, and each helper then receives its
            // own section of that new object.
            Config = new PositionAidingSwitchingConfig(config);

            SUsblAiding.UpdateConfig(Config.SUsblAidingConfig);
            XposAiding.UpdateConfig(Config.XposAidingConfig);
            GpsAiding.UpdateConfig(Config.GpsAidingConfig);
        }

        public PositionAiding SUsblAiding { get; }
        public PositionAiding GpsAiding { get; }
        public PositionAiding XposAiding { get; }
    }
}
