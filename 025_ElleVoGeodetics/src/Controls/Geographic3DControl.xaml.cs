/*
 * Shows the latitude and longitude of a three-dimensional geographic coordinate as two lines of
 * text, filled whenever the bound GeoCoordinate property changes. The change callback writes the
 * text unless the public updating flag is set, and it always clears that flag afterwards, so
 * setting it suppresses exactly one refresh. Key handlers keep the line break between the two
 * values: Return adds one when it is missing and Delete is blocked when it would remove one. Paste
 * is taken over entirely and accepts only LatLon XML text.
 */
using ElleVo.Common.Coordinates;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ElleVo.Geodetics.Controls
{
    /// <summary>
    ///     Interaction logic for Geographic3DControl.xaml
    /// </summary>
    public partial class Geographic3DControl
    {
        #region Dependency Properties

        /// <summary>
        ///     Identifies the DependencyProperty for the Geographic3DCoordinateProperty.
        /// </summary>
        public static readonly DependencyProperty GeoCoordinateProperty =
            DependencyProperty.Register("GeoCoordinate", typeof(Geographic3D), typeof(Geographic3DControl), new FrameworkPropertyMetadata(default(Geographic3D)
            , FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnGeoCoordinateChanged));

        #endregion

        //used to track user changes to the display string
        private bool isDirty = false;

        /// <summary>
        /// Set true only while the change callback writes the text box.
        /// </summary>
        public bool loading = false;

        /// <summary>
        /// Becomes true on the first assignment through the GeoCoordinate setter and is never reset
        /// here.
        /// </summary>
        public bool geoEntered = false;

        /// <summary>
        /// When true, the next change callback leaves the text alone; the callback then resets it
        /// to false.
        /// </summary>
        public bool updating = false;

        public Geographic3DControl()
        {
            InitializeComponent();
            // add the paste
            textBox1.CommandBindings.Add(new CommandBinding(ApplicationCommands.Paste, OnPaste));
        }


        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            textBox1.CommandBindings.Remove(new CommandBinding(ApplicationCommands.Paste, OnPaste));
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is Geographic3D)
            {
                GeoCoordinate = e.NewValue as Geographic3D;
            }
        }

        /// <summary>
        ///     Called when property GeographicCoordinateProperty changes
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="args"></param>
        public static void OnGeoCoordinateChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var control = obj as Geographic3DControl;

            // The updating flag is cleared after this block whichever branch runs, so one
            // suppressed refresh does not carry over to the next change.
            if (!control.updating)
            {
                if (!(args.NewValue is Geographic3D))
                {
                    return;
                }

                var value = args.NewValue as Geographic3D;
                // Tag holds the full coordinate, including any height, even though the text shows
                // only latitude and longitude.
                control.Tag = value;

                control.loading = true;
                // A new Geographic3D with only Lat and Lon set drops the height from the display,
                // and every comma in its string form becomes a line break, putting each value on
                // its own line.
                control.textBox1.Text = new Geographic3D { Lat = value.Lat, Lon = value.Lon }.ToString().Replace(',', '\n');
                control.loading = false;
            }
            control.updating = false;
        }

        /// <summary>
        ///     Gets or sets the 3D geographic coordinate
        /// </summary>
        public Geographic3D GeoCoordinate
        {
            get => GetValue(GeoCoordinateProperty) as Geographic3D;
            set
            {
                geoEntered = true;
                SetValue(GeoCoordinateProperty, value);
            }
        }

        private void textBox1_LostFocus(object sender, RoutedEventArgs e)
        {
        }


        /// <summary>
        /// Marks the text as edited by the user
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void textBox1_TextInput(object sender, TextCompositionEventArgs e)
        {
            //user is entering coordinates
            isDirty = true;
        }

        private void textBox1_KeyDown(object sender, KeyEventArgs e)
        {
            // If the text holds no line break yet, Return appends one so a second value can be
            // entered below the first.
            if (e.Key == Key.Return)
            {
                //user didn't type anything; add a new line
                if (!textBox1.Text.Contains('\n'))
                {
                    textBox1.Text += '\n';
                }
            }
        }

        private void textBox1_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            //if the user is editing the value we don't want to overwrite their input
            isDirty = true;
            // Delete is suppressed whenever it would remove the line break, either inside the
            // selection or just after the caret, so the two values stay on separate lines.
            if (e.Key == Key.Delete)
            {
                //can't delete the Enter key.
                TextBox textBox = sender as TextBox;
                var selectedText = textBox.SelectedText;
                if (selectedText.Length > 0)
                {
                    if (selectedText.Contains('\n'))
                    {
                        e.Handled = true;
                    }
                }
                else
                {
                    var index = textBox.CaretIndex;
                    // The caret can sit after the last character, where there is nothing to delete
                    // and no index to read.
                    if (index < textBox.Text.Length)
                    {
                        if (textBox.Text[index] == '\n')
                        {
                            e.Handled = true;
                        }
                    }
                }
            }
        }

        #region Copy/Paste support

        private void OnPaste(object target, ExecutedRoutedEventArgs e)
        {

            // Handled before any check, so the text box never inserts plain clipboard text; only
            // LatLon XML has any effect.
            e.Handled = true;
            if (Clipboard.ContainsText())
            {
                StringBuilder text = new StringBuilder(Clipboard.GetText());

                // Only text starting with a LatLon element is tried, and it is read as a
                // Geographic2D whose values are shown one per line.
                if (text.ToString().StartsWith("<LatLon"))
                {
                    try
                    {
                        var xml = System.Xml.Linq.XElement.Parse(text.ToString());
                        var value = new Geographic2D(xml);

                        textBox1.Text = value.ToString().Replace(',', '\n');

                        // XML that fails to parse is ignored and the text stays as it was.
                        isDirty = true;
                    }
                    catch { }
                }
            }
        }

        #endregion
    }
}
