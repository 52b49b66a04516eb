/*
 * Models a tree node whose check state has three values: true, false, or null for mixed. Setting
 * IsChecked pushes a definite value down to every checkable child. It then asks the parent to
 * recompute its own state from its children, and that can cascade up to the root. An optional
 * callback receives the current check state when Execute is called.
 */
using System;
using System.Collections.Generic;
using Caliburn.Micro;

namespace ElleVo.Modules.Explorer.Models
{
    public class CheckableTreeViewItem : TreeViewItemBase, ICheckable
    {
        public CheckableTreeViewItem(string text)
            : base(text)
        {
        }

        public CheckableTreeViewItem(string text, Func<bool?, IEnumerable<IResult>> execute)
            : base(text)
        {
            this.execute = execute;
        }

        public CheckableTreeViewItem(string text, Func<bool?, IEnumerable<IResult>> execute, Func<bool?> canExecute)
            : this(text, execute)
        {
            this.canExecute = canExecute;
        }

        private readonly Func<bool?, IEnumerable<IResult>> execute;
        /// <summary>
        /// Stays a predicate returning true unless the three-argument constructor replaces it.
        /// </summary>
        private readonly Func<bool?> canExecute = () => true;


        private bool? isChecked = false;

        public bool? IsChecked
        {
            get { return isChecked; }
            set { SetIsChecked(value, true, true); }
        }

        public void SetIsChecked(bool? value, bool updateChildren, bool updateParent)
        {
            // Returning on an unchanged value is what ends upward propagation: when a parent
            // re-verifies and its state stays the same, nothing further is notified.
            if (value == isChecked)
                return;

            isChecked = value;

            // A null (mixed) state is never pushed down, so children keep their own values.
            // Children are told not to update their parent, because this node already holds the
            // new value.
            if (updateChildren && isChecked.HasValue)
            {
                foreach (TreeViewItemBase item in Children)
                {
                    (item as ICheckable)?.SetIsChecked(isChecked, true, false);
                }
            }

            if (updateParent && Parent != null)
                (Parent as ICheckable)?.VerifyCheckState();

            NotifyOfPropertyChange(() => IsChecked);
        }

        public void VerifyCheckState()
        {
            // Example: children true, true give true; children true, false give null at the second
            // child; with no children the loop is skipped and state stays null.
            bool? state = null;
            for (int i = 0; i < Children.Count; ++i)
            {
                bool? current = (Children[i] as ICheckable).IsChecked;
                if (i == 0)
                {
                    state = current;
                }
                else if (state != current)
                {
                    state = null;
                    break;
                }
            }
            // Children are left untouched so that a recomputed mixed state does not overwrite
            // them, while the update continues upward.
            SetIsChecked(state, false, true);
        }

        public IEnumerable<IResult> Execute()
        {
            // Without a callback an empty result sequence is returned rather than null.
            return execute == null ? new IResult[0] : execute(IsChecked);
        }
    }
}
