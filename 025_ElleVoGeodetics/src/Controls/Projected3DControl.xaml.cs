/*
 * Shows a Projected3D coordinate as multi-line text in an inner text box and turns edited text
 * back into a coordinate. A change to the Projected3D dependency property reformats the text.
 * Edits are parsed only on focus loss or Tab, and only after the isDirty flag has been raised by
 * typing, Backspace or Delete, an emptied box or a plain-text paste. Copy and paste are rerouted
 * through command bindings so whole coordinates travel through the Coordinate clipboard helpers.
 * Pasted 2D projected or geographic positions are given zero elevation. Focus and Tab select the
 * value part of a line so it can be overtyped quickly.
 */
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using ElleVo.Geodetics.Extensions;
using System;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ElleVo.Geodetics.Controls
{
    public partial class Projected3DControl : UserControl
    {
        public Projected3DControl()
        {
            InitializeComponent();

            // Instance bindings on the text box intercept Paste and Copy ahead of its built-in
            // handling, so OnPaste and OnCopy decide what reaches the clipboard or the text.
            textBox.CommandBindings.Add(new CommandBinding(ApplicationCommands.Paste, OnPaste));
            textBox.CommandBindings.Add(new CommandBinding(ApplicationCommands.Copy, OnCopy));
        }

        /// <summary>
        /// The default is one Projected3D instance held in the metadata, and two-way binding by
        /// default lets values assigned after parsing or pasting flow back to a bound source.
        /// </summary>
        public static readonly DependencyProperty Projected3DProperty =
            DependencyProperty.Register("Projected3D", typeof(Projected3D), typeof(Projected3DControl),
            new FrameworkPropertyMetadata(new Projected3D(), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnProjected3DChanged));

        /// <summary>
        /// A null value, or a value that is not a Projected3D, is ignored and the shown text stays
        /// as it was. Any other new value is written back with SetCurrentValue and then formatted
        /// into the text box.
        /// </summary>
        public static void OnProjected3DChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var obj1 = obj as Projected3DControl;
            Projected3D value = args.NewValue as Projected3D;
            if (value == null || args.NewValue == null)
                return;

            obj1.SetCurrentValue(Projected3DProperty, args.NewValue);
            obj1.UpdateText();
        }

        /// <summary>
        /// The getter yields null rather than throwing when the stored value is not a Projected3D.
        /// </summary>
        public Projected3D Projected3D
        {
            get 
            { 
                return GetValue(Projected3DProperty) as Projected3D; 
            }
            set 
            {
                SetValue(Projected3DProperty, value);
                // Tag mirrors the value only when it is set through this setter.
                Tag = value;
            }
        }

        public static readonly DependencyProperty IsReadOnlyProperty =
            DependencyProperty.Register("IsReadOnly", typeof(bool), typeof(Projected3DControl),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnIsReadOnlyChanged));

        /// <summary>
        /// Non-bool values are ignored; otherwise the flag is copied to the inner text box, which
        /// is what blocks typing, while OnPaste and OnPreviewKeyDown read IsReadOnly themselves.
        /// </summary>
        public static void OnIsReadOnlyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var obj1 = obj as Projected3DControl;
            if (!(args.NewValue is bool) || args.NewValue == null)
                return;
            obj1.SetCurrentValue(IsReadOnlyProperty, args.NewValue);
            obj1.textBox.IsReadOnly = obj1.IsReadOnly;
        }

        public bool IsReadOnly
        {
            get
            {
                return (bool)GetValue(IsReadOnlyProperty);
            }
            set
            {
                SetValue(IsReadOnlyProperty, value);
            }
        }

        private void textBox_LostFocus(object sender, RoutedEventArgs e)
        {
            ParseText();
        }

        /// <summary>
        /// Records that the user edited the text since the last parse; without it every focus loss
        /// or Tab would reparse the formatted text and reassign Projected3D. ParseText clears it
        /// before parsing, so a failed parse is not retried until the text is edited again.
        /// </summary>
        private bool isDirty;
        private void textBox_TextInput(object sender, TextCompositionEventArgs e)
        {
            isDirty = true;
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // Deletions raise no text input, so they mark the text as edited here.
            if (!IsReadOnly && (e.Key == Key.Back || e.Key == Key.Delete))
                isDirty = true;
            base.OnPreviewKeyDown(e);
        }

        /// <summary>
        /// Any change that leaves the box empty counts as an edit, so the next parse resets the
        /// coordinate to a new Projected3D instead of keeping the old one.
        /// </summary>
        private void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            if (string.IsNullOrEmpty(textBox.Text))
                isDirty = true;
        }

        /// <summary>
        /// Writes each component on its own line; if formatting throws, the box shows "Invalid"
        /// rather than letting the exception escape the property-change callback.
        /// </summary>
        private void UpdateText()
        {
            try
            {
                textBox.Text = Projected3D.ToFormattedString(Environment.NewLine);
            }
            catch
            {
                textBox.Text = "Invalid";
            }
        }

        /// <summary>
        /// Assumes projected3D is being directly set and not bound
        /// </summary>
        private void ParseText()
        {
            // Lines are matched by letter first and by position second. Example: "E 500000", "N
            // 4100000", "H 12.5" lowercase to "e 500000", "n 4100000", "h 12.5"; the letters are
            // stripped, giving Easting and Northing in the projected unit and Height in the
            // elevation unit. A line with no letter falls back to its position: first Easting,
            // second Northing, third Depth. Lines past the third are ignored.
            if (!isDirty)
                return;
            isDirty = false;

            // An emptied box resets the coordinate to a fresh Projected3D without parsing.
            if (string.IsNullOrEmpty(textBox.Text))
            {
                Projected3D = new Projected3D();
                return;
            }

            try
            {
                // Every newline character is a separator and empty entries are dropped, so "\r\n"
                // pairs and blank lines do not shift which line counts as first, second or third.
                var split = textBox.Text.Split(Environment.NewLine.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                var proj = new Projected3D();

                if (split.Length > 0)
                {
                    // Lowercasing lets upper- or lower-case prefixes match, and a letter anywhere
                    // in the line selects the component.
                    var text = split[0].ToLowerInvariant();
                    if (text.Contains('e'))
                        proj.Easting = new Length(text.Replace("e", ""), Length.Projected2DUnitOfMeasureCode);
                    else if (text.Contains('n'))
                        proj.Northing = new Length(text.Replace("n", ""), Length.Projected2DUnitOfMeasureCode);
                    else
                        proj.Easting = Length.Parse(text, Length.Projected2DUnitOfMeasureCode);
                }

                if (split.Length > 1)
                {
                    var text = split[1].ToLowerInvariant();
                    if (text.Contains('e'))
                        proj.Easting = new Length(text.Replace("e", ""), Length.Projected2DUnitOfMeasureCode);
                    else if (text.Contains('n'))
                        proj.Northing = new Length(text.Replace("n", ""), Length.Projected2DUnitOfMeasureCode);
                    else
                        proj.Northing = Length.Parse(text, Length.Projected2DUnitOfMeasureCode);
                }

                if (split.Length > 2)
                {
                    var text = split[2].ToLowerInvariant();
                    // The third line uses d or h for Depth or Height, both in the elevation unit,
                    // and defaults to Depth.
                    if (text.Contains('d'))
                        proj.Depth = new Length(text.Replace("d", ""), Length.ElevationUnitOfMeasureCode);
                    else if (text.Contains('h'))
                        proj.Height = new Length(text.Replace("h", ""), Length.ElevationUnitOfMeasureCode);
                    else
                        proj.Depth = Length.Parse(text, Length.ElevationUnitOfMeasureCode);
                }

                //only set when parse success
                Projected3D = proj;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Clipboard content that Coordinate.FromClipboard recognises replaces the whole
        /// coordinate, whatever text is selected. Projected2D gets zero elevation, and Geographic2D
        /// is first projected with ToProjected2D. Anything else is pasted as ordinary text and
        /// marked dirty so the next focus loss or Tab parses it. Read-only mode returns before
        /// touching the clipboard, and any exception is traced and the paste dropped.
        /// </summary>
        private void OnPaste(object target, ExecutedRoutedEventArgs e)
        {
            if (IsReadOnly)
                return;
            try
            {
                if (System.Windows.Clipboard.ContainsText())
                {
                    var coordinate = Coordinate.FromClipboard();
                    if (coordinate != null)
                    {
                        var coord3D = coordinate as Projected3D;
                        if (coord3D != null)
                        {
                            Projected3D = coord3D;
                            UpdateText();
                            e.Handled = true;
                            return;
                        }
                        var coord2D = coordinate as Projected2D;
                        if (coord2D != null)
                        {
                            Projected3D = new Projected3D(coord2D, Length.FromElevation(0));
                            UpdateText();
                            e.Handled = true;
                            return;
                        }
                        var geo2D = coordinate as Geographic2D;
                        if (geo2D != null)
                        {
                            coord2D = geo2D.ToProjected2D();
                            Projected3D = new Projected3D(coord2D, Length.FromElevation(0));
                            UpdateText();
                            e.Handled = true;
                            return;
                        }
                    }

                    textBox.Paste();
                    isDirty = true;
                }
            }
            catch (System.Exception ex)
            {
                Trace.WriteLine(string.Format("Paste exception. {0}", ex.Message));
            }
        }
        private void OnCopy(object target, ExecutedRoutedEventArgs e)
        {
            // Marking the command handled at once keeps the text box's own copy from also running
            // after this handler.
            e.Handled = true;

            // With nothing selected the whole current coordinate is copied; otherwise only the
            // selected text is copied.
            if (string.IsNullOrEmpty(textBox.SelectedText))
            {
                var coordinate = Projected3D as Coordinate;
                if (coordinate != null)
                    coordinate.ToClipboard();
            }
            else
                textBox.Copy();
        }

        /// <summary>
        /// Puts the caret at index 2 and selects the rest of the first line after its first space:
        /// length = lineLength − 1 − spaceIndex. For an 11-character line with the space at index
        /// 1, that selects 9 characters from index 2. Nothing is selected when the length is not
        /// positive, and errors are swallowed so focus still lands.
        /// </summary>
        private void OnGotFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!string.IsNullOrEmpty(textBox.Text) && textBox.Text.Length > 2)
                {
                    textBox.CaretIndex = 2;
                    var lineText = textBox.GetLineText(0);
                    if (!string.IsNullOrEmpty(lineText))
                    {
                        var index = lineText.IndexOf(' ');
                        var length = lineText.Length - 1 - index;
                        if (length > 0)
                            textBox.Select(textBox.CaretIndex, length);
                    }
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Tab first parses pending edits, then moves to the line below the caret's line (found
        /// before parsing) and selects its value the same way OnGotFocus does. The key is marked
        /// handled only when that line exists and the text reaches past its first two characters;
        /// otherwise it is left unhandled.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Tab)
            {
                try
                {
                    var lineIndex = textBox.GetLineIndexFromCharacterIndex(textBox.CaretIndex);
                    ParseText();
                    if (textBox.LineCount > lineIndex + 1)
                    {
                        var charIndex = textBox.GetCharacterIndexFromLineIndex(lineIndex + 1);
                        var lineText = textBox.GetLineText(lineIndex + 1);
                        var index = lineText.IndexOf(' ');
                        var length = lineText.Length - 1 - index;
                        if (textBox.Text.Length > charIndex + 2)
                        {
                            textBox.CaretIndex = charIndex + 2;
                            if (length > 0)
                                textBox.Select(textBox.CaretIndex, length);
                            e.Handled = true;
                        }
                    }
                }
                catch
                {
                }
            }

            base.OnKeyDown(e);
        }
    }
}
