/*
 * Wraps an ExportNode so its name, geographic position and station can be bound in the node list;
 * every property reads straight from the node, so none of them raises change notifications.
 */
namespace ElleVo.LaybackConnection.ViewModels
{
    using Caliburn.Micro;
    using ElleVo.NavViewCore.Routes;

    class ExportNodeViewModel : PropertyChangedBase
    {
        public ExportNodeViewModel(ExportNode node)
        {
            this.Node = node;
        }

        public ExportNode Node { get; }

        public string Name
        {
            get => this.Node.Name;
        }

        public ElleVo.Common.Coordinates.Geographic2D Geographic2D
        {
            get => this.Node.Geographic2D;
        }

        public ElleVo.Common.Units.Length Station
        {
            get => this.Node.Station;
        }
    }
}
