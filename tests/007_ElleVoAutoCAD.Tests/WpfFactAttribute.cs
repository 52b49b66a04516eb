using System;
using Xunit;

namespace ElleVo.AutoCAD.Tests
{
    /// <summary>
    /// The export works on WPF colours and brushes (ICadWriter.AddLayer takes a
    /// System.Windows.Media.Color, the Cad entities carry SolidColorBrush), and WPF's
    /// PresentationCore does not exist under Mono: there these tests are skipped; they run on .NET
    /// Framework.
    /// </summary>
    public sealed class WpfFactAttribute : FactAttribute
    {
        public WpfFactAttribute()
        {
            if (Type.GetType("Mono.Runtime") != null)
            {
                Skip = "needs WPF (PresentationCore), which Mono lacks";
            }
        }
    }

    public sealed class WpfTheoryAttribute : TheoryAttribute
    {
        public WpfTheoryAttribute()
        {
            if (Type.GetType("Mono.Runtime") != null)
            {
                Skip = "needs WPF (PresentationCore), which Mono lacks";
            }
        }
    }
}
