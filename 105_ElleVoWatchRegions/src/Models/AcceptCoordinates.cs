/*
 * Forms a parent node in a tree of coordinate receivers. Its child list starts with one entry that
 * creates a new watch group, followed by one entry per existing watch group. The list stays in
 * step with the watch group service through the service's added and removed events. The node
 * itself accepts no coordinates, so callers pick one of the children, and Dispose detaches the
 * event handlers from the service.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Interfaces;
using ElleVo.Guidance.Models;
using ElleVo.NavViewCore.Guidance;

namespace ElleVo.WatchRegions.Models
{
    [Export(typeof(IAcceptCoordinates))]
    class AcceptCoordinates : IAcceptCoordinates
    {
        private readonly IWatchGroupService watchGroupService;
        private readonly List<IAcceptCoordinates> children;

        [ImportingConstructor]
        public AcceptCoordinates(IWatchGroupService watchGroupService, IGuidanceObjectService guidanceObjectService, UserGuidanceService guidanceService)
        {
            this.watchGroupService = watchGroupService;
            children = new List<IAcceptCoordinates>
            {
                new CreateNewWatchGroup(watchGroupService, guidanceObjectService, guidanceService)
            };

            // The read-only wrapper is a view over the same list, so children added or removed
            // later by the event handlers show up in Children without it being replaced.
            Children = children.AsReadOnly();

            foreach (var watchGroup in watchGroupService.WatchGroups)
            {
                children.Add(new WatchGroupAcceptCoordinates(watchGroup));
            }

            watchGroupService.WatchGroupAdded += OnWatchGroupAdded;
            watchGroupService.WatchGroupRemoved += OnWatchGroupRemoved;
        }
        public string DisplayName => "Watch Group";

        public IReadOnlyList<IAcceptCoordinates> Children { get; }

        private void OnWatchGroupAdded(object sender, WatchGroupEventArgs e)
        {
            children.Add(new WatchGroupAcceptCoordinates(e.WatchGroup));
        }

        private void OnWatchGroupRemoved(object sender, WatchGroupEventArgs e)
        {
            // OfType skips the create-new entry. The match is by Id, so a different WatchGroup
            // instance with the same Id still removes the right child.
            var child = children.OfType<WatchGroupAcceptCoordinates>().FirstOrDefault(i => i.WatchGroup.Id == e.WatchGroup.Id);
            if (child != null)
            {
                children.Remove(child);
                child.Dispose();
            }
        }

        public bool CanProcess(Projected2D coordinate)
        {
            return false;
        }

        public void Process(Projected2D coordinate)
        {

        }
        public bool CanProcess(IList<Projected2D> coordinates)
        {
            return false;
        }

        public void Process(IList<Projected2D> coordinates)
        {
            
        }

        public void Dispose()
        {
            watchGroupService.WatchGroupAdded -= OnWatchGroupAdded;
            watchGroupService.WatchGroupRemoved -= OnWatchGroupRemoved;
        }
    }
}
