/*
 * Makes a TextBox's SelectionStart bindable in both directions. Selection changes in the box are
 * copied into the dependency property, and new bound values are pushed back into the box through
 * the property callback while a box is attached.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace ElleVo.NavViewCore.Expressions.Views
{
    public class BindableSelectionStartBehavior : Behavior<TextBox>
    {
        /// <summary>
        /// Defaults to 0. The callback runs only on a real value change, so an echo from the box
        /// ends the round trip.
        /// </summary>
        public static readonly DependencyProperty SelectionStartProperty = DependencyProperty.Register("SelectionStart", typeof(int), typeof(BindableSelectionStartBehavior), new PropertyMetadata(0, OnSelectionStartChanged));

        public int SelectionStart
        {
            get { return (int)GetValue(SelectionStartProperty); }
            set { SetValue(SelectionStartProperty, value); }
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.SelectionChanged += OnSelectionChanged;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.SelectionChanged -= OnSelectionChanged;
        }

        private void OnSelectionChanged(object sender, RoutedEventArgs e)
        {
            SelectionStart = AssociatedObject.SelectionStart;
        }

        private static void OnSelectionStartChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var behavior = d as BindableSelectionStartBehavior;

            // With no TextBox attached, a bound value is stored but not applied.
            if (behavior?.AssociatedObject != null)
            {
                behavior.AssociatedObject.SelectionStart = (int)e.NewValue;
            }
        }
    }
}
