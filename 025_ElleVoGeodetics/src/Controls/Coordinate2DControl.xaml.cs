/*
 * A WPF user control that shows one 2D coordinate in a multi-line text box, either as
 * latitude/longitude or as easting/northing, depending on which of two radio buttons is checked.
 * Two two-way dependency properties hold the values, and their setters also store the last-set
 * value in Tag, which UpdateText and OnCopy read and convert to the shown form. Typing marks the
 * control dirty, and ParseText, run on focus changes and Tab, turns the lines back into a new
 * coordinate and sets both properties, with isUpdating guarding against re-entry through the
 * change callbacks. Tab, Shift+Tab and focus entry select the next or previous numeric value so it
 * can be typed over, while read-only mode blocks typing, cut and paste but keeps copy and Tab.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Input = System.Windows.Input;

using ElleVo.Common;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using ElleVo.Geodetics.Extensions;

namespace ElleVo.Geodetics.Controls
{
    public partial class Coordinate2DControl : UserControl
    {
        #region Dependency Properties

        /// <summary>
        /// Checked by the key, text-input, cut and paste handlers and by ParseText; false by
        /// default, so the control is editable unless told otherwise.
        /// </summary>
        public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register("IsReadOnly",
                                                                                                    typeof(bool),
                                                                                                    typeof(
                                                                                                        Coordinate2DControl),
                                                                                                    new
                                                                                                        PropertyMetadata(
                                                                                                            false));

        /// <summary>
        /// Two-way by default so coordinates produced by ParseText or paste flow back to the bound
        /// source; the change callback refreshes the text.
        /// </summary>
        public static readonly DependencyProperty Geographic2DProperty =
            DependencyProperty.Register("Geographic2D",
                                        typeof(Geographic2D),
                                        typeof(Coordinate2DControl),
                                        new FrameworkPropertyMetadata(new Geographic2D(),
                                                                      FrameworkPropertyMetadataOptions.
                                                                          BindsTwoWayByDefault,
                                                                      OnGeographic2DChanged));

        /// <summary>
        /// Mirror of Geographic2DProperty for the grid form; both properties are set together
        /// whenever either form is parsed or pasted.
        /// </summary>
        public static readonly DependencyProperty Projected2DProperty =
            DependencyProperty.Register("Projected2D",
                                        typeof(Projected2D),
                                        typeof(Coordinate2DControl),
                                        new FrameworkPropertyMetadata(new Projected2D(),
                                                                      FrameworkPropertyMetadataOptions.
                                                                          BindsTwoWayByDefault,
                                                                      OnProjected2DChanged));

        #endregion

        // declare this variable static so the selection is preserved when dock panels are added and sizes are recalculated
        private static bool entryInGeoCoord;

        /// <summary>
        /// True only while the constructor sets the radio buttons, so their Checked handlers do
        /// nothing then.
        /// </summary>
        private bool IsLoading;
        /// <summary>
        /// Re-entry guard shared by UpdateText and ParseText; property changes made while it is set
        /// do not rewrite the text box.
        /// </summary>
        private bool isUpdating;
        /// <summary>
        /// Set by a right mouse press so the focus gained from that click does not make ForwardGeo
        /// or ForwardGrid move the selection; cleared by cut, copy, paste and after each Tab.
        /// </summary>
        private bool preventMoveForward;
        /// <summary>
        /// Set by typing, Backspace, Delete, cut and plain-text paste; ParseText runs only while it
        /// is set and clears it, so unedited text is never re-parsed.
        /// </summary>
        private bool isDirty;

        public Coordinate2DControl()
        {
            // Must run first, since it creates textBox and the radio buttons used below.
            InitializeComponent();

            // These bindings on the text box take the clipboard commands so they can work with
            // whole coordinates and honour IsReadOnly; Copy has no CanExecute handler, so it stays
            // available in read-only mode.
            textBox.CommandBindings.Add(
                new CommandBinding(ApplicationCommands.Paste, OnPaste, CanPaste));
            textBox.CommandBindings.Add(
                new CommandBinding(ApplicationCommands.Copy, OnCopy, null));
            textBox.CommandBindings.Add(
                new CommandBinding(ApplicationCommands.Cut, OnCut, CanCut));

            try
            {
                // Keeps the radio-button Checked handlers from calling UpdateText and raising
                // GeoGridChanged while the initial state is set.
                IsLoading = true;

                // Every new control resets the shared static field from the preference; after
                // this, the display follows the radio buttons, and within this class the field is
                // read only through EntryInGeoCoord.
                entryInGeoCoord = CoordinatePreferences.DefaultCoordinateEntryFormat == CoordinateEntryFormat.Geographic;
                if (entryInGeoCoord)
                {
                    geoRadioButton.IsChecked = true;
                    gridRadioButton.IsChecked = false;
                }
                else
                {
                    geoRadioButton.IsChecked = false;
                    gridRadioButton.IsChecked = true;

                }

                // Called after the radio buttons are set because the tooltip text depends on which
                // one is checked.
                UpdateTextBoxToolTip();
            }
            catch
            {
            }
            finally
            {
                // Runs even when an exception above is swallowed, so the Checked handlers are
                // never left disabled.
                IsLoading = false;
            }
        }

        /// <summary>
        /// Static, so it reads or writes the one value shared by all instances; setting it does not
        /// change the radio buttons of a control that already exists.
        /// </summary>
        public static bool EntryInGeoCoord
        {
            get
            {
                return entryInGeoCoord;
            }
            set
            {
                entryInGeoCoord = value;
            }
        }

        /// <summary>
        /// Returns a masked string when SecurityViewModel.HidePosition is set; otherwise it names
        /// the working geographic CRS or the working projected CRS, with its code, depending on the
        /// checked radio button.
        /// </summary>
        private string FormatToolTip()
        {
            if (SecurityViewModel.HidePosition)
            {
                return "●●●●●●●●";
            }

            if (geoRadioButton.IsChecked.GetValueOrDefault())
            {
                return string.Format("CRS: {0} ({1})", Geodesy.Instance.Working.Geog2DCrsName, Geodesy.Instance.Working.Geog2DCrsCode);
            }

            return string.Format("CRS: {0} ({1})", Geodesy.Instance.Working.CrsName, Geodesy.Instance.Working.CrsCode);
        }

        private void UpdateTextBoxToolTip()
        {
            textBox.ToolTip = FormatToolTip();
        }

        public bool IsReadOnly
        {
            get { return (bool)GetValue(IsReadOnlyProperty); }
            set { SetValue(IsReadOnlyProperty, value); }
        }

        /// <summary>
        /// Bindings call SetValue directly, bypassing the CLR setter, so the callback sets the
        /// property again to copy the value into Tag and then rebuilds the text; setting an equal
        /// value raises no further change, so this does not loop. A null new value is ignored,
        /// leaving Tag and the text as they were.
        /// </summary>
        public static void OnGeographic2DChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var c = obj as Coordinate2DControl;

            var g2d = args.NewValue as Geographic2D;
            if (c != null && g2d != null)
            {
                var a = g2d.IsValid;
                c.Geographic2D = g2d;
                c.UpdateText();
            }
        }

        /// <summary>
        /// Same as OnGeographic2DChanged, for the grid form.
        /// </summary>
        public static void OnProjected2DChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var c = obj as Coordinate2DControl;

            var pnez = args.NewValue as Projected2D;
            if (c != null && pnez != null)
            {
                c.Projected2D = pnez;
                c.UpdateText();
            }
        }

        /// <summary>
        /// The setter also writes Tag, so Tag holds whichever of the two coordinates was set last,
        /// and that is what UpdateText converts and OnCopy copies.
        /// </summary>
        public Geographic2D Geographic2D
        {
            get { return GetValue(Geographic2DProperty) as Geographic2D; }
            set
            {
                SetValue(Geographic2DProperty, value);
                Tag = value;
            }
        }

        public Projected2D Projected2D
        {
            get { return GetValue(Projected2DProperty) as Projected2D; }
            set
            {
                SetValue(Projected2DProperty, value);
                Tag = value;
            }
        }

        /// <summary>
        /// Raised after either radio button becomes checked once construction has finished.
        /// </summary>
        public event EventHandler GeoGridChanged;

        public bool GeoSelected
        {
            // IsChecked is nullable; an indeterminate state counts as not selected.
            get { return geoRadioButton.IsChecked.GetValueOrDefault(); }
        }

        public bool GridSelected
        {
            get { return gridRadioButton.IsChecked.GetValueOrDefault(); }
        }

        /// <summary>
        /// Geo and grid handlers do the same work; the checked state they read decides which form
        /// UpdateText shows.
        /// </summary>
        private void geoRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            if (IsLoading)
                return;

            UpdateText();
            UpdateTextBoxToolTip();

            if (GeoGridChanged != null)
                GeoGridChanged(this, EventArgs.Empty);
        }

        private void gridRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            if (IsLoading)
                return;

            UpdateText();
            UpdateTextBoxToolTip();

            if (GeoGridChanged != null)
                GeoGridChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Shows Tag in the selected form, converting if needed. For example, with geo checked and
        /// a Projected2D in Tag, it calls ToGeographic2D and writes the result one value per line.
        /// If Tag holds neither type, the text is left unchanged.
        /// </summary>
        private void UpdateText()
        {
            // ParseText sets the first property while this flag is set, so the callback's
            // UpdateText call returns here and only the second assignment rewrites the text.
            if (isUpdating)
                return;

            try
            {
                isUpdating = true;

                if (geoRadioButton.IsChecked.GetValueOrDefault())
                {
                    var g2d = Tag as Geographic2D;
                    if (g2d == null)
                    {
                        var p2d = Tag as Projected2D;
                        if (p2d == null)
                            return;

                        g2d = p2d.ToGeographic2D();
                    }

                    // When the box has keyboard focus, the first value is selected again after the
                    // rewrite so the user can keep typing over it.
                    textBox.Text = g2d.ToFormattedString(Environment.NewLine);

                    // fix the position
                    if (textBox.IsKeyboardFocused)
                        ForwardGeo(null, 0, true);
                }
                else
                {
                    var p2d = Tag as Projected2D;
                    if (p2d == null)
                    {
                        var g2d = Tag as Geographic2D;
                        if (g2d == null)
                            return;

                        p2d = g2d.ToProjected2D();
                    }

                    textBox.Text = p2d.ToNativeUnitsFormattedString(Environment.NewLine);

                    // fix the position
                    if (textBox.IsKeyboardFocused)
                        ForwardGrid(null, 0, true);
                }
            }
            catch (Exception)
            {
                // A conversion or formatting exception replaces the text rather than leaving a
                // stale value.
                textBox.Text = "Invalid";
            }
            finally
            {
                isUpdating = false;
            }
        }

        /// <summary>
        /// Does nothing for unedited, read-only or empty text, or while an update is already
        /// running, so in those cases both properties keep their values.
        /// </summary>
        private void ParseText()
        {
            if (!isDirty || IsReadOnly)
                return;

            if (string.IsNullOrEmpty(textBox.Text))
                return;

            if (isUpdating)
                return;

            try
            {
                isUpdating = true;
                isDirty = false;

                // Splits on CR and LF separately and drops empty entries, so a CR LF pair adds no
                // blank line; the first remaining line is latitude or easting, the second is
                // longitude or northing, and any later lines are ignored.
                var lines =
                    textBox.Text.Split(Environment.NewLine.ToCharArray(),
                                       StringSplitOptions.RemoveEmptyEntries);

                if (geoRadioButton.IsChecked.GetValueOrDefault())
                {
                    // A missing second line leaves the default longitude of a new Geographic2D.
                    var g2d = new Geographic2D();

                    if (lines.Length > 0)
                        g2d.Lat = new Latitude(lines[0]);

                    if (lines.Length > 1)
                        g2d.Lon = new Longitude(lines[1]);

                    // The derived form is set while isUpdating is true, so its callback does not
                    // rewrite the text; clearing the flag before the final assignment lets that
                    // callback show the parsed value, with Tag left holding it.
                    Projected2D = g2d.ToProjected2D();

                    isUpdating = false;

                    Geographic2D = g2d;
                }
                else
                {
                    var p2d = new Projected2D();

                    if (lines.Length > 0)
                    {
                        // A line containing "n/a" or "invalid" marks its axis invalid; otherwise a
                        // letter e marks an easting and a letter n marks a northing on either
                        // line, with e tested first. For example, "4000000n" then "500000e" gives
                        // northing 4000000 and easting 500000, so the two lines may come in either
                        // order.
                        string a = lines[0].ToLowerInvariant();
                        if (a.Contains("n/a") || a.Contains("invalid"))
                        {
                            p2d.Easting = Length.Invalid;
                        }
                        else if (a.Contains('e'))
                        {
                            p2d.Easting = new Length(a.Replace("e", ""), Length.Projected2DUnitOfMeasureCode);
                        }
                        else if (a.Contains('n'))
                        {
                            p2d.Northing = new Length(a.Replace("n", ""), Length.Projected2DUnitOfMeasureCode);
                        }
                        else
                        {
                            // A line with no axis letter is taken by position, with the unit given
                            // by Length.Projected2DUnitOfMeasureCode.
                            p2d.Easting = Length.Parse(a, Length.Projected2DUnitOfMeasureCode);
                        }
                    }

                    if (lines.Length > 1)
                    {
                        string a = lines[1].ToLowerInvariant();
                        if (a.Contains("n/a") || a.Contains("invalid"))
                        {
                            p2d.Northing = Length.Invalid;
                        }
                        else if (a.Contains('e'))
                        {
                            p2d.Easting = new Length(a.Replace("e", ""), Length.Projected2DUnitOfMeasureCode);
                        }
                        else if (a.Contains('n'))
                        {
                            p2d.Northing = new Length(a.Replace("n", ""), Length.Projected2DUnitOfMeasureCode);
                        }
                        else
                        {
                            p2d.Northing = Length.Parse(a, Length.Projected2DUnitOfMeasureCode);
                        }
                    }

                    // Same ordering as the geographic branch: the derived form is set under the
                    // guard and the parsed form last.
                    Geographic2D = p2d.ToGeographic2D();

                    isUpdating = false;

                    Projected2D = p2d;
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                // Any exception while building the coordinate is thrown before either property is
                // set, so both keep their old values; isDirty is already cleared, so the same text
                // is not parsed again until it is edited.
                isUpdating = false;
            }
        }

        private void textBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // can control copy
            if (IsReadOnly && !(Input.Keyboard.Modifiers.HasFlag(ModifierKeys.Control)) && e.Key != Key.Tab)
            {
                // In read-only mode, every key is swallowed except Tab and keys pressed with Ctrl,
                // so copy shortcuts and focus moves still work.
                e.Handled = true;
            }

            // Backspace and Delete produce no text input event, so they have to mark the text
            // dirty here.
            if (!IsReadOnly && (e.Key == Key.Back || e.Key == Key.Delete))
                isDirty = true;
        }

        private void textBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (IsReadOnly)
            {
                e.Handled = true;
                return; // cannot enter data if read only
            }

            isDirty = true;
        }

        /// <summary>
        /// Leaving the box commits any edit through ParseText.
        /// </summary>
        private void textBox_LostFocus(object sender, RoutedEventArgs e)
        {
            ParseText();
        }

        /// <summary>
        /// Marks the text dirty so the removed characters are parsed later.
        /// </summary>
        private void OnCut(object sender, ExecutedRoutedEventArgs e)
        {
            preventMoveForward = false;
            isDirty = true;
        }

        /// <summary>
        /// Blocks cut only in read-only mode; otherwise CanExecute is left to the default handling.
        /// </summary>
        private void CanCut(object sender, CanExecuteRoutedEventArgs e)
        {
            if (IsReadOnly)
            {
                e.CanExecute = false;
                e.Handled = true;
            }
        }

        private void CanPaste(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = !IsReadOnly;
            e.Handled = true;
        }

        /// <summary>
        /// If the clipboard text parses as a projected or geographic coordinate, both properties
        /// are set from it and the text is rebuilt without inserting the raw text. Otherwise the
        /// raw text is pasted at the caret and marked dirty for a later parse; a clipboard without
        /// text does nothing.
        /// </summary>
        private void OnPaste(object target, ExecutedRoutedEventArgs e)
        {
            preventMoveForward = false;

            try
            {
                if (Clipboard.ContainsText())
                {
                    var crd = Coordinate.FromClipboard();
                    if (crd != null)
                    {
                        var p2d = crd as Projected2D;
                        if (p2d != null)
                        {
                            // The form not pasted is derived from the one that was, so both
                            // properties agree, and Tag ends up holding the geographic value.
                            Projected2D = p2d;
                            Geographic2D = p2d.ToGeographic2D();
                            UpdateText();
                            e.Handled = true;
                            return;
                        }
                        var g2d = crd as Geographic2D;
                        if (g2d != null)
                        {
                            Geographic2D = g2d;
                            Projected2D = g2d.ToProjected2D();
                            UpdateText();
                            e.Handled = true;
                            return;
                        }
                    }
                    textBox.Paste();
                    isDirty = true;
                }
            }
            catch (Exception ex)
            {
                // Clipboard or conversion failures are only traced, and the box is left as it was.
                Trace.WriteLine(string.Format("Paste exception. {0}", ex.Message));
            }
        }

        private void OnCopy(object target, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;
            preventMoveForward = false;

            // With no selection, the whole coordinate in Tag goes to the clipboard through
            // ToClipboard; with a selection, only the selected text is copied.
            if (string.IsNullOrEmpty(textBox.SelectedText))
            {
                var crd = Tag as Coordinate;
                // if there is no selected text, check the attached control to see if we can copy to the clip board.
                if (crd != null)
                {
                    crd.ToClipboard();
                }
            }
            else
            {
                textBox.Copy(); // inform the base command handler
            }
        }

        /// <summary>
        /// Tab commits the edit and moves the selection between values. The caret and line are read
        /// before ParseText because parsing can rewrite the text, and UpdateLayout refreshes line
        /// positions after that rewrite. When a helper selects a value it marks the key handled so
        /// focus stays in the box; past the last or first value the key is left unhandled and focus
        /// moves on.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Tab)
            {
                try
                {
                    var lineIndex = textBox.GetLineIndexFromCharacterIndex(textBox.CaretIndex);
                    var caret = textBox.CaretIndex;
                    ParseText();

                    var shift = (Keyboard.GetKeyStates(Key.LeftShift) & KeyStates.Down) > 0 ||
                                (Keyboard.GetKeyStates(Key.RightShift) & KeyStates.Down) > 0;

                    // update the layout if the size changed
                    this.UpdateLayout();

                    if (shift)
                    {
                        if (geoRadioButton.IsChecked.GetValueOrDefault())
                            BackwardGeo(e, caret);
                        else
                            BackwardGrid(e, lineIndex);
                    }
                    else
                    {
                        // Geo moves by character from the caret to the next number; grid moves to
                        // the next whole line, so it is given lineIndex + 1.
                        if (geoRadioButton.IsChecked.GetValueOrDefault())
                            ForwardGeo(e, caret);
                        else
                            ForwardGrid(e, lineIndex + 1);
                    }
                }
                catch (Exception)
                {
                }
                finally
                {
                    // Clears the flag so a right click suppresses only the next automatic move.
                    preventMoveForward = false;
                }
            }

            base.OnKeyDown(e);
        }

        /// <summary>
        /// Commits any pending edit, then selects the first value, or the last one when Shift is
        /// held, as on entry by Shift+Tab. For example, with geo text "45 30 N", Length is 7, so
        /// the backward scan starts at index 6 and selects "30".
        /// </summary>
        private void OnGotFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                e.Handled = true;

                var lineIndex = 0;
                var charIndex = 0;

                ParseText();

                // if the shift key is pressed with gotFocus, we are grabbing backwards
                if ((Keyboard.GetKeyStates(Key.LeftShift) & KeyStates.Down) > 0 ||
                    (Keyboard.GetKeyStates(Key.RightShift) & KeyStates.Down) > 0)
                {
                    charIndex = textBox.Text.Length - 1;
                    lineIndex = textBox.LineCount - 1;

                    if (geoRadioButton.IsChecked.GetValueOrDefault())
                        BackwardGeo(e, charIndex);
                    else
                        BackwardGrid(e, lineIndex, true);
                }
                else
                {
                    if (geoRadioButton.IsChecked.GetValueOrDefault())
                        ForwardGeo(e, charIndex, true);
                    else
                        ForwardGrid(e, lineIndex, true);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Returns the index of the first digit, '.', ',' or '-' at or after start, or -1 if there
        /// is none.
        /// </summary>
        private int IndexOfFirstNumberSpaceCommaMinus(string text, int start = 0)
        {
            return text.IndexOfAny("0123456789.,-".ToCharArray(), start);
        }

        /// <summary>
        /// The range '+' to '9' without '/' accepts '+', ',', '-', '.' and the digits; spaces,
        /// letters, symbols and line breaks count as separators between numbers.
        /// </summary>
        static bool IsNumeric(char c)
        {
            return c >= '+' && c <= '9' && c != '/';
        }

        /// <summary>
        /// Scans in three steps: past the number under the caret (unless entering), past
        /// separators, then across the next number, and selects it. For example, with text "45 30
        /// N" and caret 0, the scan skips "45", starts at 3 and selects "30"; with entering true,
        /// it selects "45". Nothing is selected when no number follows.
        /// </summary>
        private void ForwardGeo(RoutedEventArgs e, int charIndex, bool entering = false)
        {
            if (preventMoveForward)
                return;

            var text = textBox.Text;

            var index = charIndex;

            if (!entering)
            {
                // if the caret is on a number then select the entire number (skip ahead to the next control/space/letter)
                for (; index < text.Length; index++)
                {
                    if (IsNumeric(text.ElementAt(index)))
                        continue;
                    break;
                }
            }

            // skip any caret/space/letters
            for (; index < text.Length && !IsNumeric(text.ElementAt(index)); index++)
            {
            }

            // record the start of the number
            var startIndex = index;

            for (; index + 1 < text.Length && IsNumeric(text.ElementAt(index)); index++)
            {
            }

            if (index - startIndex > 0)
            {
                textBox.CaretIndex = startIndex;
                textBox.Select(startIndex, index - startIndex);

                if (e != null)
                    e.Handled = true;
            }
        }

        /// <summary>
        /// Mirror of ForwardGeo: it walks back over the current number and the separators, then
        /// over the previous number. For example, with text "45 30 N" and caret 4, it stops at
        /// index 1 and at -1, so count is 2 and "45" is selected from index 0.
        /// </summary>
        private void BackwardGeo(RoutedEventArgs e, int charIndex)
        {
            var text = textBox.Text;

            // if the caret is on a number then select the entire number (skip back to the prior control/space/letter)
            // skip any caret/space/letters
            var index = charIndex;
            for (; index >= 0; index--)
            {
                if (IsNumeric(text.ElementAt(index)))
                    continue;
                break;
            }
            for (; index >= 0 && !IsNumeric(text.ElementAt(index)); index--)
            {
            }

            // record the start of the number
            var startIndex = index;

            for (; index >= 0 && IsNumeric(text.ElementAt(index)); index--)
            {
            }

            var count = Math.Abs(index - startIndex);
            var charidx = index + 1;

            if (count > 0)
            {
                textBox.CaretIndex = charidx;
                textBox.Select(charidx, count);

                if (e != null)
                    e.Handled = true;

            }
        }

        /// <summary>
        /// Returns 0 followed by the position of each '\n' character itself, not the character
        /// after it.
        /// </summary>
        private List<int> IndexStartOfLines(string s)
        {
            var lines = new List<int>();
            lines.Add(0);
            for (var i = 0; i < s.Count(); i++)
            {
                if (s[i] == '\n')
                    lines.Add(i);
            }
            return lines;
        }

        /// <summary>
        /// Selects the value on line lineIndex of the split text. When entering, the line start is
        /// taken as 0; otherwise it is the first occurrence of that line's text in the whole text.
        /// A lineIndex past the last line selects nothing and leaves the event unhandled.
        /// </summary>
        private void ForwardGrid(RoutedEventArgs e, int lineIndex, bool entering = false)
        {
            if (preventMoveForward)
                return;
            IndexStartOfLines(textBox.Text);
            var allText = this.textBox.Text;
            var lines = this.textBox.Text.Split(
                Environment.NewLine.ToCharArray(),
                StringSplitOptions.RemoveEmptyEntries);

            if (lines.Count() > lineIndex)
            {
                var text = lines[lineIndex];
                var charStart = entering ? 0 : allText.IndexOf(text);

                // skip ahead to the first number  - IndexOfAny returns -1 if not found
                var first = 0;
                // A line of one character, or one starting with a character code of 40 or less, is
                // selected from its first character. Otherwise the selection starts at the first
                // digit, '.', ',' or '-', falling back to "N/A". For example, "x 12.5" gives first
                // 2 and count 4, so "12.5" is selected.
                if (text.Length > 1 &&
                    text.First() > 40) // more than just the '(10E)' that prefix the X and Y coords.
                {
                    first = IndexOfFirstNumberSpaceCommaMinus(text, 0);
                    if (first < 0)
                        first = text.IndexOf("N/A");
                }

                if (first < 0)
                    return;

                var count = text.Length - first;

                if (textBox.Text.Length >= charStart + first)
                {
                    textBox.CaretIndex = charStart + first;
                    if (count > 0 && textBox.Text.Length >= textBox.CaretIndex + count)
                    {
                        textBox.Select(textBox.CaretIndex, count);
                        var s = textBox.SelectedText;
                    }

                    if (e != null)
                        e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Uses the text box's own line positions. A normal Shift+Tab targets the line above
        /// lineIndex, while entering targets lineIndex itself, which is the last line. Nothing
        /// happens for lineIndex 0, so Shift+Tab from the first line leaves the key to normal focus
        /// movement.
        /// </summary>
        private void BackwardGrid(RoutedEventArgs e, int lineIndex, bool entering = false)
        {
            if (lineIndex > 0)
            {
                var charStart = textBox.GetCharacterIndexFromLineIndex(lineIndex - (entering ? 0 : 1));
                // GetLineText includes the line break, so it is trimmed to keep count covering
                // only the value.
                var text = textBox.GetLineText(lineIndex - (entering ? 0 : 1)).TrimEnd('\r', '\n');
                // check to see if the first char fo the string is a number.  If it is not, don't skip back to a number
                var first = 0;
                if (text.Length > 1 &&
                    text.First() > 40) // more than just the '(10E)' that prefix the X and Y coords.
                {
                    // Unlike ForwardGrid, there is no "N/A" fallback here, so a line with no
                    // digit, '.', ',' or '-' selects nothing.
                    first = IndexOfFirstNumberSpaceCommaMinus(text, 0);
                }

                if (first < 0)
                    return;

                var count = text.Length - first;

                if (textBox.Text.Length >= charStart + first)
                {
                    textBox.CaretIndex = charStart + first;
                    if (count > 0 && textBox.Text.Length >= textBox.CaretIndex + count)
                    {
                        textBox.Select(textBox.CaretIndex, count);
                    }

                    if (e != null)
                        e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Swallows the right press and sets preventMoveForward so the focus it gives does not
        /// trigger the forward selection in OnGotFocus; Focus is called only when the box is not
        /// already focused.
        /// </summary>
        private void textBox_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;

            preventMoveForward = true;

            if (!textBox.IsKeyboardFocusWithin)
            {
                textBox.Focus();
            }
        }
    }
}
