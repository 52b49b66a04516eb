/*
 * Wraps a FixPosition for display. It exposes the fix's name along with its position, elevation
 * and heading. Each of these three values is decoded from its stored observation on first read and
 * then cached. When an observation is missing, the matching Invalid value is returned instead of
 * null, so bindings never see a null.
 */
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using ElleVo.Common.ViewModel;
using ElleVo.DataArchive.DataModels;
using System;

namespace ElleVo.DataArchive.QuickFix.ViewModels
{
    class FixPositionViewModel : BindableObject
    {
        public FixPositionViewModel(FixPosition fixPosition)
        {
            FixPosition = fixPosition;

            // Each Lazy runs its factory once, on the first read of the matching property, and
            // keeps the result. The factory reads FixPosition at that moment, so a change to the
            // observation after the first read is not reflected.
            lazyGeographic2D = new Lazy<Geographic2D>(() =>
            {
                Geographic2D loc = FixPosition.Geographic2DObs?.ToObs().Geographic2D;
                // Both a missing Geographic2DObs and a decoded observation without a location fall
                // back to Geographic2D.Invalid.
                return loc ?? Geographic2D.Invalid;
            });
            lazyElevation = new Lazy<Length>(() =>
            {
                ElevationObs elevObs = FixPosition.ElevationObs;
                return elevObs == null ? Length.Invalid : elevObs.ToObs().Elevation;
            });
            lazyHeading = new Lazy<Angle>(() =>
            {
                HeadingObs headingObs = FixPosition.HeadingObs;
                return headingObs == null ? Angle.Invalid : headingObs.ToObs().Heading;
            });
        }

        public FixPosition FixPosition { get; }

        #region Properties

        public string Name => FixPosition.Name;

        public Geographic2D Geographic2D => lazyGeographic2D.Value;

        public Length Elevation => lazyElevation.Value;

        public Angle Heading => lazyHeading.Value;
        #endregion

        #region Members

        private readonly Lazy<Geographic2D> lazyGeographic2D;

        private readonly Lazy<Length> lazyElevation;

        private readonly Lazy<Angle> lazyHeading;
        #endregion

    }
}
