/*
 * Writes the indirect objects that describe a composite CID font. They are a system-info
 * dictionary, a sparse width array for each CID, a descendant font dictionary that references both
 * along with a font descriptor, and a one-element array that wraps that descendant. Each Write
 * emits the object's id, its body and endobj. Ids should therefore be set on every object before
 * the objects that reference it are written. DescendantFont reads its four properties only at
 * write time, so all of them must be set before Write is called.
 */
using System;
using Infragistics.Documents.Reports.PDF.Atoms;
namespace Infragistics.Documents.Reports.PDF
{
	internal class CIDSystemInfo : Object
	{
		public override void Write(Writer writer)
		{
			writer.Write(_id);
			writer.Write(" 0 obj"); 
			writer.Write((byte)10);

			writer.Write("<<");
			writer.Write((byte)10);

			// Each entry is written as a single Name atom that holds both the key text and the
			// value text, with one entry per line.
			Atoms.Name n = new Atoms.Name("Ordering(Identity)", false);
			n.Write(writer);
			writer.Write((byte)10);

			n = new Atoms.Name("Registry(Adobe)", false);
			n.Write(writer);
			writer.Write((byte)10);

			n = new Atoms.Name("Supplement 0", false);
			n.Write(writer);
			writer.Write((byte)10);

			writer.Write(">>");
			writer.Write((byte)10);

			writer.Write("endobj");
			writer.Write((byte)10);
		}
	}

	internal class CIDWidthArray : Object
	{
		FontReference		_fontReference;
		FontDescriptor		_fontDescriptor;

		System.Collections.Generic.Dictionary<int, int>
							_content;

		internal CIDWidthArray()
		{
			_content = new System.Collections.Generic.Dictionary<int, int>(256);
		}

		/// <summary>
		/// The first width given for a CID wins and later duplicates are ignored: after Add(5, 600)
		/// and then Add(5, 700), CID 5 keeps the width 600.
		/// </summary>
		public void Add(int cid, int value)
		{
			if (_content.ContainsKey(cid) == false)
				_content.Add(cid, value);
		}
		public override void Write(Writer writer) 
		{
			// Compose the array
			writer.Write(_id);
			// The header ends with a space instead of a line break, so the array follows on the
			// same line.
			writer.Write(" 0 obj "); 
			
			Atoms.Array arr = new Infragistics.Documents.Reports.PDF.Atoms.Array();
		
			// Each entry is written as the CID followed by a one-element array holding its width,
			// so {3: 500, 7: 250} becomes [3 [500] 7 [250]]. The order follows the dictionary's
			// enumeration.
			foreach (int key in _content.Keys)
			{
				arr.Add( new Atoms.Integer(key) );
				Atoms.Array subArr = new Atoms.Array();
				subArr.Add( new Atoms.Integer(_content[key]) );
				arr.Add(subArr);
			}

			arr.Write(writer);

			writer.Write( (byte)10 );
			writer.Write("endobj");
			writer.Write( (byte)10 );
		}
	}

	internal class DescendantFont : Object
	{
		Font				_font;
		FontDescriptor		_fontDescriptor;
		CIDSystemInfo		_cidSystemInfo;
		CIDWidthArray		_cidWidthArray;
		
		public CIDSystemInfo CIDSystemInfo
		{
			set
			{
				_cidSystemInfo = value;
			}
			get
			{
				return _cidSystemInfo;
			}
		}		

		public CIDWidthArray CIDWidthArray
		{
			set
			{
				_cidWidthArray = value;
			}
			get
			{
				return _cidWidthArray;
			}
		}			

		public Font Font
		{
			set
			{
				_font = value;
			}
			get
			{
				return _font;
			}
		}

		public FontDescriptor FontDescriptor
		{
			set
			{
				_fontDescriptor = value;
			}
			get
			{
				return _fontDescriptor;
			}
		}
			
		public override void Write(Writer writer)
		{
			writer.Write(_id);
			writer.Write(" 0 obj"); 
			writer.Write((byte)10);

			Atoms.Dictionary dict = new Atoms.Dictionary();
			dict.WrapBound = 1;
			// Font must be set before Write, because its InternalName is read here.
			dict.Add(new Atoms.Name("BaseFont"), new Atoms.Name(_font.InternalName));
			dict.Add(new Atoms.Name("Subtype"), new Atoms.Name("CIDFontType2"));
			dict.Add(new Atoms.Name("Type"), new Atoms.Name("Font"));
				
			// An Identity map means each CID is used directly as the glyph index in the embedded
			// TrueType font.
			dict.Add(new Atoms.Name("CIDToGIDMap"), new Atoms.Name("Identity"));

			dict.Add(new Atoms.Name("CIDSystemInfo"),new Reference(_cidSystemInfo));
			dict.Add(new Atoms.Name("FontDescriptor"),new Reference(_fontDescriptor));
			// The widths are stored as a separate object and linked here by reference, not written
			// inline.
			dict.Add(new Atoms.Name("W"),new Reference(_cidWidthArray));

			dict.Write(writer);
			writer.Write( (byte)10 );

			writer.Write("endobj");
			writer.Write( (byte)10 );
		}
	}

	internal class DescendantFonts : Object
	{
		DescendantFont		_descendantFont;

		public DescendantFont DescendantFont
		{
			set
			{
				_descendantFont = value;
			}
			get
			{
				return _descendantFont;
			}
		}

		public override void Write(Writer writer) 
		{
			writer.Write(_id);
			// Unlike the other objects, no line break follows this header before the array.
			writer.Write(" 0 obj"); 
						
			Atoms.Array arr = new Infragistics.Documents.Reports.PDF.Atoms.Array();
			arr.Add( new Reference(_descendantFont) ); 

			arr.Write(writer);			

			writer.Write( (byte)10 );
			writer.Write("endobj");
			writer.Write( (byte)10 );
		}
	}
}
