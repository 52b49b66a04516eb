/*
 * Shows a projected coordinate as easting and northing text, one per line, formatted in its native
 * units. The bound Projected2D property drives the display through its change callback, while the
 * text returns to the coordinate only on focus loss after a key was released. Each parsed line may
 * be tagged with e or n to choose which axis it sets; untagged lines are read in easting then
 * northing order, with DefaultUoMCode passed to Length.Parse. When the value came from
 * DataContext, parsed values are also written into that object. Paste accepts a projected or
 * geographic coordinate from the clipboard, converting the latter, and Copy without a selection
 * copies the whole coordinate.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using ElleVo.Geodetics.Extensions;

namespace ElleVo.Geodetics.Controls
{
    /// <summary>
    ///     Interaction logic for Projected2DControl.xaml
    /// </summary>
    public partial class Projected2DControl
    {
        #region Dependency Properties

        /// <summary>
        ///     Identifies the DependencyProperty for the Projected2DProperty.
        /// </summary>
        public static readonly DependencyProperty Projected2DProperty =
            DependencyProperty.Register("Projected2D", typeof(Projected2D), typeof(Projected2DControl), new FrameworkPropertyMetadata(new Projected2D()
            , FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnGridCoordinateChanged));

        /// <summary>
        ///     Identifies the IsReadOnlyProperty DependencyProperty.
        /// </summary>
        public static readonly DependencyProperty IsReadOnlyProperty =
            DependencyProperty.Register("IsReadOnly", typeof(bool), typeof(Projected2DControl), new UIPropertyMetadata(false, OnIsReadOnlyChanged));

        /// <summary>
        /// Identifies the DefaultUnitsOfMeasureCodeProperty DependencyProperty.
        /// </summary>
        public static readonly DependencyProperty DefaultUoMCodeProperty =
            DependencyProperty.Register("DefaultUoMCode", typeof(LengthUnit), typeof(Projected2DControl), new UIPropertyMetadata(
                Length.Projected2DUnitOfMeasureCode, OnDefaultUoMCodeChanged));

        #endregion

        /// <summary>
        /// True once a Projected2D was taken from DataContext; ParseText then also writes results
        /// straight into that object.
        /// </summary>
        private bool setByDataContext;

        //Used to track user changes to the display string
        private bool isDirty;

        /// <summary>
        /// Creates a new instance of Projected2DControl
        /// </summary>
        public Projected2DControl()
        {
            InitializeComponent();
            textBox.CommandBindings.Add(new CommandBinding(ApplicationCommands.Paste, OnPaste));

            textBox.CommandBindings.Add(new CommandBinding(ApplicationCommands.Copy, OnCopy));
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            textBox.CommandBindings.Remove(new CommandBinding(ApplicationCommands.Paste, OnPaste));
            textBox.CommandBindings.Remove(new CommandBinding(ApplicationCommands.Copy, OnCopy));
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is Projected2D)
            {
                // The flag is set after the assignment, so the change callback raised here runs
                // before it is true.
                Projected2D = e.NewValue as Projected2D;
                setByDataContext = true;
            }
        }

        private static void OnGridCoordinateChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var control = obj as Projected2DControl;
            if (control == null)
            {
                return;
            }

            var value = args.NewValue as Projected2D;
            if (value == null)
            {
                return;
            }

            // Assigning back through the wrapper sets Tag, which OnCopy reads, before the text is
            // rebuilt.
            control.Projected2D = value;
            control.UpdateText();
        }

        /// <summary>
        /// Gets or sets the 2DProjectedCoordinate
        /// </summary>
        public Projected2D Projected2D
        {
            get => GetValue(Projected2DProperty) as Projected2D;
            set
            {
                SetValue(Projected2DProperty, value);
                Tag = value;
            }
        }

        /// <summary>
        /// Get or set IsReadonly property
        /// </summary>
        public bool IsReadOnly
        {
            get => (bool)GetValue(IsReadOnlyProperty);
            // SetCurrentValue changes the value without replacing a binding set on the property.
            set => SetCurrentValue(IsReadOnlyProperty, value);
        }

        /// <summary>
        /// Implements IsReadonly property changed.
        /// </summary>
        public static void OnIsReadOnlyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var coordinateControl = obj as Projected2DControl;
            if (coordinateControl == null)
            {
                return;
            }

            if (!(args.NewValue is bool) || args.NewValue == null)
            {
                return;
            }

            coordinateControl.SetCurrentValue(IsReadOnlyProperty, args.NewValue);


            // The inner text box follows this property, so a read-only control still allows
            // selection and copy.
            coordinateControl.textBox.IsReadOnly = coordinateControl.IsReadOnly;


        }

        /// <summary>
        /// Get or set DefaultUoMCode property
        /// </summary>
        public LengthUnit DefaultUoMCode
        {
            get => (LengthUnit)GetValue(DefaultUoMCodeProperty);
            set => SetCurrentValue(DefaultUoMCodeProperty, value);
        }

        /// <summary>
        /// Implements DefaultUoMCode property changed.
        /// </summary>
        public static void OnDefaultUoMCodeChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var coordinateControl = obj as Projected2DControl;
            if (coordinateControl == null)
            {
                return;
            }

            // Only a boxed int passes this check before the value is stored again.
            if (!(args.NewValue is int))
            {
                return;
            }

            coordinateControl.SetCurrentValue(DefaultUoMCodeProperty, args.NewValue);
        }



        /// <summary>
        /// Update the textbox with the projection coordianates and unitofmeasure
        /// </summary>
        public void UpdateText()
        {
            // Easting and northing are formatted in their native units and joined by a newline,
            // the separator ParseText splits on.
            textBox.Text = Projected2D.ToNativeUnitsFormattedString(Environment.NewLine);
        }

        /// <summary>
        /// Pasrse the values entered into the textboxes back into the coordinate fields
        /// </summary>
        public void ParseText()
        {
            // Parsing runs only after a key was released since the last parse, so a focus change
            // alone never rewrites the coordinate.
            if (!isDirty)
            {
                return;
            }
            isDirty = false;

            if (string.IsNullOrEmpty(textBox.Text))
            {
                return;
            }

            // Splitting on each newline character with empty entries removed turns a carriage
            // return and line feed pair into one break.
            var texts = textBox.Text.Split(Environment.NewLine.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

            // Parsing into a copy keeps the current values as fallbacks for any axis not entered,
            // and gives a new instance whose assignment raises the change callback.
            var temp = new Projected2D(Projected2D);

            if (texts.Length > 0)
            {
                // After lowercasing, a line containing e is an easting and one containing n a
                // northing, with the letter stripped before Length.Parse; for example "500000E"
                // sets the easting from "500000". An untagged first line is taken as the easting.
                var text = texts[0].ToLowerInvariant();
                if (text.Contains('e'))
                {
                    // The current axis value goes to Length.Parse along with the text and
                    // DefaultUoMCode.
                    temp.Easting = Length.Parse(text.Replace("e", ""), DefaultUoMCode, Projected2D.Easting);
                }
                else if (text.Contains('n'))
                {
                    temp.Northing = Length.Parse(text.Replace("n", ""), DefaultUoMCode, Projected2D.Northing);
                }
                else
                {
                    temp.Easting = Length.Parse(text, DefaultUoMCode, Projected2D.Easting);
                }
            }

            if (texts.Length > 1)
            {
                // An untagged second line is taken as the northing, so "4000000 N" and a bare
                // "4000000" on the second line both set the northing; two lines with the same tag
                // leave the later one in effect.
                var text = texts[1].ToLowerInvariant();
                if (text.Contains('e'))
                {
                    temp.Easting = Length.Parse(text.Replace("e", ""), DefaultUoMCode, Projected2D.Easting);
                }
                else if (text.Contains('n'))
                {
                    temp.Northing = Length.Parse(text.Replace("n", ""), DefaultUoMCode, Projected2D.Northing);
                }
                else
                {
                    temp.Northing = Length.Parse(text, DefaultUoMCode, Projected2D.Northing);
                }
            }

            // A coordinate supplied through DataContext is updated in place as well, so holders of
            // that object see the edit.
            if (setByDataContext && DataContext is Projected2D)
            {
                (DataContext as Projected2D).Easting = temp.Easting;
                (DataContext as Projected2D).Northing = temp.Northing;
            }

            // Assigning the new instance raises the change callback, which rewrites the text in
            // the standard format; an exception from Length.Parse leaves the method before this
            // point and keeps the old value.
            Projected2D = temp;
        }

        private void textBox_LostFocus(object sender, RoutedEventArgs e)
        {
            ParseText();
        }



        private void textBox_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            // Any released key, including navigation keys, marks the text as edited.
            isDirty = true;
        }
        #region Copy/Paste support

        private void OnPaste(object target, ExecutedRoutedEventArgs e)
        {
            // A read-only control returns without marking the command handled.
            if (IsReadOnly)
                return;
            try
            {
                if (Clipboard.ContainsText())
                {

                    //Custom Coordinate?
                    var coordinate = Coordinate.FromClipboard();
                    if (coordinate != null)
                    {
                        if (coordinate is Projected2D)
                        {
                            Projected2D = coordinate as Projected2D;
                            UpdateText();
                            e.Handled = true;
                            return;
                        }
                        else if (coordinate is Geographic2D)
                        {
                            // A geographic coordinate is converted with ToProjected2D before it
                            // replaces the value.
                            Projected2D = (coordinate as Geographic2D).ToProjected2D();
                            UpdateText();
                            e.Handled = true;
                            return;
                        }
                    }


                    // When the clipboard holds no coordinate object, the raw text is inserted and
                    // left for ParseText to read on focus loss.
                    textBox.Paste();
                    isDirty = true;
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(string.Format("Paste exception. {0}", ex.Message));
            }
        }

        private void OnCopy(object target, ExecutedRoutedEventArgs e)
        {
            // Marked handled on every path, so the only copies made are the two explicit ones
            // below.
            e.Handled = true;

            //Use the current selection if we have one
            if (string.IsNullOrEmpty(textBox.SelectedText))
            {
                //Custom Coordinate
                var coordinate = Tag as Coordinate;
                // With no selection the whole coordinate kept in Tag is copied; if Tag is not a
                // Coordinate nothing reaches the clipboard.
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
