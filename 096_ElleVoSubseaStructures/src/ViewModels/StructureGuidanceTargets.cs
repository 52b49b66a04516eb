/*
 * Publishes one StructureGuidanceTarget child per structure under a guidance object named
 * "Structures". The constructor subscribes to the provider's add and remove events, adds a child
 * for each current structure, and then registers itself with the guidance object service resolved
 * through IoC. Children are matched by structure Id and are disposed when removed. OnDispose
 * detaches both provider handlers.
 */
using ElleVo.Guidance.Models;
using ElleVo.NavViewCore.Guidance;
using ElleVo.SubseaStructures.Events;
using ElleVo.SubseaStructures.Models;
using Caliburn.Micro;
using System.Linq;
using ElleVo.Common.Interfaces;

namespace ElleVo.SubseaStructures.ViewModels
{
    public class StructureGuidanceTargets : GuidanceObject
    {
        public StructureGuidanceTargets(IStructuresProvider structureProvider)
            : base("Structures")
        {
            StructuresProvider = structureProvider;
            StructuresProvider.StructureAdded += OnStructureAdded;
            StructuresProvider.StructureRemoved += OnStructureRemoved;

            foreach (Structure structure in structureProvider.Structures)
                AddStructure(structure);

            // Registration comes last, so the service receives the object with its children
            // already in place.
            IoC.Get<IGuidanceObjectService>(null).AddItem(this);
        }

        private IStructuresProvider StructuresProvider { get; }

        void OnStructureAdded(object sender, StructureEventArgs e)
        {
            // The structure is looked up again, and the provider's own instance is added; a
            // structure already gone by now is skipped.
            Structure structure = StructuresProvider.Structures.FirstOrDefault(i => i.Id == e.Structure.Id);
            if (structure != null)
                AddStructure(structure);
        }

        void OnStructureRemoved(object sender, StructureEventArgs e)
        {
            // The as cast yields null for a child of another type, and RemoveStructure ignores
            // null.
            IGuidanceObject guidanceObject = Children.FirstOrDefault(i => i.Id == e.Structure.Id);
            if (guidanceObject != null)
                RemoveStructure(guidanceObject as StructureGuidanceTarget);
        }

        private void AddStructure(Structure item)
        {
            var child = StructureGuidanceTargetFactory.Create(item);
            if (child != null)
                AddChild(child);
        }

        private void RemoveStructure(StructureGuidanceTarget item)
        {
            if (item != null)
            {
                RemoveChild(item);
                // Disposal follows removal, so the target's structure subscription is released
                // once it has left the tree.
                item.Dispose();
            }
        }

        protected override void OnDispose()
        {
            StructuresProvider.StructureAdded -= OnStructureAdded;
            StructuresProvider.StructureRemoved -= OnStructureRemoved;

            base.OnDispose();
        }
    }
}
