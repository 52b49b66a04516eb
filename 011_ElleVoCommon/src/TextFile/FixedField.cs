/*
 * Holds one fixed-width column's settings (a width, an alignment and a field number) as plain
 * get/set properties. The fixed-width writers and parser walk the schema's FixedFields in list
 * order and read Width and Alignment from each.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace ElleVo.Common.TextFile {
    /// <summary>
    /// Bindable class for a fixed width field in the Text File Structure
    /// Allows user to select width and alignment
    /// </summary>
    public class FixedField {
        private int fieldNum;
        private int width;
        private TextAlignment alignment;
        public FixedField(FixedField other) {
            Width = other.Width;
            Alignment = other.Alignment;
        }

        /// <summary>
        /// A new field defaults to width 10 and right alignment.
        /// </summary>
        public FixedField() {
            Width = 10;
            Alignment = TextAlignment.Right;
        }

        public int FieldNum {
            get => fieldNum;
            set => fieldNum = value;
        }

        public int Width {
            get => width;
            set => width = value;
        }

        public TextAlignment Alignment {
            get => alignment;
            set => alignment = value;
        }

        /// <summary>
        /// Each access builds a fresh sequence of three (alignment, label) pairs in the order
        /// Right, Left, Center. Justify is not offered, and the writers throw for it.
        /// </summary>
        public static IEnumerable<Tuple<TextAlignment, string>> AlignmentOptions {
            get {
                yield return Tuple.Create(TextAlignment.Right, "Right");
                yield return Tuple.Create(TextAlignment.Left, "Left");
                yield return Tuple.Create(TextAlignment.Center, "Center");
            }
        }
    }
}
