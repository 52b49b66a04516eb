using Caliburn.Micro;
using System.Collections;
using System.Collections.Generic;

namespace ElleVo.Modules.Ribbon.Models
{
    /// <summary>
    /// Ribbon group holding controls in priority order. Enumerating a group walks
    /// ControlDataCollection directly.
    /// </summary>
    public class GroupData : ControlData, IEnumerable<ControlData>
    {
        public GroupData()
        {
            ControlDataCollection = new BindableCollection<ControlData>();
        }

        /// <summary>
        /// Creates the child collection that Add, Remove and enumeration all use.
        /// </summary>
        public GroupData(string header)
            : base(header)
        {
            ControlDataCollection = new BindableCollection<ControlData>();
        }

        public ButtonData DialogBoxLauncherTool { get; set; }
        [System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content)]
        public IObservableCollection<ControlData> ControlDataCollection { get; private set; }

        /// <summary>
        /// Adds the items to the <see cref="ControlDataCollection"/> collection, using the <see cref="IHavePriority"/> interface
        /// to decide where in the tool collection to insert them. This enables plugins to splice their own entries
        /// into the main application menu.
        /// </summary>
        /// <param name="items">The items.</param>
        public void Add(params ControlData[] items)
        {
            items.Apply(ControlDataCollection.InsertByPriority);
        }

        /// <summary>
        /// Items not present are skipped without error.
        /// </summary>
        public void Remove(params ControlData[] items)
        {
            foreach (var item in items)
            {
                ControlDataCollection.Remove(item);
            }
        }

        public IEnumerator<ControlData> GetEnumerator()
        {
            return ControlDataCollection.GetEnumerator();
        }

        /// <summary>
        /// The non-generic enumerator forwards to the generic one, so both yield the same order.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
