/*
 * Base for numbered indirect PDF objects. It holds the owning document, an id and an optional atom
 * value, and writes them in the frame "id 0 obj", body, "endobj". Most subclasses here repeat that
 * frame with their own body.
 */
using System;

using Infragistics.Documents.Reports.PDF.Atoms;
namespace Infragistics.Documents.Reports.PDF
{
	internal class Object : IObject, IAtom
	{
		protected PdfDocument _document;
		protected int _id;
		protected IAtom _value;

		public Object()
		{
		}

		public Object(IAtom value) 
		{
			_value = value;
		}

		public PdfDocument Document
		{
			set
			{
				_document = value;
			}

			get
			{
				return _document;
			}
		}

		public int Id
		{
			set
			{
				_id = value;
			}
			get
			{
				return _id;
			}
		}
	

		/// <summary>
		/// Empty hook that subclasses may override.
		/// </summary>
		public virtual void AddNotify()
		{		
		}

		public virtual void Write(Writer writer)
		{
			// The generation number is always written as 0, so only the id tells objects apart.
			writer.Write(_id);
			writer.Write(" 0 obj");
			writer.Write( (byte)10 );

			// With no value, an empty line is written between the header and endobj.
			if( _value != null )
				_value.Write( writer );
			writer.Write( (byte)10 );

			writer.Write("endobj");
			writer.Write( (byte)10 );
		}
	}
}
