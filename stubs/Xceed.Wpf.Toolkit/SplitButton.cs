// Stand-in for Xceed.Wpf.Toolkit: a button showing Content that opens a drop-down with DropDownContent.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;

namespace Xceed.Wpf.Toolkit
{
    /// <summary>
    /// Shows its Content like a ContentControl; a left click toggles <see cref="IsOpen"/>, which
    /// opens a popup below the button holding <see cref="DropDownContent"/>. The popup closes when
    /// the user clicks elsewhere, and callers close it by setting IsOpen to false.
    /// </summary>
    public class SplitButton : ContentControl
    {
        public static readonly DependencyProperty DropDownContentProperty = DependencyProperty.Register(
            nameof(DropDownContent), typeof(object), typeof(SplitButton), new PropertyMetadata(null, OnDropDownContentChanged));

        public static readonly DependencyProperty IsOpenProperty = DependencyProperty.Register(
            nameof(IsOpen), typeof(bool), typeof(SplitButton),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        private readonly Popup popup;
        private readonly ContentPresenter dropDownPresenter;

        public SplitButton()
        {
            dropDownPresenter = new ContentPresenter();
            popup = new Popup
            {
                PlacementTarget = this,
                Placement = PlacementMode.Bottom,
                StaysOpen = false,
                Child = new Border
                {
                    Background = SystemColors.ControlBrush,
                    BorderBrush = SystemColors.ActiveBorderBrush,
                    BorderThickness = new Thickness(1),
                    Child = dropDownPresenter
                }
            };
            popup.SetBinding(Popup.IsOpenProperty, new Binding(nameof(IsOpen)) { Source = this, Mode = BindingMode.TwoWay });

            // The popup is a logical child, so the drop-down content inherits DataContext and its
            // routed events reach this button's ancestors.
            AddLogicalChild(popup);
        }

        public object DropDownContent
        {
            get => GetValue(DropDownContentProperty);
            set => SetValue(DropDownContentProperty, value);
        }

        public bool IsOpen
        {
            get => (bool)GetValue(IsOpenProperty);
            set => SetValue(IsOpenProperty, value);
        }

        protected override System.Collections.IEnumerator LogicalChildren
        {
            get
            {
                var children = new System.Collections.ArrayList();
                var baseChildren = base.LogicalChildren;
                while (baseChildren != null && baseChildren.MoveNext())
                    children.Add(baseChildren.Current);
                children.Add(popup);
                return children.GetEnumerator();
            }
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            if (!e.Handled)
            {
                IsOpen = !IsOpen;
                e.Handled = true;
            }
        }

        private static void OnDropDownContentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((SplitButton)d).dropDownPresenter.Content = e.NewValue;
        }
    }
}
