using System;
using Xunit;

namespace ElleVo.IO.NmeaInput.Tests
{
    /// <summary>
    /// A test that needs 025's Ellipsoid: its IEllipsoid signatures name Matrix3D (PresentationCore),
    /// so the type does not load where WPF is missing (Mono); the test is skipped there.
    /// </summary>
    public sealed class PresentationCoreFactAttribute : FactAttribute
    {
        public PresentationCoreFactAttribute()
        {
            if (Type.GetType("System.Windows.Media.Media3D.Matrix3D, PresentationCore, Version=4.0.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35") == null)
                Skip = "Ellipsoid does not load without WPF's PresentationCore (Mono).";
        }
    }
}
