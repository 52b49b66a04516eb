using System;
using Xunit;

namespace ElleVo.NavViewCore.Grpc.Tests
{
    /// <summary>
    /// A test of ToObservationData: its type checks name ImagingObservation, whose fields are of
    /// WPF's PresentationCore types, so the method does not load where WPF is missing (Mono); the
    /// test is skipped there.
    /// </summary>
    public sealed class PresentationCoreFactAttribute : FactAttribute
    {
        public PresentationCoreFactAttribute()
        {
            if (Type.GetType("System.Windows.Media.Media3D.Rect3D, PresentationCore, Version=4.0.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35") == null)
                Skip = "ToObservationData does not load without WPF's PresentationCore (Mono).";
        }
    }
}
