namespace Infragistics.Documents.Reports.Report.Shapes
{
	using Infragistics.Documents.Reports;
	using Infragistics.Documents.Reports.Graphics;

	/// <summary>
	/// Defines the <b>Arc</b> object.
	/// </summary>
	internal interface IArc
	{
		/// <summary>
		/// Gets or sets a pen used to render the object.
		/// </summary>
		Pen Pen { get; set; }

		/// <summary>
		/// Gets or sets the x of the object location.
		/// </summary>
		float X { get; set; }

		/// <summary>
		/// Gets or sets the y of the object location.
		/// </summary>
		float Y { get; set; }

		/// <summary>
		/// Gets or sets the width of the object.
		/// </summary>
		float Width { get; set; }

		/// <summary>
		/// Gets or sets the height of the object.
		/// </summary>
		float Height { get; set; }

		/// <summary>
		/// Gets or sets the start angle of the object.
		/// </summary>
		float StartAngle { get; set; }

		/// <summary>
		/// Gets or sets the end angle of the object.
		/// </summary>
		float EndAngle { get; set; }

		/// <summary>
		/// Gets or sets a clockwise rotation of the object.
		/// </summary>
		float Angle { get; set; }
	}
}
