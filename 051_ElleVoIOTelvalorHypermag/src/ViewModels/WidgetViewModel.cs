using System;
using ElleVo.Common.Helpers;
using ElleVo.Framework;
using ElleVo.Framework.Services;

namespace ElleVo.IO.Telvalor.Hypermag.ViewModels
{
    /// <summary>
    /// Bottom-pane tool of one Hypermag device with its compensation commands ("Control" on the
    /// ribbon).
    /// </summary>
    internal class WidgetViewModel : Tool
    {
        public static readonly string ToolName = nameof(WidgetViewModel);

        public WidgetViewModel(HypermagDevice hypermagDevice)
            : base(CreateLayoutItemId(hypermagDevice))
        {
            Device = hypermagDevice;
            Control = new TelvalorControlInterface(hypermagDevice);
            DisplayName = hypermagDevice.Name;
        }

        /// <summary>
        /// The same device always gives the same id, so a saved layout finds its widget again.
        /// </summary>
        public static Guid CreateLayoutItemId(HypermagDevice hypermagDevice)
        {
            return GuidUtility.Create(hypermagDevice.Id, ToolName);
        }

        public HypermagDevice Device { get; }

        public TelvalorControlInterface Control { get; }

        public override PaneLocation PreferredLocation => PaneLocation.Bottom;
    }
}
