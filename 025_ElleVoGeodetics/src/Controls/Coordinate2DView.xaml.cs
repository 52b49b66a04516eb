using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using ElleVo.Geodetics.ViewModels;
using ElleVo.Common.Coordinates;
using System.Windows.Input;
using System.Diagnostics;

namespace ElleVo.Geodetics.Controls
{
    public partial class Coordinate2DView : UserControl
    {
        /// <summary>
        /// The editable state is pushed into each of the four text boxes whenever IsReadOnly
        /// changes.
        /// </summary>
        private static void OnIsReadOnlyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Coordinate2DView c2v = d as Coordinate2DView;
            bool isReadOnly = (bool)e.NewValue;
            if (c2v != null)
            {
                c2v.lat.IsReadOnly = isReadOnly;
                c2v.lon.IsReadOnly = isReadOnly;
                c2v.east.IsReadOnly=isReadOnly;
                c2v.north.IsReadOnly=isReadOnly;
            }
        }

        public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register("IsReadOnly", typeof(bool), typeof(Coordinate2DView), new FrameworkPropertyMetadata(false,FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnIsReadOnlyChanged));
        public bool IsReadOnly
        {
            get { return (bool)GetValue(IsReadOnlyProperty); }
            set { SetValue(IsReadOnlyProperty, value); }
        }
        
        public Coordinate2DView()
        {
            InitializeComponent();
            // Each text box gets its own bindings, so whole-coordinate copy and paste run before
            // the text box's built-in handling.
            UpdateCommandBinding(lat);
            UpdateCommandBinding(lon);
            UpdateCommandBinding(north);
            UpdateCommandBinding(east);
        }

        private void UpdateCommandBinding(UIElement element)
        {
            element.CommandBindings.Add(new CommandBinding(ApplicationCommands.Paste, OnPaste, CanPaste));
            element.CommandBindings.Add(new CommandBinding(ApplicationCommands.Copy, OnCopy));
            // Cut has no execute handler; CanCut only blocks it, and when editable the text box
            // performs the cut itself.
            element.CommandBindings.Add(new CommandBinding(ApplicationCommands.Cut, null, CanCut));
        }

        private void CanPaste(object sender, CanExecuteRoutedEventArgs e)
        {
            // Marking the event handled stops the text box's own CanExecute from enabling paste in
            // read-only mode.
            e.CanExecute = !IsReadOnly;
            e.Handled = true;
        }

        private void OnPaste(object target, ExecutedRoutedEventArgs e)
        {
            try
            {
                if (Clipboard.ContainsText())
                {
                    // Tries to read a whole coordinate; when that fails the text is pasted as
                    // plain text.
                    var coord = Coordinate.FromClipboard();
                    if (coord != null)
                    {
                        // With no Coordinate2DViewModel the paste is dropped entirely, not even
                        // passed to the text box.
                        if (!(DataContext is Coordinate2DViewModel vm))
                        {
                            return;
                        }

                        if (coord is Projected2D proj)
                        {
                            vm.UpdateCurrentValue(proj);
                            e.Handled = true;
                            return;
                        }
                        else if (coord is Geographic2D geo)
                        {
                            vm.UpdateCurrentValue(geo);
                            e.Handled = true;
                            return;
                        }
                    }

                    // If we fall through to here we weren't able to convert the text version of the text coordinates so we
                    // are just expecting the textbox to handle it.
                    TextBox textBox = target as TextBox;
                    if (textBox != null)
                    {
                        textBox.Paste();
                    }
                }
            }
            catch(System.Exception ex)
            {
                // Clipboard access can throw when another process holds it, so errors are only
                // traced.
                Trace.WriteLine($"Paste exception. {ex.Message}");
            }
        }

        /// <summary>
        /// If text is selected in one of the ordinate boxes then allow the textbox to handle it. If no
        /// text is selected then we want to copy both ordinates as text.
        /// </summary>
        /// <param name="target"></param>
        /// <param name="e"></param>
        private void OnCopy(object target, ExecutedRoutedEventArgs e)
        {
            TextBox textBox = target as TextBox;
            if (textBox != null)
            {
                var vm = DataContext as Coordinate2DViewModel;
                if (vm == null)
                {
                    return;
                }
                // With an empty selection and a null value, the event stays unhandled and normal
                // copy follows.
                if (String.IsNullOrEmpty(textBox.SelectedText))
                {
                    // If no text is selected then we are just copying the whole set of values
                    var value = vm.GetCurrentValue();
                    if (value != null)
                    { 
                        value.ToClipboard();
                        e.Handled = true;
                        return;
                    }
                }
                else
                {
                    textBox.Copy();
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// You can't cut a read only set of values so we need to prevent the command from executing if they set read only for the control.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CanCut(object sender, CanExecuteRoutedEventArgs e)
        {
            // When editable, the event is left unhandled so the text box decides whether cut is
            // allowed.
            if (IsReadOnly)
            {
                e.CanExecute = false;
                e.Handled = true;
            }
        }

        /// <summary>
        /// Kill the right mouse button click context menu
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnPreviewMouseRightDown(object sender, MouseButtonEventArgs e)
        {
            // Handling the preview event suppresses the default text box context menu.
            e.Handled = true;
        }
    }
}
