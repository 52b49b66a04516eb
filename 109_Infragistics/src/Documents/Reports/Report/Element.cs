using Infragistics.Documents.Reports.Graphics;
using Infragistics.Documents.Reports.Report.Projection;

namespace Infragistics.Documents.Reports.Report
{
	/// <summary>
	/// The base of the laid-out parts of a report. Measuring is resumable: <see cref="Measure"/> keeps its place in
	/// <c>_state</c>, so an element that breaks across pages goes on from there on the next page.
	/// </summary>
	internal abstract class Element
	{
		#region Members.

		protected Report _report;
		protected MeasureState _state = MeasureState.Start;

		/// <summary>
		/// Set once the element has been pushed to a new page, so it is not pushed again.
		/// </summary>
		protected bool _freshBreak;

		#endregion //Members.


		#region Constructors.

		protected Element(Report report)
		{
			_report = report;
		}

		#endregion //Constructors.


		#region Properties.

		public Report Report
		{
			get { return _report; }
		}

		public abstract ElementType Type { get; }

		/// <summary>
		/// True once the element has been measured to its end.
		/// </summary>
		public bool Measured
		{
			get { return _state == MeasureState.End; }
		}

		#endregion //Properties.


		#region Methods.

		/// <summary>
		/// The least and the greatest width the element can take in the composition.
		/// </summary>
		public virtual Bounds GetBounds(Composition composition, IGraphics graphics)
		{
			return new Bounds(0, composition.Scene.Width);
		}

		/// <summary>
		/// Lays the element out into the composition's content, from the state it was left in.
		/// </summary>
		public abstract MeasureResult Measure(Composition composition, IGraphics graphics, MeasureMode mode);

		/// <summary>
		/// Lets the visitor enter and exit the element.
		/// </summary>
		public virtual void Process(Visitor visitor)
		{
			visitor.Process(this);
			visitor.Exit(this);
		}

		/// <summary>
		/// Forgets the measuring, so the element is measured again from the start.
		/// </summary>
		public virtual void Reset()
		{
			_state = MeasureState.Start;
			_freshBreak = false;
		}

		#endregion //Methods.


		#region Nested types.

		protected enum MeasureState
		{
			Start,
			FreshBreak,
			CheckOffset,
			Create,
			Layout,
			Flush,
			End,
		}

		#endregion //Nested types.
	}
}
