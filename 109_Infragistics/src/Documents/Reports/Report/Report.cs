using System;
using System.Collections.Generic;
using System.IO;
using Infragistics.Documents.Reports.Graphics;
using Infragistics.Documents.Reports.PDF;
using Infragistics.Documents.Reports.Report.Projection;
using Infragistics.Documents.Reports.Report.Section;
using PdfSharp.Drawing;
using PdfSharp.Pdf;

namespace Infragistics.Documents.Reports.Report
{
	/// <summary>
	/// A report: sections, one page each, published as a PDF file.
	/// </summary>
	internal class Report
	{
		#region Members.

		/// <summary>
		/// The document-level script that opens the print dialog when the PDF is opened.
		/// </summary>
		internal const string PrintingScript = "this.print({bUI: true, bSilent: false, bShrinkToFit: true});";

		private readonly List<Section.Section> _sections = new List<Section.Section>();
		private IGraphics _measureGraphics;

		#endregion //Members.


		#region Properties.

		/// <summary>
		/// Adds a script to the PDF that opens the print dialog when the document is opened.
		/// </summary>
		public bool IncludePrintingScript { get; set; }

		internal IList<Section.Section> Sections
		{
			get { return _sections; }
		}

		/// <summary>
		/// A graphics to measure elements with outside publishing.
		/// </summary>
		internal IGraphics MeasureGraphics
		{
			get
			{
				if (_measureGraphics == null)
				{
					FontResolver.Install();
					_measureGraphics = new PdfGraphics(XGraphics.CreateMeasureContext(new XSize(PageSize.Letter.Width, PageSize.Letter.Height), XGraphicsUnit.Point, XPageDirection.Downwards), null);
				}

				return _measureGraphics;
			}
		}

		#endregion //Properties.


		#region Methods.

		public ISection AddSection()
		{
			var section = new Section.Section(this);
			_sections.Add(section);
			return section;
		}

		public void Publish(string fileName, FileFormat format)
		{
			using (var stream = new FileStream(fileName, FileMode.Create, FileAccess.Write))
			{
				Publish(stream, format);
			}
		}

		/// <summary>
		/// Lays each section out on a page of its own and writes the document to the stream.
		/// </summary>
		public void Publish(Stream stream, FileFormat format)
		{
			if (stream == null)
			{
				throw new ArgumentNullException("stream");
			}

			if (format != FileFormat.Pdf)
			{
				throw new NotSupportedException("The report writer publishes PDF only; " + format + " is not supported.");
			}

			FontResolver.Install();
			using (var document = new PdfSharp.Pdf.PdfDocument())
			{
				var images = new Dictionary<Image, XImage>();
				foreach (Section.Section section in _sections)
				{
					PdfPage page = document.AddPage();
					page.Width = XUnit.FromPoint(section.PageWidth);
					page.Height = XUnit.FromPoint(section.PageHeight);
					using (XGraphics graphics = XGraphics.FromPdfPage(page))
					{
						var pdfGraphics = new PdfGraphics(graphics, images);
						Composition composition = section.LayoutPage(pdfGraphics);
						composition.Draw(pdfGraphics);
					}
				}

				// A PDF file needs at least one page.
				if (document.PageCount == 0)
				{
					document.AddPage();
				}

				if (IncludePrintingScript)
				{
					AddPrintingScript(document);
				}

				document.Save(stream, false);
			}
		}

		/// <summary>
		/// Adds the printing script to the document's JavaScript name tree under "EmbeddedJS".
		/// </summary>
		private static void AddPrintingScript(PdfSharp.Pdf.PdfDocument document)
		{
			var action = new PdfDictionary(document);
			action.Elements["/S"] = new PdfName("/JavaScript");
			action.Elements["/JS"] = new PdfString(PrintingScript);
			document.Internals.AddObject(action);

			var tree = new PdfDictionary(document);
			tree.Elements["/Names"] = new PdfArray(document, new PdfString("EmbeddedJS"), action.Reference);
			document.Internals.AddObject(tree);

			var names = new PdfDictionary(document);
			names.Elements["/JavaScript"] = tree.Reference;
			document.Internals.Catalog.Elements["/Names"] = names;
		}

		#endregion //Methods.
	}
}
