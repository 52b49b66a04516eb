/*
 * Shows a two-dimensional geographic coordinate as editable text, with latitude on the first line
 * and longitude on the second. The bound Geographic2D dependency property is the single source of
 * truth: its change callback rewrites the text, and edits flow back only when the text box loses
 * focus after a key was released, which sets the isDirty flag. Paste accepts either a coordinate
 * object from the clipboard, converting a projected one to geographic, or plain text that is
 * parsed later. The setter mirrors the value into Tag, which Copy reads to put the whole
 * coordinate on the clipboard when nothing is selected.
 */
using ElleVo.Common.Coordinates;
using ElleVo.Geodetics.Extensions;
using System;
using System.Diagnostics;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ElleVo.Geodetics.Controls
{
    /// <summary>
    ///     Interaction logic for Geographic2DControl.xaml
    /// </summary>
    public partial class Geographic2DControl
    {
        #region Dependency Properties

        /// <summary>
        ///     Identifies the DependencyProperty for the Geographic2DProperty.
        /// </summary>
        public static readonly DependencyProperty Geographic2DProperty =
            DependencyProperty.Register("Geographic2D", typeof(Geographic2D), typeof(Geographic2DControl), new FrameworkPropertyMetadata(default(Geographic2D)
            , FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnGeoCoordinateChanged));

        #endregion

        /// <summary>
        ///     Used to track user changes to the display string
        /// </summary>
        private bool isDirty;

        /// <summary>
        ///     Create a new instance of Geographic2DControl
        /// </summary>
        public Geographic2DControl()
        {
            // The command bindings go on the inner text box so they run before its built-in
            // clipboard handling and can replace it.
            InitializeComponent();
            // Setup paste
            textBox.CommandBindings.Add(new CommandBinding(ApplicationCommands.Paste, OnPaste));
            // add the copy
            textBox.CommandBindings.Add(new CommandBinding(ApplicationCommands.Copy, OnCopy));
        }


        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            textBox.CommandBindings.Remove(new CommandBinding(ApplicationCommands.Paste, OnPaste));
        }

        /// <summary>
        /// Lets the control be used without a binding: a Geographic2D placed in DataContext becomes
        /// the displayed value, and any other DataContext is ignored.
        /// </summary>
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is Geographic2D)
            {
                Geographic2D = e.NewValue as Geographic2D;
            }
        }

        /// <summary>
        ///     Called when property GeographicCoordinateProperty changes
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="args"></param>
        public static void OnGeoCoordinateChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            // The callback is static and shared by every instance, so the control being changed
            // comes from the sender.
            var control = obj as Geographic2DControl;
            if (control == null)
            {
                return;
            }

            // A null new value leaves the old text on screen rather than clearing it.
            var value = args.NewValue as Geographic2D;
            if (value == null)
            {
                return;
            }

            // Assigning back through the wrapper keeps Tag in step with the property, so a copy
            // without a selection uses the latest coordinate.
            control.Geographic2D = value;
            control.UpdateText();
        }

        /// <summary>
        ///     2D Geographic Coordinate
        /// </summary>
        public Geographic2D Geographic2D
        {
            get => GetValue(Geographic2DProperty) as Geographic2D;
            set
            {
                SetValue(Geographic2DProperty, value);
                Tag = value;
            }
        }

        /// <summary>
        ///     Update the values in the 2 text boxes for lat and lon
        /// </summary>
        public void UpdateText()
        {
            // Uses the Latitude and Longitude string forms one per line, the same layout ParseText
            // splits on.
            var text = new StringBuilder(Geographic2D.Lat.ToString());
            text.AppendLine();
            text.Append(Geographic2D.Lon.ToString());
            textBox.Text = text.ToString();
            // Text written here is not a user edit, so a later focus loss does not parse it back.
            isDirty = false;
        }

        /// <summary>
        ///     Parse the values in the custom textbox back to to the Geographic2D
        /// </summary>
        public void ParseText()
        {
            // Skips parsing when no key was released since the last update, so a plain focus
            // change never rewrites the coordinate.
            if (!isDirty)
            {
                return;
            }
            // Cleared before parsing, so text that fails to parse is not tried again until another
            // key is pressed.
            isDirty = false;

            if (string.IsNullOrEmpty(textBox.Text))
            {
                return;
            }
            try
            {
                // Splitting on each newline character with empty entries removed treats a carriage
                // return and line feed pair as one break; for example "51.5" and "-0.12" on two
                // lines give two entries.
                var texts = textBox.Text.Split(Environment.NewLine.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

                // Works on a copy so the bound instance stays unchanged if a later parse throws,
                // and so the assignment below is a new value that raises the change callback and
                // reformats the text.
                var temp = new Geographic2D(Geographic2D);

                if (texts.Length > 0)
                {
                    temp.Lat = new Common.Units.Latitude(texts[0]);
                }

                if (texts.Length > 1)
                {
                    temp.Lon = new Common.Units.Longitude(texts[1]);
                }

                // A single line updates only the latitude; the longitude is kept from the copied
                // coordinate.
                Geographic2D = temp;
            }
            catch { }
        }

        #region Events

        /// <summary>
        /// Any released key, including arrow keys, counts as an edit.
        /// </summary>
        private void textBox_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            isDirty = true;
        }

        private void textBox_LostFocus(object sender, RoutedEventArgs e)
        {
            ParseText();
        }

        #endregion

        #region Copy/Paste support

        /// <summary>
        ///     Invoked by the cut/paste operation
        /// </summary>
        /// <param name="target"></param>
        /// <param name="e"></param>
        private void OnPaste(object target, ExecutedRoutedEventArgs e)
        {
            try
            {
                // Non-text clipboard content is ignored and the paste is left unhandled.
                if (Clipboard.ContainsText())
                {

                    //Custom Coordinate?
                    var coordinate = Coordinate.FromClipboard();
                    if (coordinate != null)
                    {
                        // A projected coordinate is converted with ToGeographic2D before it
                        // replaces the value.
                        if (coordinate is Projected2D projected2D)
                        {
                            Geographic2D = projected2D.ToGeographic2D();
                            UpdateText();
                            e.Handled = true;
                            return;
                        }
                        if (coordinate is Geographic2D)
                        {
                            Geographic2D = coordinate as Geographic2D;
                            UpdateText();
                            e.Handled = true;
                            return;
                        }
                    }


                    // When the clipboard holds no coordinate object, the raw text is inserted and
                    // marked dirty so ParseText reads it on focus loss.
                    textBox.Paste();
                    isDirty = true;
                }
            }
            catch (Exception ex)
            {
                // Clipboard errors are only traced; the text and value are left as they were.
                Trace.WriteLine(string.Format("Paste exception. {0}", ex.Message));
            }
        }

        private void OnCopy(object target, ExecutedRoutedEventArgs e)
        {
            // Marked handled on every path, so the text box's own copy never runs beyond the
            // explicit call below.
            e.Handled = true;

            //Use the current selection if we have one
            if (string.IsNullOrEmpty(textBox.SelectedText))
            {
                //Custom Coordinate
                var coordinate = Tag as Coordinate;
                // With nothing selected, the whole coordinate kept in Tag is copied; if Tag is not
                // a Coordinate nothing is copied.
                if (coordinate != null)
                {
                    coordinate.ToClipboard();
                    return;
                }
            }
            else
            {
                textBox.Copy();
            }
        }

        #endregion
    }
}
