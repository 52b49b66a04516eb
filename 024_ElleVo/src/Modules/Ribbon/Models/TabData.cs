/*
 * Models one ribbon tab: a header, a selection flag, a priority and a collection of groups that
 * can also be enumerated directly. Groups are inserted by priority. Add with a group name first
 * finds a group by Label, or creates an empty one, before adding controls to it. Header and
 * IsSelected notify only when the value changes, while Priority is a plain property read when the
 * tab is inserted by priority.
 */
using System.Linq;
using Caliburn.Micro;
using System.Collections;
using System.Collections.Generic;

namespace ElleVo.Modules.Ribbon.Models
{
    public class TabData : PropertyChangedBase, IHavePriority, IEnumerable<GroupData>
    {
        private string _header;
        private bool _isSelected;

        public TabData(string header)
        {
            Header = header;
            GroupDataCollection = new BindableCollection<GroupData>();
        }

        public string Header
        {
            get { return _header; }
            set
            {
                if (_header != value)
                {
                    _header = value;
                    NotifyOfPropertyChange("Header");
                }
            }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (_isSelected != value)
                {
                    _isSelected = value;
                    NotifyOfPropertyChange("IsSelected");
                }
            }
        }

        #region IHavePriority members
        public int Priority { get; set; }
        #endregion

        public IObservableCollection<GroupData> GroupDataCollection { get; private set; }

        /// <summary>
        /// Adds the items to the <see cref="GroupDataCollection"/> collection, using the <see cref="IHavePriority"/> interface
        /// to decide where in the tool collection to insert them. This enables plugins to splice their own entries
        /// into the main ribbon's application menu.
        /// </summary>
        /// <param name="items">The items.</param>
        public void Add(params GroupData[] items)
        {
            items.Apply(GroupDataCollection.InsertByPriority);
        }

        public void Add(string group, params ControlData[] items)
        {
            // The match is on exact Label. A group created here gets no Priority, Id, tooltip
            // title or icon, unlike groups made by FindOrCreateGroup.
            var groupData = GroupDataCollection.FirstOrDefault(i => i.Label == group);
            if (groupData == null)
            {
                groupData = new GroupData(group);
                Add(groupData);
            }

            // Controls go through GroupData.Add, so they too are placed by priority.
            groupData.Add(items);
        }

        public void Remove(params GroupData[] items)
        {
            foreach (var item in items)
            {
                // Removing a group that is not in the collection does nothing, because
                // Collection.Remove just returns false.
                GroupDataCollection.Remove(item);
            }
        }

        public IEnumerator<GroupData> GetEnumerator()
        {
            // This enumerates the live collection, so adding or removing groups during a foreach
            // throws InvalidOperationException.
            return GroupDataCollection.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
