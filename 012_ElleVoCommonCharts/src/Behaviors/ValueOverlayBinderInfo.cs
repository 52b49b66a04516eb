/*
 * Keeps one ValueOverlay series on a XamDataChart for each ValueOverlayViewModel in
 * ValueOverlaySource. AttachOwner takes the chart, borrows its DataContext and builds the series,
 * and DetachOwner removes them. When the source changes, the collection-changed subscription moves
 * to the new source and the series are rebuilt. Collection events add, remove or rebuild series.
 * Each series finds its axis by title and binds to its view model.
 */
using Infragistics.Controls.Charts;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace ElleVo.Common.Charts.Behaviors
{
    public class ValueOverlayBinderInfo : FrameworkElement
    {
        /// <summary>
        /// Owning chart; it is null while detached, and adds are skipped then.
        /// </summary>
        private XamDataChart xamDataChart;
        /// <summary>
        /// Maps each view-model item to its series so that a Remove event can find it; an item
        /// listed twice makes Add throw.
        /// </summary>
        private readonly Dictionary<object, ValueOverlay> valueOverlayObjectMapper;

        public static readonly DependencyProperty ValueOverlaySourceProperty = DependencyProperty.Register("ValueOverlaySource"
                                                                                       , typeof(IEnumerable)
                                                                                       , typeof(ValueOverlayBinderInfo)
                                                                                       , (new PropertyMetadata(null)));
        private const string ValueOverlaySourcePropertyName = "ValueOverlaySource";

        public ValueOverlayBinderInfo()
        {
            valueOverlayObjectMapper = new Dictionary<object, ValueOverlay>();
        }

        public void AttachOwner(XamDataChart chart)
        {
            if (xamDataChart != null)
                DetachOwner(xamDataChart);

            xamDataChart = chart;
            // Lets a ValueOverlaySource binding without its own source resolve against the chart's
            // DataContext.
            SetBinding(DataContextProperty, new Binding("DataContext") { Source = xamDataChart });

            if (ValueOverlaySource is INotifyCollectionChanged source)
            {
                // Removing first keeps a single subscription if OnPropertyChanged already
                // subscribed before attaching.
                source.CollectionChanged -= OnOverlayCollectionChanged;
                source.CollectionChanged += OnOverlayCollectionChanged;
            }
            // Series can't be built without a chart, so the whole source is built now.
            GenerateValueOverlays();
        }

        public void DetachOwner(XamDataChart owner)
        {
            if (ValueOverlaySource is INotifyCollectionChanged source)
                source.CollectionChanged -= OnOverlayCollectionChanged;

            foreach (var existingOverlay in valueOverlayObjectMapper.Values)
                xamDataChart?.Series.Remove(existingOverlay);

            // The chart is dropped before DataContext is cleared, so any rebuild set off by the
            // clearing adds nothing.
            xamDataChart = null;
            valueOverlayObjectMapper.Clear();
            ClearValue(DataContextProperty);
        }

        public IEnumerable ValueOverlaySource
        {
            get => (IEnumerable)GetValue(ValueOverlaySourceProperty);
            set => SetValue(ValueOverlaySourceProperty, value);
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            if (e.Property.Name == ValueOverlaySourcePropertyName)
            {
                // The handler moves to the new collection, so events from a replaced collection
                // are ignored.
                if(e.OldValue != null && e.OldValue is INotifyCollectionChanged)
                    (e.OldValue as INotifyCollectionChanged).CollectionChanged -= OnOverlayCollectionChanged;

                if (e.NewValue != null && e.NewValue is INotifyCollectionChanged)
                    (e.NewValue as INotifyCollectionChanged).CollectionChanged += OnOverlayCollectionChanged;

                // With no chart attached, the rebuild adds nothing because AddValueOverlay returns
                // at once. When the source is set to null, no rebuild runs, and existing series
                // stay until the next rebuild or detach.
                if (ValueOverlaySource != null)
                    GenerateValueOverlays();
            }
            base.OnPropertyChanged(e);
        }

        private void OnOverlayCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Add and Remove handle only the first changed item, which matches collections that
            // raise one event per item, such as ObservableCollection<T>. Replace, Move and Reset
            // rebuild everything.
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    var newItem = e.NewItems[0];
                    AddValueOverlay(newItem as ViewModels.ValueOverlayViewModel);
                    break;

                case NotifyCollectionChangedAction.Remove:
                    var oldItem = e.OldItems[0];
                    RemoveValueOverlay(oldItem as ViewModels.ValueOverlayViewModel);
                    break;

                case NotifyCollectionChangedAction.Replace:
                case NotifyCollectionChangedAction.Move:
                case NotifyCollectionChangedAction.Reset:
                    GenerateValueOverlays();
                    break;

                default:
                    break;
            }
        }

        private void RemoveValueOverlay(ViewModels.ValueOverlayViewModel overlaySource)
        {
            if (overlaySource == null)
                return;

            // The series leaves the chart and the map, then its values and bindings are cleared so
            // it stops following the view model.
            var valueOverlay = valueOverlayObjectMapper[overlaySource];
            xamDataChart.Series.Remove(valueOverlay);
            valueOverlayObjectMapper.Remove(overlaySource);

            UpdateValueOverlayProperties(valueOverlay, overlaySource, true);
        }

        private void AddValueOverlay(ViewModels.ValueOverlayViewModel overlaySource)
        {
            if (overlaySource == null || xamDataChart == null)
                return;

            var valueOverlay = CreateValueOverlay(overlaySource);
            xamDataChart.Series.Add(valueOverlay);
            valueOverlayObjectMapper.Add(overlaySource, valueOverlay);
        }

        private void GenerateValueOverlays()
        {
            // Rebuilds every series: each current series is removed, then one is added per item in
            // source order, skipping items of other types.
            foreach (var existingOverlay in valueOverlayObjectMapper.Values)
                xamDataChart?.Series.Remove(existingOverlay);

            valueOverlayObjectMapper.Clear();

            if (ValueOverlaySource == null)
                return;

            foreach (var item in ValueOverlaySource)
                AddValueOverlay(item as ViewModels.ValueOverlayViewModel);
        }

        private ValueOverlay CreateValueOverlay(ViewModels.ValueOverlayViewModel valueOverlaySource)
        {
            // Overlays get no legend entry.
            var valueOverlay = new ValueOverlay()
            {
                LegendItemVisibility = Visibility.Collapsed
            };

            UpdateValueOverlayProperties(valueOverlay, valueOverlaySource);

            return valueOverlay;
        }

        private void UpdateValueOverlayProperties(ValueOverlay valueOverlay, ViewModels.ValueOverlayViewModel valueOverlayViewModel, bool clearOnly = false)
        {
            if (valueOverlay == null)
                return;

            // Clearing first means no old axis, value or binding survives; with clearOnly the
            // method ends here, before the chart's axes are read.
            valueOverlay.ClearValue(ValueOverlay.AxisProperty);
            valueOverlay.ClearValue(ValueOverlay.ValueProperty);
            valueOverlay.ClearValue(Series.ThicknessProperty);
            valueOverlay.ClearValue(Series.BrushProperty);
            valueOverlay.ClearValue(Series.OpacityProperty);
            valueOverlay.ClearValue(Series.VisibilityProperty);

            if (clearOnly)
                return;

            // Takes the first chart axis whose Title equals AxisTitle; with no match the series
            // stays with nothing set.
            var axis = xamDataChart.Axes.FirstOrDefault(i => i.Title == valueOverlayViewModel.AxisTitle);
            if (axis == null)
                return;

            valueOverlay.Axis = axis;
            // Value and the four look properties bind to the view-model properties of the same
            // names.
            valueOverlay.SetBinding(ValueOverlay.ValueProperty, new Binding("Value") { Source = valueOverlayViewModel });
            valueOverlay.SetBinding(Series.ThicknessProperty, new Binding("Thickness") { Source = valueOverlayViewModel });
            valueOverlay.SetBinding(Series.BrushProperty, new Binding("Brush") { Source = valueOverlayViewModel });
            valueOverlay.SetBinding(Series.OpacityProperty, new Binding("Opacity") { Source = valueOverlayViewModel });
            valueOverlay.SetBinding(Series.VisibilityProperty, new Binding("Visibility") { Source = valueOverlayViewModel });
        }
    }
}
