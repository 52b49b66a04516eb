/*
 * Builds a text block from runs added by AddContent, AddDateTime and AddLineBreak; the other
 * content kinds throw NotSupportedException. Each run keeps a function that yields its text when
 * the block is wrapped, not when it is added. Wrap tokenizes every run into words, spaces and line
 * breaks and packs them into Lines of same-style Segments. GetBounds wraps without a width limit,
 * and CreateArea wraps to the inner width and sums the line heights. The TextArea it returns
 * measures the segments again when drawn and places each line by the block's alignment.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using Infragistics.Documents.Reports.Graphics;
using Infragistics.Documents.Reports.Report.Projection;

namespace Infragistics.Documents.Reports.Report.Text
{
	/// <summary>
	/// A block of text, wrapped at spaces to its width and aligned in its box. Runs of text may each have their own
	/// style; text without one takes the block's style.
	/// </summary>
	internal class Text : Box, IText
	{
		#region Members.

		/// <summary>
		/// Matches a CRLF or LF break, a run of spaces and tabs, or a run of other characters. For
		/// example, "a  b\r\nc" gives "a", "  ", "b", "\r\n", "c". A lone CR matches no alternative
		/// and is dropped.
		/// </summary>
		private static readonly Regex Tokens = new Regex(@"\r?\n|[ \t]+|[^ \t\r\n]+", RegexOptions.Compiled);

		private readonly List<Run> _runs = new List<Run>();
		private Style _style;
		private TextAlignment _alignment;

		#endregion //Members.


		#region Constructors.

		public Text(Report report, object parent) :
			base(report, parent)
		{
		}

		#endregion //Constructors.


		#region Properties.

		public Style Style
		{
			// Reading Style stores a default style, so from then on StyleResolved sees a non-null
			// _style.
			get { return _style ?? (_style = Style.CreateDefault()); }
			set { _style = value; }
		}

		/// <summary>
		/// The style text is drawn with: the block's style, with the report's default font and brush for what it
		/// leaves unset.
		/// </summary>
		public Style StyleResolved
		{
			get
			{
				// The defaults are built afresh on each read. A style that sets only the font
				// still gets the default black brush.
				Style defaults = Style.CreateDefault();
				return _style == null ? defaults : new Style(_style.Font ?? defaults.Font, _style.Brush ?? defaults.Brush);
			}
		}

		public new TextAlignment Alignment
		{
			get { return _alignment ?? (_alignment = new TextAlignment()); }
			set { _alignment = value; }
		}

		public TextHeading Heading { get; set; }

		public string Caption { get; set; }

		/// <summary>
		/// Extra space between lines, in points.
		/// </summary>
		public float Interval { get; set; }

		public Indents Indents { get; set; }

		public Tabs Tabs { get; set; }

		public TextLineNumbering LineNumbering { get; set; }

		public FirstLetter FirstLetter { get; set; }

		public override ElementType Type
		{
			get { return ElementType.Text; }
		}

		#endregion //Properties.


		#region Public Methods.

		public void AddLineBreak()
		{
			// A run with no content function; Wrap closes the current line there.
			_runs.Add(new Run(null, null));
		}

		public void AddContent(char ch)
		{
			// The cast decides which overload receives null; the Style overload adds a run, while
			// the Hyperlink overloads throw.
			AddContent(ch.ToString(), (Style)null);
		}

		public void AddContent(char ch, Style style)
		{
			AddContent(ch.ToString(), style);
		}

		public void AddContent(char ch, Hyperlink hyperlink)
		{
			throw Unsupported("hyperlinks");
		}

		public void AddContent(char ch, Style style, Hyperlink hyperlink)
		{
			throw Unsupported("hyperlinks");
		}

		public void AddContent(char[] text)
		{
			AddContent(new string(text), (Style)null);
		}

		public void AddContent(char[] text, Style style)
		{
			AddContent(new string(text), style);
		}

		public void AddContent(char[] text, Hyperlink hyperlink)
		{
			throw Unsupported("hyperlinks");
		}

		public void AddContent(char[] text, Style style, Hyperlink hyperlink)
		{
			throw Unsupported("hyperlinks");
		}

		public void AddContent(string text)
		{
			AddContent(text, (Style)null);
		}

		public void AddContent(string text, Style style)
		{
			if (text == null)
			{
				throw new ArgumentNullException("text");
			}

			// The captured text is returned unchanged at every wrap. A null style makes the run
			// use the block's resolved style.
			_runs.Add(new Run(() => text, style));
		}

		public void AddContent(string text, Hyperlink hyperlink)
		{
			throw Unsupported("hyperlinks");
		}

		public void AddContent(string text, Style style, Hyperlink hyperlink)
		{
			throw Unsupported("hyperlinks");
		}

		public void AddContent(Image image)
		{
			throw Unsupported("images in text");
		}

		public void AddContent(Image image, Size size)
		{
			throw Unsupported("images in text");
		}

		public void AddContent(Image image, Indents indents)
		{
			throw Unsupported("images in text");
		}

		public void AddContent(Image image, ImageAlignment alignment)
		{
			throw Unsupported("images in text");
		}

		public void AddContent(Image image, Indents indents, ImageAlignment alignment)
		{
			throw Unsupported("images in text");
		}

		public void AddContent(Image image, Size size, ImageAlignment alignment)
		{
			throw Unsupported("images in text");
		}

		public void AddContent(Image image, Size size, Indents indents, ImageAlignment alignment)
		{
			throw Unsupported("images in text");
		}

		public void AddContent(Image image, Size size, ImageAlignment alignment, Hyperlink hyperlink)
		{
			throw Unsupported("images in text");
		}

		public void AddContent(Image image, Size size, Indents indents, ImageAlignment alignment, Hyperlink hyperlink)
		{
			throw Unsupported("images in text");
		}

		public void AddRichContent(char[] text)
		{
			throw Unsupported("rich content");
		}

		public void AddRichContent(string text)
		{
			throw Unsupported("rich content");
		}

		public void AddRichContent(char[] text, bool normalize)
		{
			throw Unsupported("rich content");
		}

		public void AddRichContent(string text, bool normalize)
		{
			throw Unsupported("rich content");
		}

		public void AddMergeCode(string name)
		{
			throw Unsupported("merge codes");
		}

		public void AddMergeCode(string name, Style style)
		{
			throw Unsupported("merge codes");
		}

		public void AddMergeCode(string name, Hyperlink hyperlink)
		{
			throw Unsupported("merge codes");
		}

		public void AddMergeCode(string name, Style style, Hyperlink hyperlink)
		{
			throw Unsupported("merge codes");
		}

		/// <summary>
		/// Adds the date and time the report is laid out at, in the given .NET format.
		/// </summary>
		public void AddDateTime(string format)
		{
			AddDateTime(format, (Style)null);
		}

		public void AddDateTime(string format, Style style)
		{
			// The clock is read each time the run is wrapped, so GetBounds and CreateArea can see
			// different times.
			_runs.Add(new Run(() => DateTime.Now.ToString(format, CultureInfo.CurrentCulture), style));
		}

		public void AddDateTime(string format, Hyperlink hyperlink)
		{
			throw Unsupported("hyperlinks");
		}

		public void AddDateTime(string format, Style style, Hyperlink hyperlink)
		{
			throw Unsupported("hyperlinks");
		}

		public void AddPageNumber(PageNumberFormat format)
		{
			throw Unsupported("page numbers");
		}

		public void AddPageNumber(PageNumberFormat format, Style style)
		{
			throw Unsupported("page numbers");
		}

		public void AddPageNumber(PageNumberFormat format, Hyperlink hyperlink)
		{
			throw Unsupported("page numbers");
		}

		public void AddPageNumber(PageNumberFormat format, Style style, Hyperlink hyperlink)
		{
			throw Unsupported("page numbers");
		}

		public void AddLeader(LeaderFormat format)
		{
			throw Unsupported("leaders");
		}

		public void AddLeader(LeaderFormat format, Style style)
		{
			throw Unsupported("leaders");
		}

		public void AddLeader(LeaderFormat format, Hyperlink hyperlink)
		{
			throw Unsupported("leaders");
		}

		public void AddLeader(LeaderFormat format, Style style, Hyperlink hyperlink)
		{
			throw Unsupported("leaders");
		}

		public void AddTarget(string name)
		{
			throw Unsupported("targets");
		}

		public void AddTarget(string name, string caption)
		{
			throw Unsupported("targets");
		}

		public void Clear()
		{
			// Removes every run; style, alignment and interval are kept.
			_runs.Clear();
		}

		public void ApplyPattern(TextPattern pattern)
		{
			throw Unsupported("text patterns");
		}

		#endregion //Public Methods.


		#region Internal Methods.

		/// <summary>
		/// Returns the exception instead of throwing it, so callers write throw Unsupported(...).
		/// </summary>
		private static NotSupportedException Unsupported(string what)
		{
			return new NotSupportedException("The report writer does not support " + what + " in text.");
		}

		/// <summary>
		/// The least width is the widest word's, the greatest the widest unwrapped line's; borders and paddings added.
		/// </summary>
		public override Bounds GetBounds(Composition composition, IGraphics graphics)
		{
			float min = 0f;
			float max = 0f;
			// With float.MaxValue as the width, lines break only at line breaks.
			foreach (Line line in Wrap(float.MaxValue, graphics))
			{
				max = Math.Max(max, line.Width);
				foreach (Segment segment in line.Segments)
				{
					// Takes the widest segment, a segment being consecutive same-style text on one
					// line.
					min = Math.Max(min, segment.Width);
				}
			}

			return new Bounds(min + ExtraWidth, max + ExtraWidth);
		}

		protected override Area CreateArea(float left, float top, float width, float availableHeight, IGraphics graphics)
		{
			// Wraps to the width inside borders and paddings, never below zero.
			List<Line> lines = Wrap(Math.Max(0f, width - ExtraWidth), graphics);
			float height = 0f;
			for (int i = 0; i < lines.Count; i++)
			{
				// Interval goes between lines only: three 12-point lines with Interval 2 give 12 *
				// 3 + 2 * 2 = 40.
				height += lines[i].Height + (i > 0 ? Interval : 0f);
			}

			var area = new TextArea
			{
				Lines = lines,
				Interval = Interval,
				Alignment = Alignment,
				Left = left,
				Top = top,
				Width = width,
			};
			area.Height = ResolveHeight(availableHeight, height);
			return area;
		}

		/// <summary>
		/// Breaks the runs into lines no wider than <paramref name="width"/>, at spaces and line breaks. A word wider
		/// than a line gets a line of its own. Spaces at the start and end of a line are dropped.
		/// </summary>
		private List<Line> Wrap(float width, IGraphics graphics)
		{
			Style resolved = StyleResolved;
			// Every new line starts at the block font's line height, so an empty line still takes
			// up that height.
			float defaultHeight = graphics.LineHeight(resolved.Font);
			var lines = new List<Line>();
			var line = new Line(defaultHeight);
			foreach (Run run in _runs)
			{
				if (run.Content == null)
				{
					// A break closes the line even when it is empty, so two breaks in a row leave
					// a blank line.
					lines.Add(line.Trim());
					line = new Line(defaultHeight);
					continue;
				}

				// The font and the brush each fall back separately to the block's resolved value.
				var style = new Style(
					run.Style != null && run.Style.Font != null ? run.Style.Font : resolved.Font,
					run.Style != null && run.Style.Brush != null ? run.Style.Brush : resolved.Brush);
				// Content() is called here, so the run's text is produced anew on every wrap.
				foreach (Match token in Tokens.Matches(run.Content()))
				{
					string text = token.Value;
					// Only a "\n" or "\r\n" token can start with these characters.
					if (text[0] == '\n' || text[0] == '\r')
					{
						lines.Add(line.Trim());
						line = new Line(defaultHeight);
						continue;
					}

					bool space = char.IsWhiteSpace(text[0]);
					// Spaces at the start of a line, such as indentation after a break, are
					// skipped.
					if (space && line.Segments.Count == 0)
					{
						continue;
					}

					float textWidth = graphics.MeasureWidth(text, style.Font);
					// Only a word triggers a wrap, and only when the line already holds something.
					// Spaces are added even past the width and trimmed later, and a word wider
					// than an empty line stays on it. For example, width 100, a line of 90 and a
					// word of 20 close the line first.
					if (!space && line.Segments.Count > 0 && line.Width + textWidth > width)
					{
						lines.Add(line.Trim());
						line = new Line(defaultHeight);
					}

					line.Add(text, style, textWidth, graphics.LineHeight(style.Font));
				}
			}

			if (line.Segments.Count > 0 || lines.Count > 0)
			{
				lines.Add(line.Trim());
			}

			return lines;
		}

		#endregion //Internal Methods.


		#region Nested types.

		private sealed class Run
		{
			public Run(Func<string> content, Style style)
			{
				Content = content;
				Style = style;
			}

			/// <summary>
			/// The run's text when laid out; null for a line break.
			/// </summary>
			public readonly Func<string> Content;

			public readonly Style Style;
		}

		private sealed class Segment
		{
			public string Text;
			public Style Style;
			public float Width;
		}

		/// <summary>
		/// A wrapped line: its segments, their summed width, and a height that starts at the block
		/// font's line height.
		/// </summary>
		private sealed class Line
		{
			public readonly List<Segment> Segments = new List<Segment>();
			public float Width;
			public float Height;

			public Line(float height)
			{
				Height = height;
			}

			public void Add(string text, Style style, float width, float height)
			{
				Segment last = Segments.Count > 0 ? Segments[Segments.Count - 1] : null;
				// Same-style text joins the last segment. Runs without their own style share the
				// font and brush of one StyleResolved call, so they join too.
				if (last != null && last.Style.Font == style.Font && last.Style.Brush == style.Brush)
				{
					last.Text += text;
					last.Width += width;
				}
				else
				{
					Segments.Add(new Segment { Text = text, Style = style, Width = width });
					// The first segment replaces the constructor's default height, and later
					// segments can only raise it. For example, a default of 12 becomes 8 when the
					// first segment's font has an 8-point line height.
					Height = Segments.Count == 1 ? height : Math.Max(Height, height);
				}

				Width += width;
			}

			/// <summary>
			/// Drops the spaces at the end of the line, with their width.
			/// </summary>
			public Line Trim()
			{
				Segment last = Segments.Count > 0 ? Segments[Segments.Count - 1] : null;
				if (last != null)
				{
					// Only the last segment is trimmed. If it held only spaces it becomes empty
					// but stays on the line, and drawing skips it.
					string trimmed = last.Text.TrimEnd(' ', '\t');
					if (trimmed.Length != last.Text.Length)
					{
						// The width of the trimmed text is kept in proportion, measured again when drawn.
						float removed = last.Text.Length == 0 ? 0f : last.Width * (last.Text.Length - trimmed.Length) / last.Text.Length;
						// For example, "ab  " 40 wide loses 2 of its 4 characters, so its width
						// drops by 20.
						last.Text = trimmed;
						last.Width -= removed;
						Width -= removed;
					}
				}

				return this;
			}
		}

		/// <summary>
		/// Draws the lines built by CreateArea inside the area's inner rectangle.
		/// </summary>
		private sealed class TextArea : Area
		{
			public List<Line> Lines;
			public float Interval;
			public TextAlignment Alignment;

			protected override void DrawContent(IGraphics graphics)
			{
				Scene inner = Inner;
				float total = 0f;
				for (int i = 0; i < Lines.Count; i++)
				{
					// Uses the same sum as CreateArea: line heights plus Interval between lines.
					total += Lines[i].Height + (i > 0 ? Interval : 0f);
				}

				// The free space times the factor gives the offset: an inner height of 100, lines
				// totalling 40 and bottom alignment start 60 down. Text taller than the box starts
				// at the top.
				float y = inner.Top + (Math.Max(0f, inner.Height - total) * Factor(Alignment.Vertical));
				foreach (Line line in Lines)
				{
					float lineWidth = 0f;
					foreach (Segment segment in line.Segments)
					{
						// The widths are measured again with the drawing graphics and stored back,
						// replacing the estimates from wrapping and trimming.
						segment.Width = graphics.MeasureWidth(segment.Text, segment.Style.Font);
						lineWidth += segment.Width;
					}

					float x = inner.Left + (Math.Max(0f, inner.Width - lineWidth) * Factor(Alignment.Horizontal));
					foreach (Segment segment in line.Segments)
					{
						if (segment.Text.Length > 0)
						{
							graphics.DrawString(segment.Text, segment.Style.Font, segment.Style.Brush, x, y);
						}

						x += segment.Width;
					}

					// The interval follows every line; after the last one it is not used.
					y += line.Height + Interval;
				}
			}

			private static float Factor(Alignment alignment)
			{
				// Center and Middle take half the free space, Right and Bottom all of it, and any
				// other value none.
				switch (alignment)
				{
					case Infragistics.Documents.Reports.Report.Alignment.Center:
					case Infragistics.Documents.Reports.Report.Alignment.Middle:
						return 0.5f;
					case Infragistics.Documents.Reports.Report.Alignment.Right:
					case Infragistics.Documents.Reports.Report.Alignment.Bottom:
						return 1f;
					default:
						return 0f;
				}
			}
		}

		#endregion //Nested types.
	}
}
