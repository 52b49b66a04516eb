/*
 * Makes a TextBox's SelectionLength bindable in both directions. When the user changes the
 * selection, the handler copies the box's length into the dependency property. When the bound
 * value changes, the property callback pushes it into the box if one is attached.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace ElleVo.NavViewCore.Expressions.Views
{
    public class BindableSelectionLengthBehavior : Behavior<TextBox>
    {
        /// <summary>
        /// Defaults to 0. WPF calls the callback only when the value actually changes, so the box
        /// echoing back the same length does not loop.
        /// </summary>
        public static readonly DependencyProperty SelectionLengthProperty = DependencyProperty.Register("SelectionLength", typeof(int), typeof(BindableSelectionLengthBehavior), new PropertyMetadata(0, OnSelectionLengthChanged));

        public int SelectionLength
        {
            get { return (int)GetValue(SelectionLengthProperty); }
            set { SetValue(SelectionLengthProperty, value); }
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
            SelectionLength = AssociatedObject.SelectionLength;
        }

        private static void OnSelectionLengthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var behavior = d as BindableSelectionLengthBehavior;

            // With no TextBox attached, a bound value is stored but not applied.
            if (behavior?.AssociatedObject != null)
            {
                behavior.AssociatedObject.SelectionLength = (int)e.NewValue;
            }
        }
    }
}
