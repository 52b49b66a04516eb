/*
 * Holds a tab index, a group index and an Int32Collection of control indices, plus an object
 * instance and a split-header flag. None of these raise change notifications.
 */
using Caliburn.Micro;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;

namespace ElleVo.Modules.Ribbon.Models
{
    public class QatItem
    {
        private Int32Collection _controlIndices;

        public QatItem()
        { }

        public QatItem(object instance, bool isSplitHeader)
        {
            Instance = instance;
            IsSplitHeader = isSplitHeader;
        }

        public int TabIndex { get; set; }

        public int GroupIndex { get; set; }

        public Int32Collection ControlIndices
        {
            get
            {
                // The collection is created on first read, so callers can add indices straight
                // away. If null is assigned, the next read creates a fresh empty collection.
                if (_controlIndices == null)
                {
                    _controlIndices = new Int32Collection();
                }

                return _controlIndices;
            }
            set
            {
                _controlIndices = value;
            }
        }

        /// <summary>
        /// Instance and IsSplitHeader are hidden from designer serialization, so such serializers
        /// write only the index values.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public object Instance { get; set; }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool IsSplitHeader { get; set; }
    }
}
