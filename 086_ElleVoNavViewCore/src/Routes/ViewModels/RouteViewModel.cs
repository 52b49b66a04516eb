/*
 * Keeps an editable copy of a route's name, description, category, initial station, profile
 * settings and node list, so edits stay apart from the route until it is saved. RevertChanges
 * copies the route's values into this copy and runs whenever the route raises Changed; HasChanges
 * compares the copy back to the route. The constructor only subscribes to that event and copies
 * nothing itself. The node commands add, insert, remove, move or reverse entries in
 * NodeViewModels, and most of them then call Resequence, a hook that subclasses override.
 * Selection is either one node or a set of nodes, and setting one clears the other.
 */
using Caliburn.Micro;
using ElleVo.Common;
using ElleVo.Common.Commands;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Helpers;
using ElleVo.Common.Units;
using ElleVo.Common.ViewModel;
using ElleVo.Framework;
using ElleVo.Framework.Results;
using ElleVo.Geodetics;
using ElleVo.MathEx;
using ElleVo.NavViewCore.LocalizedResources;
using NetTopologySuite.Features;
using NetTopologySuite.Geometries;
using NetTopologySuite.IO;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace ElleVo.NavViewCore.Routes.ViewModels
{
    public partial class RouteViewModel : SaveableScreen
    {
        #region Fields

        /// <summary>
        /// Set by ReverseNodes and cleared only by RevertNodes, so the reverse command stays
        /// disabled after one use until the nodes are reloaded from the route.
        /// </summary>
        bool isReversed;
        string name;
        string description;
        string category;

        /// <summary>
        /// Passed to RouteInformationViewModel as the starting station when the route information
        /// is rebuilt.
        /// </summary>
        protected Length initialStation;
        bool generateProfile;
        Length profileInterval;

        /// <summary>
        /// Single selection and multi selection are exclusive: a non-null value in one clears the
        /// other.
        /// </summary>
        NodeViewModel selectedNodeViewModel;
        IEnumerable<NodeViewModel> selectedNodes;
        bool routeInformationSelected;
        RouteInformationViewModel routeInformationViewModel;

        #endregion
        #region Constructors

        public RouteViewModel(Route route, DialogButtons dialogButtons = DialogButtons.Ok)
            : base(dialogButtons)
        {
            DisplayName = Strings.ConfigureRoute;
            NodeViewModels = new AddRangeObservableCollection<NodeViewModel>();

            // Rejects a null route before subscribing, so the Changed handler is never attached to
            // null.
            Route = route ?? throw new System.ArgumentNullException();
            Route.Changed += OnRouteChanged;
        }

        #endregion
        #region Properties

        public Route Route { get; }

        public string Name
        {
            get => name;
            set
            {
                if (value != name)
                {
                    name = value;
                    NotifyOfPropertyChange();
                }
            }
        }

        public string Description
        {
            get => description;
            set
            {
                if (value != description)
                {
                    description = value;
                    NotifyOfPropertyChange();
                }
            }
        }

        public string Category
        {
            get => category;
            set
            {
                if (value != category)
                {
                    category = value;
                    NotifyOfPropertyChange();
                }
            }
        }

        public Length InitialStation
        {
            get => initialStation;
            set
            {
                if (value != initialStation)
                {
                    initialStation = value;
                    NotifyOfPropertyChange();
                }
            }
        }

        public bool GenerateProfile
        {
            get => generateProfile;
            set
            {
                if (value != generateProfile)
                {
                    generateProfile = value;
                    NotifyOfPropertyChange();
                }
            }
        }

        public Length ProfileInterval
        {
            get => profileInterval;
            set
            {
                if (value != profileInterval)
                {
                    // The comparison uses the unclamped value. If the interval is already at the
                    // maximum and a larger value is set, the two differ, so the maximum is stored
                    // again and a notification is raised.
                    profileInterval = value.Clamp(Routes.Route.MinProfileInterval, 
                        Routes.Route.MaxProfileInterval);
                    NotifyOfPropertyChange();
                }
            }
        }

        public AddRangeObservableCollection<NodeViewModel> NodeViewModels
        {
            get;
        }

        public NodeViewModel SelectedNodeViewModel
        {
            get => selectedNodeViewModel;
            set
            {
                if (value != selectedNodeViewModel)
                {
                    selectedNodeViewModel = value;
                    // Goes through the SelectedNodes property, so clearing the multi selection
                    // raises its own notification.
                    if (selectedNodeViewModel != null)
                    {
                        SelectedNodes = null;
                    }

                    NotifyOfPropertyChange();
                }
            }
        }

        public IEnumerable<NodeViewModel> SelectedNodes
        {
            get => selectedNodes;
            set
            {
                if (selectedNodes != value)
                {
                    selectedNodes = value;
                    if (selectedNodes != null)
                    {
                        // multi selection change
                        selectedNodeViewModel = null;
                    }

                    NotifyOfPropertyChange();
                }

            }
        }

        public bool RouteInformationSelected
        {
            get => routeInformationSelected;
            set
            {
                // The setter raises no notification. The summary is rebuilt only when this turns
                // true, not when it turns false.
                if (value != routeInformationSelected)
                {
                    routeInformationSelected = value;
                    if (routeInformationSelected)
                    {
                        UpdateRouteInformation();
                    }
                }
            }
        }

        /// <summary>
        /// Builds the summary from the current edited nodes and initial station, not from the
        /// stored route. Any exception from the constructor leaves RouteInformationViewModel null.
        /// </summary>
        public void UpdateRouteInformation()
        {
            try
            {
                RouteInformationViewModel = new RouteInformationViewModel(NodeViewModels, initialStation);
            }
            catch (Exception)
            {
                RouteInformationViewModel = null;
            }
        }

        public RouteInformationViewModel RouteInformationViewModel
        {
            get => routeInformationViewModel;
            private set
            {
                if (value != routeInformationViewModel)
                {
                    routeInformationViewModel = value;
                    NotifyOfPropertyChange();
                }
            }
        }

        /// <summary>
        /// Each command is created on first access and cached. Its can-execute delegate is
        /// evaluated on every query, so availability follows the current selection and the
        /// Security.IsUser flag.
        /// </summary>
        RelayCommand addNodeCommand;
        public ICommand AddNodeCommand
        {
            get
            {
                if (addNodeCommand == null)
                {
                    addNodeCommand = new RelayCommand(
                        param => AddNode(),
                        param => CanAddNode());
                }
                return addNodeCommand;
            }
        }

        RelayCommand insertNodeCommand;
        public ICommand InsertNodeCommand
        {
            get
            {
                if (insertNodeCommand == null)
                {
                    insertNodeCommand = new RelayCommand(
                        param => InsertNode(),
                        param => CanInsertNode());
                }
                return insertNodeCommand;
            }
        }

        RelayCommand removeNodeCommand;
        public ICommand RemoveNodeCommand
        {
            get
            {
                if (removeNodeCommand == null)
                {
                    removeNodeCommand = new RelayCommand(
                        param => RemoveNode(),
                        param => CanRemoveNode());
                }
                return removeNodeCommand;
            }
        }

        RelayCommand moveNodeUpCommand;
        public ICommand MoveNodeUpCommand
        {
            get
            {
                if (moveNodeUpCommand == null)
                {
                    moveNodeUpCommand = new RelayCommand(
                        param =>
                        {
                            MoveNodeUp();
                        },
                        param => CanMoveNodeUp());
                }
                return moveNodeUpCommand;
            }
        }

        RelayCommand moveNodeDownCommand;
        public ICommand MoveNodeDownCommand
        {
            get
            {
                if (moveNodeDownCommand == null)
                {
                    moveNodeDownCommand = new RelayCommand(
                        param => MoveNodeDown(),
                        param => CanMoveNodeDown());
                }
                return moveNodeDownCommand;
            }
        }

        RelayCommand reverseNodesCommand;
        public ICommand ReverseNodesCommand
        {
            get
            {
                if (reverseNodesCommand == null)
                {
                    reverseNodesCommand = new RelayCommand(
                        param =>
                        {
                            ReverseNodes();
                        },
                        param => CanReverseNodes());
                }
                return reverseNodesCommand;
            }
        }

        DelegateResultCommand validateRouteCommand;
        public ICommand ValidateRouteCommand
        {
            get
            {
                if (validateRouteCommand == null)
                {
                    // Enabled only while CanValidateRoute holds, meaning at least two nodes.
                    validateRouteCommand = new DelegateResultCommand(ValidateRoute, CanValidateRoute);
                }
                return validateRouteCommand;
            }
        }

        #endregion
        #region Methods

        /// <summary>
        /// Any change to the route discards every unsaved edit in this view model.
        /// </summary>
        protected virtual void OnRouteChanged(object sender, EventArgs e)
        {
            RevertChanges();
        }

        /// <summary>
        /// Reloads only the node list and leaves the name, category and profile fields untouched.
        /// </summary>
        protected void OnNodesChanged(object sender, Common.Events.EventArgs<IEnumerable<Node>> e)
        {
            RevertNodes();
        }

        /// <summary>
        /// Called after node-list changes; empty here so subclasses can renumber or recompute
        /// derived node data.
        /// </summary>
        protected virtual void Resequence()
        {
        }

        protected virtual bool CanAddNode()
        {
            return Security.IsUser;
        }

        /// <summary>
        /// A new node copies the last node's name and is placed one arc-second east of it: the same
        /// latitude and the longitude plus 1/3600 degree, so a last node at 10.0 gives about
        /// 10.000278. With an empty list the node keeps its defaults.
        /// </summary>
        protected virtual void AddNode()
        {
            var item = new Node();
            var parent = NodeViewModels.LastOrDefault();
            if (parent != null)
            {
                item.Name = parent.Name;
                item.Geographic2D = new Geographic2D(parent.Geographic2D.Lat, parent.Geographic2D.Lon + .0002777777777777778); // 1 second
            }
            AddNode(item);

            Resequence();
        }

        protected virtual void AddNode(Node item)
        {
            if (item != null)
            {
                var item2 = new NodeViewModel(item);
                NodeViewModels.Add(item2);
                // Selecting the new node also clears any multi selection.
                SelectedNodeViewModel = item2;
            }
        }

        protected virtual bool CanInsertNode()
        {
            return Security.IsUser;
        }

        /// <summary>
        /// Places a default node at the selected node's index, which pushes the selected node one
        /// place down. With no selection, IndexOf returns -1 and the node is appended instead.
        /// </summary>
        protected virtual void InsertNode()
        {
            var item = new Node();
            var index = NodeViewModels.IndexOf(SelectedNodeViewModel);
            if (index < 0)
            {
                AddNode(item);
            }
            else
            {
                InsertNode(index, item);
            }

            Resequence();
        }

        protected virtual void InsertNode(int index, Node item)
        {
            if (item != null)
            {
                var item2 = new NodeViewModel(item);
                NodeViewModels.Insert(index, item2);
                SelectedNodeViewModel = item2;
            }
        }

        protected virtual bool CanRemoveNode()
        {
            if (SelectedNodes != null)
            {
                // A multi selection takes precedence over the single selected node.
                return CanRemoveNodes(selectedNodes);
            }
            return CanRemoveNode(SelectedNodeViewModel);
        }
        /// <summary>
        /// True when at least one selected node could be removed. RemoveNode then removes only
        /// those that still pass the check when their turn comes.
        /// </summary>
        bool CanRemoveNodes(IEnumerable<NodeViewModel> multiple)
        {
            if (multiple == null)
                return false;

            foreach (var node in multiple)
            {
                if (CanRemoveNode(node))
                    return true;
            }

            return false;
        }
        /// <summary>
        /// Removal needs a user, more than two nodes, and the node must not be an end whose
        /// neighbour has a radius. With three nodes where the middle one HasRadius, only the middle
        /// node can be removed.
        /// </summary>
        protected bool CanRemoveNode(NodeViewModel item)
        {
            if (item == null || !Security.IsUser)
            {
                return false;
            }

            if (NodeViewModels.Count <= 2)
            {
                return false;
            }

            if (item == NodeViewModels[0] && NodeViewModels[1].HasRadius)
            {
                return false;
            }

            if (item == NodeViewModels[NodeViewModels.Count - 1] && NodeViewModels[NodeViewModels.Count - 2].HasRadius)
            {
                return false;
            }

            return true;
        }

        protected virtual void RemoveNode()
        {
            if (selectedNodes != null)
            {
                // The selection is copied first because the collection changes inside the loop.
                // Each node is checked again against the shrinking list, so with four selected
                // nodes and no radii, two are removed and the last two are refused once the count
                // reaches two.
                foreach (var node in SelectedNodes.ToArray())
                {
                    if (CanRemoveNode(node))
                    {
                        NodeViewModels.Remove(node);
                    }
                }

                Resequence();
            }
            else
            {
                RemoveNode(SelectedNodeViewModel);
            }
        }

        /// <summary>
        /// Performs no checks of its own; through the command it is reached only after
        /// CanRemoveNode has passed.
        /// </summary>
        public virtual void RemoveNode(NodeViewModel item)
        {
            NodeViewModels.Remove(item);

            Resequence();
        }

        protected virtual bool CanMoveNodeUp()
        {
            return CanMoveNodeUp(SelectedNodeViewModel);
        }

        protected virtual bool CanMoveNodeUp(NodeViewModel item)
        {
            return item != null && Security.IsUser && item != NodeViewModels.First();
        }

        protected virtual void MoveNodeUp()
        {
            MoveNodeUp(SelectedNodeViewModel);
        }

        protected virtual void MoveNodeUp(NodeViewModel item)
        {
            if (item == null)
            {
                return;
            }

            // The pre-decrement makes the target one lower than the old index, so a node at index
            // 3 moves to 2. The node that was there shifts down.
            var oldIndex = NodeViewModels.IndexOf(item);
            NodeViewModels.Move(oldIndex, --oldIndex);

            Resequence();
        }

        protected virtual bool CanMoveNodeDown()
        {
            return CanMoveNodeDown(SelectedNodeViewModel);
        }

        protected virtual bool CanMoveNodeDown(NodeViewModel item)
        {
            return item != null && Security.IsUser && item != NodeViewModels.Last();
        }

        protected virtual void MoveNodeDown()
        {
            MoveNodeDown(SelectedNodeViewModel);
        }

        protected virtual void MoveNodeDown(NodeViewModel item)
        {
            if (item == null)
            {
                return;
            }

            // The pre-increment moves the node from, say, index 1 to 2.
            var oldIndex = NodeViewModels.IndexOf(item);
            NodeViewModels.Move(oldIndex, ++oldIndex);

            Resequence();
        }

        void ReverseNodes()
        {
            // Takes a snapshot before the reset, and the collection is replaced on the UI
            // dispatcher because it is bound to the view.
            var nodes = NodeViewModels.ToList();
            isReversed = true;
            System.Windows.Application.Current.Dispatcher.Invoke(() => NodeViewModels.ReverseReset(nodes));

            Resequence();
        }

        bool CanReverseNodes()
        {
            return !isReversed && NodeViewModels.Count > 1;
        }

        public override bool HasChanges()
        {
            if (Route == null)
            {
                return false;
            }

            // Strings and bools are compared with Equals, which treats two nulls as equal, and
            // lengths with the != operator. Node order counts, through HasNodeChanges.
            return !Equals(Route.Name, Name)
                || !Equals(Route.Description, Description)
                || !Equals(Route.Category, Category)
                || Route.InitialStation != InitialStation
                || !Equals(Route.GenerateProfile, GenerateProfile)
                || Route.ProfileInterval != ProfileInterval
                || HasNodeChanges()
                ;
        }

        bool HasNodeChanges()
        {
            // Compares the wrapped nodes in order against Route.Nodes using Node's equality. A
            // reordering alone therefore counts as a change.
            return !NodeViewModels.Select(i => i.Node).SequenceEqual(Route.Nodes);
        }

        public override void RevertChanges()
        {
            // Goes through the property setters, so bindings are notified. ProfileInterval is
            // clamped there, so a stored interval outside the allowed range makes HasChanges
            // report a change right after a revert.
            Name = Route.Name;
            Description = Route.Description;
            Category = Route.Category;

            InitialStation = Route.InitialStation;
            GenerateProfile = Route.GenerateProfile;
            ProfileInterval = Route.ProfileInterval;

            RevertNodes();
        }

        public virtual void RevertNodes()
        {
            isReversed = false;
            // Each NodeViewModel wraps a new Node built from the route's node, and Reset replaces
            // the whole collection in one step.
            NodeViewModels.Reset(Route.Nodes.Select(i => new NodeViewModel(new Node(i))));
        }

        public bool CanValidateRoute()
        {
            return NodeViewModels.Count > 1;
        }

        protected override void OnDeactivate(bool close)
        {
            base.OnDeactivate(close);

            // Only a real close unsubscribes. A screen that is deactivated but not closed keeps
            // reverting when the route changes.
            if (close)
            {
                Route.Changed -= OnRouteChanged;
            }
        }
        #endregion
    }


}
