/*
 * Builds a tree of checkable view models that mirrors a guidance object hierarchy, keeping only
 * the children for which ThisOrChildIsGuidanceBody holds. Setting IsUsed on a node pushes the same
 * value down to every descendant. ExcludedItems collects the Ids of the highest unchecked nodes,
 * so one unchecked parent stands for its whole subtree.
 */
using Caliburn.Micro;
using ElleVo.Common.ViewModel;
using ElleVo.Framework;
using ElleVo.NavViewCore.Guidance;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ElleVo.WatchRegions.ViewModels
{
    internal class GuidanceObjectReferenceViewModel : BindableObject
    {
        private readonly IGuidanceObject item;
        private bool isUsed;

        public GuidanceObjectReferenceViewModel(IGuidanceObject item, List<Guid> excludedIds)
        {
            this.item = item;
            Children = new BindableCollection<GuidanceObjectReferenceViewModel>();
            // Children are built recursively before this node's own flag is settled, so the
            // cascade below has nodes to reach.
            foreach (var child in item.Children.Where(s => s.ThisOrChildIsGuidanceBody()))
            {
                Children.Add(new GuidanceObjectReferenceViewModel(child, excludedIds));
            }

            isUsed = true;
            if (excludedIds.Contains(item.Id))
            {
                isUsed = false;
            }

            // An excluded node unchecks its whole subtree through the recursive setter, even for
            // descendants that were not in the excluded list.
            if (!isUsed)
            {
                foreach (var child in Children)
                {
                    child.IsUsed = isUsed;
                }
            }
        }

        public IGuidanceObject Item => item;

        public string Name
        {
            get { return item.Name; }
        }

        public Guid Id
        {
            get { return item.Id; }
        }

        public bool IsUsed
        {
            get { return isUsed; }
            set
            {
                isUsed = value;
                foreach (var child in Children)
                {
                    child.IsUsed = value;
                }

                NotifyOfPropertyChange(nameof(IsUsed));
            }
        }

        public BindableCollection<GuidanceObjectReferenceViewModel> Children { get; }

        public IEnumerable<Guid> ExcludedItems
        {
            get
            {
                // Example: checked A has unchecked child B and checked child C, and C has
                // unchecked child D; A yields B and D. If A were unchecked it would yield only A.
                if (!isUsed)
                {
                    yield return Id;
                }
                else
                {
                    foreach (var child in Children)
                    {
                        foreach (var guid in child.ExcludedItems)
                        {
                            yield return guid;
                        }

                    }

                }
            }
        }
    }
}
