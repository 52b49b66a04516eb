/*
 * Wraps a FixSource for list display, exposing its name and description as read-only properties
 * and keeping the source itself for building the detail view.
 */
using ElleVo.Common.ViewModel;
using ElleVo.DataArchive.DataModels;

namespace ElleVo.DataArchive.QuickFix.ViewModels
{
    internal class FixSourceSummaryViewModel : BindableObject
    {
        public FixSourceSummaryViewModel(FixSource fixSource)
        {
            FixSource = fixSource;
        }

        public FixSource FixSource { get; }
        public string Name => FixSource.Name;
        public string Description => FixSource.Description;
    }
}
