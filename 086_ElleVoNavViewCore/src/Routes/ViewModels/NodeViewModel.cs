/*
 * Wraps a Node and passes every read and write straight through to it, so edits change the node at
 * once. None of the setters raise change notifications.
 */
using Caliburn.Micro;
using ElleVo.Common;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using ElleVo.Common.ViewModel;

namespace ElleVo.NavViewCore.Routes.ViewModels
{
    public class NodeViewModel : ViewModelBase
    {
        private Node node;
        private bool? hasChanges;


        /// <summary>
        /// There is no null check, so a null node makes each property throw when it is read.
        /// </summary>
        public NodeViewModel(Node node)
        {
            Node = node;
        }

        public Node Node { get; }

        #region Properties
        public string Name
        {
            get { return Node.Name; }
            set { Node.Name = value; }
        }

        public string Description
        {
            get { return Node.Description; }
            set { Node.Description = value; }
        }

        public Geographic2D Geographic2D
        {
            get { return Node.Geographic2D; }
            set { Node.Geographic2D = value; }
        }

        public Length Elevation
        {
            get => Node.Elevation;
            set => Node.Elevation = value;
        }

        /// <summary>
        /// Computed from Elevation on each read, so it follows any later elevation change; it has
        /// no setter of its own.
        /// </summary>
        public Length Depth => Node.Elevation.Inverse();
        
        public bool HasRadius => Node.HasRadius;

        /// <summary>
        /// Radius stays writable whatever HasRadius reports; the two are read from the node
        /// independently.
        /// </summary>
        public Length Radius
        {
            get => Node.Radius;
            set => Node.Radius = value;
        }

        public bool HasScaledStation => Node.HasScaledStation;

        public Length ScaledStation => Node.ScaledStation;
        #endregion
    }
}
