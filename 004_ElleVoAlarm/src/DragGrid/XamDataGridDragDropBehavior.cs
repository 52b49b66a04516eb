/*
 * Lets rows of an Infragistics data grid be dragged onto other rows to rearrange a hierarchy of
 * alarm view models. When the behavior attaches, every row presenter becomes both a drag source
 * and a drop target as it loads. Drag start records the dragged row, drag over records the row
 * under the pointer and its visible index, and drop detaches the dragged alarm from its parent and
 * adds it at the new place. The fields dp, dragOver and overIndex carry this state from one drag
 * event to the next, so drop relies on the earlier two having run. A class-wide mouse-down handler
 * keeps clicks on already selected rows from reaching the grid.
 */
using ElleVo.Alarm.ViewModels;
using Infragistics.DragDrop;
using Infragistics.Windows;
using Infragistics.Windows.DataPresenter;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace DragGrid
{
    class XamDataGridDragDropBehavior : Behavior<DataPresenterBase>
    {

        #region Private Members
        private DataPresenterBase dataPresenter;
        /// <summary>
        /// Set in dragSource_DragStart to the presenter being dragged and read in OnRecordDragDrop.
        /// </summary>
        DataRecordPresenter dp;
        /// <summary>
        /// Row under the pointer at the last drag-over, or null when the pointer is not over a row.
        /// </summary>
        DataRecordPresenter dragOver;
        int currentIndex;
        /// <summary>
        /// Visible index of that row, or -1 when there is none; OnRecordDragDrop passes it to
        /// Insert.
        /// </summary>
        int overIndex;

        #endregion //Private Members



        #region Base class overrides
        static XamDataGridDragDropBehavior()
        {
            // If mouse down is on an already selected row, 
            // we do not want to disturb selection as we do not want to start a drag operation yet (drag is started during
            // a mouse down on an unselected element and a mouse move ex: dragAnd Drop tutorial videos)
            // One class handler, registered once, so it runs before the grid's own mouse-down handling.
            EventManager.RegisterClassHandler(typeof(XamDataGrid), UIElement.MouseLeftButtonDownEvent, new MouseButtonEventHandler(OnGridMouseLeftButtonDown));
        }

        /// <summary>
        /// The class handler runs for every XamDataGrid. It forwards the event to each behavior of
        /// this type attached to the sender, and each behavior then checks that the sender is its
        /// own grid.
        /// </summary>
        private static void OnGridMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            foreach (var behavior in Interaction.GetBehaviors((DependencyObject)sender).OfType<XamDataGridDragDropBehavior>())
            {
                behavior.XamDataGrid_MouseLeftButtonDown(sender, e);
            }
        }

        protected override void OnAttached()
        {
            base.OnAttached();

            this.dataPresenter = this.AssociatedObject;

            // The style is keyed by type, so it applies to every DataRecordPresenter inside the
            // grid and hooks its Loaded event.
            Style recordPresenterStyle = new Style(typeof(DataRecordPresenter));
            recordPresenterStyle.Setters.Add(new EventSetter(DataRecordPresenter.LoadedEvent, new RoutedEventHandler(this.OnRecordPresenterLoaded)));
            this.dataPresenter.Resources.Add(typeof(DataRecordPresenter), recordPresenterStyle);

            // The grid itself also accepts drops, not only its rows.
            DropTarget dropTarget = new DropTarget()
            {
                IsDropTarget = true
            };
            DragDropManager.SetDropTarget(this.dataPresenter, dropTarget);
        }

        private void OnRecordPresenterLoaded(object sender, RoutedEventArgs e)
        {
            var recordPresenter = sender as DataRecordPresenter;
            // Loaded can fire again for the same presenter, and this guard stops a second drag
            // source and duplicate event handlers from being attached.
            if (DragDropManager.GetDragSource(recordPresenter) != null)
            {
                return;
            }

            DragSource dragSource = new DragSource()
            {
                IsDraggable = true
            };

            dragSource.DragStart += dragSource_DragStart;
            dragSource.DragOver += OnDragOver;
            dragSource.Drop += OnRecordDragDrop;

            // Use the information in the XAML to locate the Drag template
            var window = Utilities.GetAncestorFromType(this.dataPresenter, typeof(Window), true) as Window;
            // The drag visual is looked up in the resources of the window that hosts the grid,
            // under the key "dragTemplate".
            dragSource.DragTemplate = window.Resources["dragTemplate"] as DataTemplate;
            DropTarget dropTarget = new DropTarget()
            {
                IsDropTarget = true
            };

            DragDropManager.SetDropTarget(recordPresenter, dropTarget);
            DragDropManager.SetDragSource(recordPresenter, dragSource);

        }

        void dragSource_DragStart(object sender, DragDropStartEventArgs e)
        {
            var dataRecordPresenter = e.DragSource as DataRecordPresenter;
            if (dataRecordPresenter != null)
            {
                this.dp = dataRecordPresenter;
                currentIndex = this.dp.Record.Index;
            }
        }

        void OnDragOver(object sender, DragDropMoveEventArgs e)
        {
            dragOver = e.DropTarget as DataRecordPresenter;

            if (dragOver != null)
            {
                overIndex = dragOver.Record.VisibleIndex;
            }
            else
            {
                overIndex = -1;
            }
        }

        void OnRecordDragDrop(object sender, DropEventArgs dragInfo)
        {
            // The grid's DataContext is the root of the hierarchy. The drop is ignored unless it
            // is a HierarchAlarmViewModel and the dragged item is an AlarmViewModel.
            var hierarchViewModel = this.dataPresenter.DataContext as HierarchAlarmViewModel;

            if (hierarchViewModel == null)
                return;

            var alarmViewModel = this.dp.DataRecord.DataItem as AlarmViewModel;

            if (alarmViewModel == null)
                return;

            var alarmParent = alarmViewModel.Parent as HierarchAlarmViewModel;

            // Dropping a row onto itself or outside any row leaves the hierarchy unchanged.
            if (this.dragOver == null || this.dragOver == this.dp)
            {
                return;
            }
            var dragOverViewModel = this.dragOver.DataRecord.DataItem as HierarchAlarmViewModel;

            // The drop is refused when the target's alarm is in the dragged alarm's All
            // collection.
            if (dragOverViewModel != null && alarmViewModel.Alarm.All.Contains(dragOverViewModel.Alarm))
            {
                return;
            }

            // Dropping onto the group that already holds the item changes nothing.
            if (dragOverViewModel != null && dragOverViewModel.Alarms.Contains(alarmViewModel))
            {
                return;
            }
            // The item is removed from its old parent before it is added, so it never sits in two
            // collections at once.
            alarmParent?.Remove (alarmViewModel);

            if (this.dragOver?.DataRecord != null)
            {
                // if the drag over is a drop record, add it to the root collection.
                if (this.dragOver.DataRecord.IsSpecialRecord)
                {
                    hierarchViewModel.Add(alarmViewModel);
                }
                else
                {

                    var parentAlarmViewModel = this.dragOver.DataRecord.DataItem as HierarchAlarmViewModel;

                    // if the hover over item is a sectional alarm view model (an alarm with other alarms)
                    if (parentAlarmViewModel != null)
                    {
                        parentAlarmViewModel.Add(alarmViewModel);
                    }
                    else
                    {
                        var realTimeAlarmViewModel = this.dragOver.DataRecord.DataItem as RealTimeAlarmViewModel;
                        // if the hover over item is an alarm
                        if (realTimeAlarmViewModel != null)
                        {
                            var realTimeParent = realTimeAlarmViewModel.Parent as HierarchAlarmViewModel;

                            // The dragged alarm becomes a sibling of the target. For example,
                            // dropping onto the row at visible index 3 inserts it at position 3 of
                            // that row's parent.
                            realTimeParent?.Insert(overIndex, alarmViewModel);
                        }
                    }
                }
            }
        }

        private void XamDataGrid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (this.dataPresenter.Equals(sender))
            {

                // Walks up from the clicked element to find the row that contains it.
                DataRecordPresenter dataRecordPresenter = (Utilities.GetAncestorFromType(e.OriginalSource as DependencyObject, typeof(DataRecordPresenter), true)) as DataRecordPresenter;
                if (dataRecordPresenter != null)
                {
                    if (dataRecordPresenter.IsSelected)
                    {
                        // Marking the click handled stops the grid from narrowing the selection to
                        // the clicked row, so every selected row is still selected when the drag
                        // starts.
                        e.Handled = true;
                        return;
                    }
                }
            }
        }
        #endregion //Base class overrides
    }
}
