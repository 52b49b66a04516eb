/*
 * Declares the internal contracts of a report object model: flow columns, grids, lists, an index,
 * quick lists, quick tables, quick text, sections, projection pages, and the PDF, XPS and printing
 * preference groups. A report is built top-down. A section, grid cell, list item or quick-table
 * container cell offers a family of Add methods, and each one returns the interface of the new
 * child so the caller can configure it afterwards. Most children expose a get-only Parent that
 * points back up the tree. Grids and quick tables are assembled from a header, a footer, a
 * divider, columns and rows, and each of these gets its cells through its own AddCell. Section
 * headers, footers, pages and decorations place content at explicit left/top coordinates, with an
 * optional angle, instead of in the flow. The preference groups are reached through chains of
 * get-only properties.
 */
namespace Infragistics.Documents.Reports.Report.Flow {
    using System;




    /// <summary>
    /// Represents a column within a flow.
    /// </summary>

    internal interface IFlowColumn {

        ContentAlignment Alignment { get;set; }
        /// <summary>
        /// Typed as the report Width value, like grid and list widths, and not as a raw float;
        /// section pages, headers and footers further down use plain floats for their sizes.
        /// </summary>
        Width Width { get;set; } 

        /// <summary>
        /// Borders, Margins, Paddings and Background are exposed only as whole-value properties.
        /// This contract has no per-side setters, so changing one side means assigning a complete
        /// value.
        /// </summary>
        Borders Borders { get;set; }
        Margins Margins { get;set; } 
        Paddings Paddings { get;set; }
        Background Background { get;set; }

        /// <summary>
        /// Parent component.
        /// </summary>
        IFlow Parent { get; }

    }

}
namespace Infragistics.Documents.Reports.Report.Grid {
    using System;
    using System.Collections;
    using Infragistics.Documents.Reports.Graphics;
    using Infragistics.Documents.Reports.Report.Table;
    using Infragistics.Documents.Reports.Report;







    /// <summary>
    /// Represents a report grid.
    /// </summary>
    internal interface IGrid {

        /// <summary>
        /// Header, Footer and Divider have no setters, so callers configure the objects the grid
        /// hands back and cannot substitute their own. Cells go into each one through its own
        /// AddCell.
        /// </summary>
        IGridHeader Header { get; }
        IGridFooter Footer { get; }
        IGridDivider Divider { get; }
        
        /// <summary>
        /// Width and Height use the report's Width and Height types and not floats, matching IList
        /// and the grid's columns, rows and cells.
        /// </summary>
        Width Width { get;set; } 
        Height Height { get;set; } 

        Borders Borders { get;set; }
        Margins Margins { get;set; } 
        Paddings Paddings { get;set; }
        Background Background { get;set; }

        /// <summary>
        /// Independent flags. KeepSolid recurs on lists, list items, grid rows, quick lists, quick
        /// tables and quick text; rows and items also add KeepWithNext.
        /// </summary>
        bool KeepSolid { get;set; }
        bool Stretch { get;set; }

        /// <summary>
        /// AddColumn returns a column handle whose Width and Margins can be set afterwards. AddRow
        /// returns a row that takes cells through IGridRow.AddCell. The quick table's
        /// AddColumn(float) differs: it fixes the width at call time and returns nothing.
        /// </summary>
        IGridColumn AddColumn();
        IGridRow AddRow();

        /// <summary>
        /// Takes a GridPattern, a separate type from the ListPattern accepted by
        /// IList.ApplyPattern, so one pattern object cannot be passed to both a grid and a list.
        /// </summary>
        void ApplyPattern(GridPattern pattern);

        /// <summary>
        /// Measure takes no parameters and returns a Size, so its result can reflect only state the
        /// grid can reach itself at the moment it is called.
        /// </summary>
        Size Measure();

        /// <summary>
        /// Parent component.
        /// </summary>
        object Parent { get; }

    }

    /// <summary>
    /// Represents a cell within a grid.
    /// </summary>
    internal interface IGridCell {

        ContentAlignment Alignment { get;set; }
        /// <summary>
        /// ColSpan and RowSpan are settable ints, and this contract declares no bounds on them.
        /// Quick-table cells offer only ColSpan, so spanning rows is available only in grids.
        /// </summary>
        int ColSpan { get;set; }
        int RowSpan { get;set; }

        /// <summary>
        /// A grid cell has Height but no Width or Margins. Width and horizontal margins are exposed
        /// only on IGridColumn.
        /// </summary>
        Height Height { get;set; } 

        Borders Borders { get;set; }
        Paddings Paddings { get;set; }
        Background Background { get;set; }

        /// <summary>
        /// Each Add method returns a handle typed by the child's own interface. Types outside this
        /// namespace's imports are written fully qualified.
        /// </summary>
        Infragistics.Documents.Reports.Report.QuickText.IQuickText AddQuickText(string text);
        IQuickImage AddQuickImage(Image image);
        Infragistics.Documents.Reports.Report.QuickList.IQuickList AddQuickList();
        Infragistics.Documents.Reports.Report.QuickTable.IQuickTable AddQuickTable();
        Infragistics.Documents.Reports.Report.Text.IText AddText();
        IImage AddImage(Image image);
        IMetafile AddMetafile(Metafile metafile);
        IRule AddRule();
        IGap AddGap();
        IGroup AddGroup();
        IChain AddChain();
        Infragistics.Documents.Reports.Report.Band.IBand AddBand();
        Infragistics.Documents.Reports.Report.Table.ITable AddTable();
        IGrid AddGrid();
        Infragistics.Documents.Reports.Report.Flow.IFlow AddFlow();
        /// <summary>
        /// Must stay fully qualified. This namespace imports System.Collections and not the report
        /// List namespace, so a bare IList here would resolve to System.Collections.IList.
        /// </summary>
        Infragistics.Documents.Reports.Report.List.IList AddList();
        Infragistics.Documents.Reports.Report.Tree.ITree AddTree();
        ISite AddSite();
        ICanvas AddCanvas();
        IRotator AddRotator();
        /// <summary>
        /// The only source of an IContainer in these interfaces is AddContainer(name), so that call
        /// comes before the AddCondition that takes its result.
        /// </summary>
        IContainer AddContainer(string name);
        /// <summary>
        /// AddCondition pairs an existing container with a fit flag and returns a separate
        /// ICondition handle.
        /// </summary>
        ICondition AddCondition(IContainer container, bool fit);
        IStretcher AddStretcher();
        /// <summary>
        /// AddDummy and AddPageBreak return void, so unlike the other Add methods they leave
        /// nothing to configure afterwards.
        /// </summary>
        void AddDummy();
        void AddPageBreak();
        Infragistics.Documents.Reports.Report.TOC.ITOC AddTOC();
        Infragistics.Documents.Reports.Report.Index.IIndex AddIndex();

        /// <summary>
        /// Parent component.
        /// </summary>
        IGridRow Parent { get; }

        /// <summary>
        /// Resolved borders.
        /// </summary>
        Borders BordersResolved { get; }

    }

    /// <summary>
    /// Represents a column within a grid.
    /// </summary>
    internal interface IGridColumn {

        /// <summary>
        /// Column width is set here. Heights live on rows and cells, so a grid's geometry is split
        /// between column widths and row or cell heights.
        /// </summary>
        Width Width { get;set; } 
        /// <summary>
        /// HorizontalMargins and not Margins, so a column exposes only horizontal spacing. Rows,
        /// headers, footers and dividers use VerticalMargins in the same way.
        /// </summary>
        HorizontalMargins Margins { get;set; }

        /// <summary>
        /// Parent component.
        /// </summary>
        IGrid Parent { get; }

    }

    /// <summary>
    /// Represents a divider within a grid.
    /// </summary>
    internal interface IGridDivider {

        /// <summary>
        /// Inner is the divider's only flag; the header and footer carry Repeat in its place. The
        /// divider's cells come from its own AddCell, separate from row cells.
        /// </summary>
        bool Inner { get;set; }
        Height Height { get;set; } 
        VerticalMargins Margins { get;set; }

        /// <summary>
        /// Adds a cell.
        /// </summary>
        /// <returns>The cell that was added.</returns>
        IGridCell AddCell();

    }

    /// <summary>
    /// Represents a footer within a grid.
    /// </summary>

    internal interface IGridFooter {

        /// <summary>
        /// Repeat is a settable flag, and the grid header declares the same Repeat, Height and
        /// Margins trio. Quick-table headers and footers have Repeat and Height but no margins.
        /// </summary>
        bool Repeat { get;set; }
        Height Height { get;set; } 
        VerticalMargins Margins { get;set; }


        /// <summary>
        /// Adds a cell.
        /// </summary>
        /// <returns>The cell that was added.</returns>
        IGridCell AddCell();

    }

    /// <summary>
    /// Represents a header within a grid.
    /// </summary>
    internal interface IGridHeader {

        /// <summary>
        /// Mirrors IGridFooter member for member; only the owning property on IGrid tells them
        /// apart.
        /// </summary>
        bool Repeat { get;set; }
        Height Height { get;set; } 
        VerticalMargins Margins { get;set; }

        /// <summary>
        /// Adds a cell.
        /// </summary>
        /// <returns>The cell that was added.</returns>
        IGridCell AddCell();

    }

    /// <summary>
    /// Represents a row within a grid.
    /// </summary>
    internal interface IGridRow {

        /// <summary>
        /// Height and VerticalMargins together are the row's own vertical sizing; horizontal sizing
        /// comes only from the grid's columns.
        /// </summary>
        Height Height { get;set; } 
        VerticalMargins Margins { get;set; }

        /// <summary>
        /// KeepSolid and KeepWithNext are independent booleans, and both may be set on the same
        /// row.
        /// </summary>
        bool KeepSolid { get;set; }
        bool KeepWithNext { get;set; }

        /// <summary>
        /// Adds a cell.
        /// </summary>
        IGridCell AddCell();

        /// <summary>
        /// Parent component.
        /// </summary>
        IGrid Parent { get; }

    }

}
namespace Infragistics.Documents.Reports.Report.Index {
    using System;
    using System.Collections.Generic;
    using Infragistics.Documents.Reports.Report;
    using Infragistics.Documents.Reports.Report.Text;








	
	/// <summary>
	/// Represents alphabet within an index.
	/// </summary>
	internal interface IAlphabet  {
		
		/// <summary>
		/// Written as Text.Style in full, the same type IIndexLevel uses, so one style object type
		/// serves both the alphabet and the levels.
		/// </summary>
		Infragistics.Documents.Reports.Report.Text.Style Style { get;set; }
		/// <summary>
		/// AlphabetAlignment is a type specific to the index alphabet, not the ContentAlignment
		/// used by cells and columns.
		/// </summary>
		AlphabetAlignment Alignment { get;set; }
		Indents Indents { get;set; }

	}


	/// <summary>
	/// Represents index within a report.
	/// </summary>
	internal interface IIndex {
		
		/// <summary>
		/// Alphabet is get-only, so its Style, Alignment and Indents are set on the returned
		/// object. Levels, by contrast, are created one at a time with AddLevel.
		/// </summary>
		IAlphabet Alphabet { get; }
		/// <summary>
		/// Each call returns a new level handle whose Style and Indents are then set by the caller.
		/// </summary>
		IIndexLevel AddLevel();

	}
	
	
	/// <summary>
	/// Represents an index level.
	/// </summary>
	internal interface IIndexLevel  {
		
		Infragistics.Documents.Reports.Report.Text.Style Style { get;set; }
		Indents Indents { get;set; }

	}



}
namespace Infragistics.Documents.Reports.Report.List {
    using System;
    using System.Collections;
    using Infragistics.Documents.Reports.Graphics;
    using Infragistics.Documents.Reports.Report.Text;






	/// <summary>
	/// Represents a report list.
	/// </summary>
	internal interface IList {
		
		Bullets Bullets { get;set; }
		/// <summary>
		/// StartNumber is a plain int, so the type itself admits zero and negative values.
		/// </summary>
		int StartNumber { get;set; }
		/// <summary>
		/// Interval is a bare float here and on quick lists, quick text and text cells. Its unit is
		/// not carried by the type, unlike Width and Height.
		/// </summary>
		float Interval { get;set; }
		
		Width Width { get;set; } 
		Height Height { get;set; } 

		Borders Borders { get;set; }
		Margins Margins { get;set; } 
		Paddings Paddings { get;set; }
		Background Background { get;set; }
		
		/// <summary>
		/// Applies to the list as a whole; IListItem has its own KeepSolid and KeepWithNext for
		/// single items.
		/// </summary>
		bool KeepSolid { get;set; }
		
		/// <summary>
		/// AddItem takes no content. Content goes into the returned IListItem through its own Add
		/// methods, and AddList among them allows nesting.
		/// </summary>
		IListItem AddItem();

		/// <summary>
		/// Takes a ListPattern, the list counterpart of IGrid.ApplyPattern(GridPattern).
		/// </summary>
		void ApplyPattern( ListPattern pattern );

		/// <summary>
		/// Like IGrid.Measure, it has no parameters and returns a Size computed from the list's
		/// current state.
		/// </summary>
		Size Measure();
		
		/// <summary>
		/// Parent component.
		/// </summary>
		object Parent { get; }
		
	}

	/// <summary>
	/// Represents a list item.
	/// </summary>
	internal interface IListItem {
		
		/// <summary>
		/// Per-item keep flags, independent of the list-level KeepSolid.
		/// </summary>
		bool KeepSolid { get;set; }
		bool KeepWithNext { get;set; }
		
		Infragistics.Documents.Reports.Report.QuickText.IQuickText AddQuickText( string text );
		IQuickImage AddQuickImage( Image image );
		Infragistics.Documents.Reports.Report.QuickList.IQuickList AddQuickList();
		Infragistics.Documents.Reports.Report.QuickTable.IQuickTable AddQuickTable();
		Infragistics.Documents.Reports.Report.Text.IText AddText();
		IImage AddImage( Image image );
		IMetafile AddMetafile( Metafile metafile );
		IRule AddRule();
		IGap AddGap();
		IGroup AddGroup();
		IChain AddChain();
		Infragistics.Documents.Reports.Report.Band.IBand AddBand();
		Infragistics.Documents.Reports.Report.Table.ITable AddTable();
		Infragistics.Documents.Reports.Report.Grid.IGrid AddGrid();
		Infragistics.Documents.Reports.Report.Flow.IFlow AddFlow();
		/// <summary>
		/// A bare IList is correct here even though System.Collections is imported. C# finds types
		/// in the enclosing namespace before those brought in by using directives, so this resolves
		/// to the report list.
		/// </summary>
		IList AddList();
		Infragistics.Documents.Reports.Report.Tree.ITree AddTree();
		ISite AddSite();
		ICanvas AddCanvas();
		IRotator AddRotator();
		IContainer AddContainer( string name );
		/// <summary>
		/// Same contract as on grid cells: the IContainer normally comes from an earlier
		/// AddContainer call on some content holder.
		/// </summary>
		ICondition AddCondition( IContainer container , bool fit );
		IStretcher AddStretcher(); 
		void AddDummy();
		void AddPageBreak(); 
		Infragistics.Documents.Reports.Report.TOC.ITOC AddTOC();
		Infragistics.Documents.Reports.Report.Index.IIndex AddIndex();

		/// <summary>
		/// Parent component.
		/// </summary>
		IList Parent { get; }
		
	}


}
namespace Infragistics.Documents.Reports.Report.Preferences {
    using Infragistics.Documents.Reports.Report.Preferences.PDF;
    using Infragistics.Documents.Reports.Report.Preferences.XPS;
    using Infragistics.Documents.Reports.Report.Preferences.Printing;




	/// <summary>
	/// Represents preferences.
	/// </summary>
	internal interface IPreferences {
		
		/// <summary>
		/// All three groups are get-only, so settings are changed on the returned objects and never
		/// replaced wholesale.
		/// </summary>
		IPdfPreferences PDF { get; }
		IXpsPreferences XPS { get; }
		IPrintPreferences Printing { get; }

	}


}
namespace Infragistics.Documents.Reports.Report.Preferences.PDF {
    using System;
    using System.Security.Cryptography.X509Certificates;






    /// <summary>
    /// Document author type.
    /// </summary>
    internal enum AuthorType {
        /// <summary>
        /// Author.
        /// </summary>
        Author,
        /// <summary>
        /// Manager.
        /// </summary>
        Manager,
        /// <summary>
        /// Company.
        /// </summary>
        Company
    }

    /// <summary>
    /// Encryption settings.
    /// </summary>
    internal interface IEncryptor  {

        /// <summary>
        /// The cipher type comes from the PDF namespace and is written in full because this
        /// namespace does not import it.
        /// </summary>
        Infragistics.Documents.Reports.PDF.CipherType Cipher { get;set; }

        /// <summary>
        /// Password and Permissions have no setters, so owner and user strings and permission flags
        /// are set on the returned objects.
        /// </summary>
        IPassword Password { get; }
        IPermissions Permissions { get; }

    }

    /// <summary>
    /// Encryption passwords.
    /// </summary>
    internal interface IPassword  {

        /// <summary>
        /// Two independent strings; the interface places no constraint on null or empty values.
        /// </summary>
        string Owner { get;set; }
        string User { get;set; }

    }

    /// <summary>
    /// Document information metadata.
    /// </summary>
    internal interface IPdfInfo  {

        /// <summary>
        /// AuthorType members have no explicit values, so Author is 0 and is what an unset or
        /// zero-initialized field of this type holds.
        /// </summary>
        AuthorType AuthorType { get;set; }
        /// <summary>
        /// A separate flag, independent of which author field AuthorType selects.
        /// </summary>
        bool ShowCreator { get;set; }

    }

    /// <summary>
    /// PDF preferences.
    /// </summary>
    internal interface IPdfPreferences  {

        /// <summary>
        /// Every PDF setting group is get-only; callers navigate, for example,
        /// PDF.Encryptor.Password.Owner, and assign only at the leaf.
        /// </summary>
        IPdfInfo Info { get; }
        IEncryptor Encryptor { get; }
        IViewer Viewer { get; }
        ISignature Signature { get; }

    }

    /// <summary>
    /// Encryption user permissions.
    /// </summary>
    internal interface IPermissions  {

        /// <summary>
        /// Four independent booleans; the interface imposes no dependency between them.
        /// </summary>
        bool Add { get;set; }
        bool Copy { get;set; }
        bool Modify { get;set; }
        bool Print { get;set; }

    }

    /// <summary>
    /// Signature settings.
    /// </summary>
    internal interface ISignature  {

        /// <summary>
        /// Uses the framework's X509Certificate2 from
        /// System.Security.Cryptography.X509Certificates.
        /// </summary>
        X509Certificate2 Certificate { get;set; }
        /// <summary>
        /// Reason, Location and ContactInfo are free-form strings; the type enforces no format on
        /// them.
        /// </summary>
        string Reason { get;set; }
        string Location { get;set; }
        string ContactInfo { get;set; }

    }

    /// <summary>
    /// Viewer settings.
    /// </summary>
    internal interface IViewer  {

        /// <summary>
        /// Five independent viewer flags with no ordering or dependency declared between them.
        /// </summary>
        bool HideToolbar { get;set; }
        bool HideMenubar { get;set; }
        bool HideWindowUI { get;set; }
        bool FitWindow { get;set; }
        bool CenterWindow { get;set; }

    }

}
namespace Infragistics.Documents.Reports.Report.Preferences.Printing {
    using System;




	/// <summary>
	/// Printing preferences.
	/// </summary>
	internal interface IPrintPreferences  {
		
		/// <summary>
		/// PaperSize.Default has the value 0, so a zero-initialized field means Default and not
		/// Auto, which is 1.
		/// </summary>
		PaperSize PaperSize { get;set; }
		/// <summary>
		/// PaperOrientation also maps 0 to Default and 1 to Auto. These enums are separate from the
		/// PageSize and PageOrientation used by sections.
		/// </summary>
		PaperOrientation PaperOrientation { get;set; }
		/// <summary>
		/// A plain flag with no dependency on the paper size or orientation values.
		/// </summary>
		bool FitToMargins { get;set; }
	
	}


	/// <summary>
	/// Defines constants that represent printing orientation.
	/// </summary>
	internal enum PaperOrientation {


        /// <summary>
		/// Default.
		/// </summary>
		Default = 0,


        /// <summary>
		/// Auto.
		/// </summary>
		Auto = 1,


		/// <summary>
		/// Portrait.
		/// </summary>
		Portrait = 2,


		/// <summary>
		/// Landscape.
		/// </summary>
		Landscape = 3

	}

	/// <summary>
	/// Defines constants that represent paper dimensions.
	/// </summary>
	internal enum PaperSize {


        /// <summary>
		/// Default.
		/// </summary>
		Default = 0,


        /// <summary>
		/// Auto.
		/// </summary>
		Auto = 1,


		/// <summary>
		/// Letter paper.
		/// </summary>
		Letter = 2,


		/// <summary>
		/// Legal paper.
		/// </summary>
		Legal = 3,


		/// <summary>
		/// Tabloid paper.
		/// </summary>
		Tabloid = 4,


		/// <summary>
		/// Ledger paper.
		/// </summary>
		Ledger = 5,


		/// <summary>
		/// Statement paper.
		/// </summary>
		Statement = 6,


		/// <summary>
		/// Executive paper.
		/// </summary>
		Executive = 7,


		/// <summary>
		/// Folio paper.
		/// </summary>
		Folio = 8,


		/// <summary>
		/// Quarto paper.
		/// </summary>
		Quarto = 9,


		/// <summary>
		/// A5 sheet of paper.
		/// </summary>
		A5 = 10,


		/// <summary>
		/// A4 sheet of paper.
		/// </summary>
		A4 = 11,


		/// <summary>
		/// A3 sheet of paper.
		/// </summary>
		A3 = 12

	}



}
namespace Infragistics.Documents.Reports.Report.Preferences.XPS {
    using System;








    /// <summary>
    /// Creator type.
    /// </summary>
    internal enum CreatorType {

		/// <summary>
		/// Creator.
		/// </summary>
		Creator,

		/// <summary>
		/// Author.
		/// </summary>
		Author,

		/// <summary>
		/// Manager.
		/// </summary>
		Manager,

		/// <summary>
		/// Company.
		/// </summary>
		Company

	}

	/// <summary>
	/// Document information metadata.
	/// </summary>
	internal interface IXpsInfo  {
		
		/// <summary>
		/// CreatorType has no explicit values, so Creator is 0 and Company is 3. Unlike the PDF
		/// AuthorType, it includes Creator as a choice.
		/// </summary>
		CreatorType CreatorType { get;set; }
	
	}

    /// <summary>
    /// XPS preferences.
    /// </summary>
    internal interface IXpsPreferences  {
		
		/// <summary>
		/// The only XPS setting group, get-only like its PDF counterparts.
		/// </summary>
		IXpsInfo Info { get; }
		
	}



}
namespace Infragistics.Documents.Reports.Report.Projection {
    using Graphics = Infragistics.Documents.Reports.Graphics;
    using Infragistics.Documents.Reports.Graphics;





	/// <summary>
	/// Represents projection page.
	/// </summary>
	internal interface IProjectionPage  {
		
		/// <summary>
		/// Get-only floats, so a projection page reports its size but cannot be resized through
		/// this contract.
		/// </summary>
		float Width { get; }
		float Height { get; }
		
		/// <summary>
		/// The drawing target is a parameter and not stored state, so the same page object can be
		/// handed different IGraphics instances.
		/// </summary>
		void Draw( IGraphics graphics );
		
	}


	/// <summary>
	/// Represents projection page collection.
	/// </summary>
	internal interface IProjectionPageCollection : System.Collections.Generic.IEnumerable<IProjectionPage>, System.Collections.IEnumerable {
		
		/// <summary>
		/// Count and the int indexer give positional access, while the generic IEnumerable base
		/// supports foreach over the pages.
		/// </summary>
		int Count { get; }
		IProjectionPage this[ int index ] { get; }
	
	}



}
namespace Infragistics.Documents.Reports.Report.QuickList {
    using System;
    using System.Collections;
    using Graphics = Infragistics.Documents.Reports.Graphics;
    using Infragistics.Documents.Reports.Graphics;
    using Infragistics.Documents.Reports.Report.Text;






	/// <summary>
	/// Represents a quick list.
	/// </summary>
	internal interface IQuickList  {
		
		/// <summary>
		/// Appearance is set directly through Font and Brush, where IList uses Bullets and
		/// patterns.
		/// </summary>
		Font Font { get;set; }
		Brush Brush { get;set; }
		Margins Margins { get;set; }
		/// <summary>
		/// A boolean Numbered, where IList has Bullets and StartNumber.
		/// </summary>
		bool Numbered { get;set; }
		float Interval { get;set; }
		bool KeepSolid { get;set; }
		
		/// <summary>
		/// The item's text is passed at creation. The returned IQuickListItem exposes only keep
		/// flags and Parent, so its text cannot be changed through that handle.
		/// </summary>
		IQuickListItem AddItem( string text );
		
		/// <summary>
		/// Parent component.
		/// </summary>
		object Parent { get; }
		
	}

	/// <summary>
	/// Represents a quick list item.
	/// </summary>
	internal interface IQuickListItem  {
		
		bool KeepSolid { get;set; }
		bool KeepWithNext { get;set; }
		
		/// <summary>
		/// Parent component.
		/// </summary>
		IQuickList Parent { get; }
		
	}


}
namespace Infragistics.Documents.Reports.Report.QuickTable {
    using System;
    using Infragistics.Documents.Reports.Graphics;
    using Infragistics.Documents.Reports.Report;







	/// <summary>
	/// Represents container cell within quick table.
	/// </summary>
	internal interface IContainerCell  {

		ContentAlignment Alignment { get;set; }
		
		Borders Borders { get;set; }
		Margins Margins { get;set; }
		Paddings Paddings { get;set; }
		Background Background { get;set; }
		
		/// <summary>
		/// ColSpan only, with no RowSpan, so quick-table cells can span columns but not rows.
		/// </summary>
		int ColSpan { get;set; }
		
		Infragistics.Documents.Reports.Report.QuickText.IQuickText AddQuickText( string text );
		IQuickImage AddQuickImage( Image image ); 
		Infragistics.Documents.Reports.Report.QuickList.IQuickList AddQuickList();
		/// <summary>
		/// Unqualified here because IQuickTable is declared in this namespace; code outside it
		/// names it QuickTable.IQuickTable.
		/// </summary>
		IQuickTable AddQuickTable();
		Infragistics.Documents.Reports.Report.Text.IText AddText();
		IImage AddImage( Image image );
		IMetafile AddMetafile( Metafile metafile );
		IRule AddRule();
		IGap AddGap();
		IGroup AddGroup();
		IChain AddChain();
		Infragistics.Documents.Reports.Report.Band.IBand AddBand();
		Infragistics.Documents.Reports.Report.Table.ITable AddTable();
		Infragistics.Documents.Reports.Report.Grid.IGrid AddGrid();
		Infragistics.Documents.Reports.Report.Flow.IFlow AddFlow();
		Infragistics.Documents.Reports.Report.List.IList AddList();
		Infragistics.Documents.Reports.Report.Tree.ITree AddTree();
		ISite AddSite();
		ICanvas AddCanvas();
		IRotator AddRotator();
		IContainer AddContainer( string name );
		/// <summary>
		/// As elsewhere, the IContainer argument is typically one returned by an earlier
		/// AddContainer(name).
		/// </summary>
		ICondition AddCondition( IContainer container , bool fit );
		IStretcher AddStretcher(); 
		void AddDummy();
		void AddPageBreak(); 
		Infragistics.Documents.Reports.Report.TOC.ITOC AddTOC();
		Infragistics.Documents.Reports.Report.Index.IIndex AddIndex();
		
		/// <summary>
		/// Parent component.
		/// </summary>
		IQuickTableRow Parent { get; }
		
	}


	/// <summary>
	/// Represents image cell within quick table.
	/// </summary>
	internal interface IImageCell  {
		
		ContentAlignment Alignment { get;set; }
		
		Borders Borders { get;set; }
		Margins Margins { get;set; }
		Paddings Paddings { get;set; }
		Background Background { get;set; }
		
		int ColSpan { get;set; }
		
		/// <summary>
		/// The color type is written in full as Graphics.Color. SetTransparentColor below is a
		/// second way to set the same concern, from a string.
		/// </summary>
		Infragistics.Documents.Reports.Graphics.Color TransparentColor { get; set; }
		/// <summary>
		/// A plain float; the type declares no range for it.
		/// </summary>
		float Alpha { get; set; }

		/// <summary>
		/// Takes the transparent color as text and returns nothing, alongside the Color-typed
		/// TransparentColor property.
		/// </summary>
		void SetTransparentColor( string value );
		
		/// <summary>
		/// Parent component.
		/// </summary>
		IQuickTableRow Parent { get; }
		
	}


    /// <summary>
    /// Represents a quick table.
    /// </summary>
    internal interface IQuickTable  {
		
		/// <summary>
		/// Header, Footer and Divider are get-only, as on IGrid. Cells are added through each
		/// part's AddCell overloads.
		/// </summary>
		IQuickTableHeader Header { get; }
		IQuickTableFooter Footer { get; }
		IQuickTableDivider Divider { get; }
		
		Borders Borders { get;set; }
		Margins Margins { get;set; } 
		Paddings Paddings { get;set; }
		Background Background { get;set; }
		
		bool KeepSolid { get;set; }
		/// <summary>
		/// Same flag pair as IGrid; the quick table has no Width, Height or Measure of its own.
		/// </summary>
		bool Stretch { get;set; }
		
		/// <summary>
		/// Returns void, so each column's width is fixed at the call and no column handle exists
		/// afterwards. Columns are declared in order by repeated calls.
		/// </summary>
		void AddColumn( float width );
		/// <summary>
		/// Rows receive cells through IQuickTableRow's three AddCell overloads.
		/// </summary>
		IQuickTableRow AddRow();
		
		/// <summary>
		/// Parent component.
		/// </summary>
		object Parent { get; }
		
	}
	
	/// <summary>
	/// Represents quick table divider.
	/// </summary>
	internal interface IQuickTableDivider  {
		
		bool Inner { get;set; }
		Height Height { get;set; } 
		
		/// <summary>
		/// The overload chosen decides the cell kind: no argument gives a container cell that takes
		/// any content, a string gives a text cell and an Image gives an image cell. A null literal
		/// matches both the string and Image overloads, so it needs a cast.
		/// </summary>
		IContainerCell AddCell();
		ITextCell AddCell( string text ); 
		IImageCell AddCell( Image image );
		
	}


	/// <summary>
	/// Represents quick table footer.
	/// </summary>
	internal interface IQuickTableFooter  {
		
		/// <summary>
		/// Repeat and Height only; unlike IGridFooter there are no Margins here.
		/// </summary>
		bool Repeat { get;set; }
		Height Height { get;set; } 
		
		IContainerCell AddCell();
		ITextCell AddCell( string text ); 
		IImageCell AddCell( Image image );
		
	}


	/// <summary>
	/// Represents quick table header.
	/// </summary>
	internal interface IQuickTableHeader  {
		
		/// <summary>
		/// Same members as IQuickTableFooter, with the same three AddCell overloads.
		/// </summary>
		bool Repeat { get;set; }
		Height Height { get;set; } 
		
		IContainerCell AddCell();
		ITextCell AddCell( string text );
		IImageCell AddCell( Image image );
		
	}


	/// <summary>
	/// Represents quick table row.
	/// </summary>
	internal interface IQuickTableRow  {
		
		/// <summary>
		/// A quick-table row exposes Height but no margins, unlike IGridRow.
		/// </summary>
		Height Height { get;set; } 
		
		bool KeepSolid { get;set; }
		bool KeepWithNext { get;set; }
		
		/// <summary>
		/// Same overload rule as the header and footer: the argument type picks container, text or
		/// image cell.
		/// </summary>
		IContainerCell AddCell();
		ITextCell AddCell( string text );
		IImageCell AddCell( Image image );
		
		/// <summary>
		/// Parent component.
		/// </summary>
		IQuickTable Parent { get; }
		
	}


	/// <summary>
	/// Represents text cell within quick table.
	/// </summary>
	internal interface ITextCell {
		
		/// <summary>
		/// Written in full as Graphics.Font and Graphics.Brush. Text cells have no Add methods;
		/// their text is what was passed to AddCell(string).
		/// </summary>
		Infragistics.Documents.Reports.Graphics.Font Font { get;set; }
		Infragistics.Documents.Reports.Graphics.Brush Brush { get;set; }
		ContentAlignment Alignment { get;set; }
		
		Borders Borders { get;set; }
		Margins Margins { get;set; }
		Paddings Paddings { get;set; }
		Background Background { get;set; }
		
		int ColSpan { get;set; }
		
		/// <summary>
		/// Indent and Interval are bare floats here, as on IQuickText.
		/// </summary>
		float Indent { get;set; }
		float Interval { get;set; }
		
		/// <summary>
		/// Parent component.
		/// </summary>
		IQuickTableRow Parent { get; }
		
	}

}
namespace Infragistics.Documents.Reports.Report.QuickText {
    using System;
    using Graphics = Infragistics.Documents.Reports.Graphics;
    using Infragistics.Documents.Reports.Graphics;









	/// <summary>
	/// Represents a quick text.
	/// </summary>
	internal interface IQuickText  {
		
		/// <summary>
		/// Font and Brush resolve through the Graphics import of this namespace.
		/// </summary>
		Font Font { get;set; }
		Brush Brush { get;set; }
		/// <summary>
		/// TextAlignment and not ContentAlignment, because quick text aligns lines of text and not
		/// a block inside a box.
		/// </summary>
		TextAlignment Alignment { get;set; }
		Margins Margins { get;set; }
		float Indent { get;set; }
		float Interval { get;set; }
		/// <summary>
		/// Quick text has KeepSolid but no KeepWithNext.
		/// </summary>
		bool KeepSolid { get;set; }
		
		/// <summary>
		/// Parent component.
		/// </summary>
		object Parent { get; }
		
	}


    /// <summary>
    /// Quick text's unit type.
    /// </summary>
    internal enum UnitType {


		/// <summary>
		/// A quick text's word.
		/// </summary>
		Word = 0,


		/// <summary>
		/// A quick text's space character.
		/// </summary>
		Space = 1,


		/// <summary>
		/// A quick text's end of line.
		/// </summary>
		EOL = 2

	}


}
namespace Infragistics.Documents.Reports.Report.Section {
    using System;
    using System.Collections;
    using Infragistics.Documents.Reports.Report.Shapes;
    using Graphics = Infragistics.Documents.Reports.Graphics;
    using Infragistics.Documents.Reports.Graphics;
    using Infragistics.Documents.Reports.Report;
    using Infragistics.Documents.Reports.Report.Text;
    using Infragistics.Documents.Reports.Report.Band;
    using Infragistics.Documents.Reports.Report.Table;
    using Infragistics.Documents.Reports.Report.Grid;
    using Infragistics.Documents.Reports.Report.List;
    using Infragistics.Documents.Reports.Report.Tree;
    using Infragistics.Documents.Reports.Report.QuickText;
    using Infragistics.Documents.Reports.Report.QuickTable;
    using Infragistics.Documents.Reports.Report.QuickList;
    using Infragistics.Documents.Reports.Report.Segment;
    using Infragistics.Documents.Reports.Report.TOC;
    using Infragistics.Documents.Reports.Report.Index;






	/// <summary>
	/// Represents decoration within a section.
	/// </summary>
	internal interface IDecoration {

		/// <summary>
		/// Rear is a settable flag; Shapes is get-only, so shapes are added to the returned
		/// collection.
		/// </summary>
		bool Rear { get;set; }
		IShapes Shapes { get; }
		/// <summary>
		/// MasterRange is assigned as a whole value. The AddRange overloads below produce separate
		/// IRange entries.
		/// </summary>
		MasterRange MasterRange { get;set; }

		/// <summary>
		/// The parameterless overload returns a range whose Start and End can be set afterwards;
		/// the other sets both at the call.
		/// </summary>
		IRange AddRange(); 
		IRange AddRange( int start , int end ); 
		/// <summary>
		/// Decoration content is positioned by explicit left and top floats. Each kind comes as a
		/// pair, and the second overload adds an angle.
		/// </summary>
		Infragistics.Documents.Reports.Report.Text.IText AddText( float left , float top );
        Infragistics.Documents.Reports.Report.Text.IText AddText( float left , float top , float angle );
        IImage AddImage( Image image , float left , float top );
		IImage AddImage( Image image , float left , float top , float angle );
        IMetafile AddMetafile( Metafile metafile , float left , float top );
        IMetafile AddMetafile( Metafile metafile , float left , float top , float angle );
        IRule AddRule( float left , float top );
        IRule AddRule( float left , float top , float angle );
        IGroup AddGroup( float left , float top );
        IGroup AddGroup( float left , float top , float angle );
        Infragistics.Documents.Reports.Report.Band.IBand AddBand( float left , float top );
        Infragistics.Documents.Reports.Report.Band.IBand AddBand( float left , float top , float angle );
        Infragistics.Documents.Reports.Report.Table.ITable AddTable( float left , float top );
        Infragistics.Documents.Reports.Report.Table.ITable AddTable( float left , float top , float angle );
        Infragistics.Documents.Reports.Report.Grid.IGrid AddGrid( float left , float top );
        Infragistics.Documents.Reports.Report.Grid.IGrid AddGrid( float left , float top , float angle );
        Infragistics.Documents.Reports.Report.Flow.IFlow AddFlow( float left , float top );
        Infragistics.Documents.Reports.Report.Flow.IFlow AddFlow( float left , float top , float angle );
        Infragistics.Documents.Reports.Report.List.IList AddList( float left , float top );
        Infragistics.Documents.Reports.Report.List.IList AddList( float left , float top , float angle );
        Infragistics.Documents.Reports.Report.Tree.ITree AddTree( float left , float top );
        Infragistics.Documents.Reports.Report.Tree.ITree AddTree( float left , float top , float angle );
        ISite AddSite( float left , float top );
        ISite AddSite( float left , float top , float angle );
        ICanvas AddCanvas( float left , float top );
        ICanvas AddCanvas( float left , float top , float angle );

    }

	/// <summary>
	/// Represents setup range within a section.
	/// </summary>
	internal interface IRange  {

		/// <summary>
		/// Both bounds are settable ints, and this contract does not declare whether End is
		/// inclusive or how it must relate to Start.
		/// </summary>
		int Start { get;set; }
		int End { get;set; }

    }
	
	
	/// <summary>
	/// Represents section within a report.
	/// </summary>
	internal interface ISection  {
		
		/// <summary>
		/// Flip is a plain flag next to the page-level settings that follow.
		/// </summary>
		bool Flip { get;set; }
		/// <summary>
		/// PageSize and PageOrientation are distinct types from the printing PaperSize and
		/// PaperOrientation enums.
		/// </summary>
		PageSize PageSize { get;set; }
		PageOrientation PageOrientation { get;set; }
		ContentAlignment PageAlignment { get;set; }
		Borders PageBorders { get;set; }
		Margins PageMargins { get;set; }
		Paddings PagePaddings { get;set; }
		Background PageBackground { get;set; }
		/// <summary>
		/// PageNumbering and LineNumbering are assigned as whole values.
		/// </summary>
		PageNumbering PageNumbering { get;set; }
		SectionLineNumbering LineNumbering { get;set; }
		
		/// <summary>
		/// Header, footer, stationery and decorations are added and returned as handles, not
		/// exposed as get-only properties as on grids.
		/// </summary>
		ISectionHeader AddHeader();
		ISectionFooter AddFooter();
		IStationery AddStationery(); 
		IDecoration AddDecoration();
		/// <summary>
		/// Three AddPage overloads: the section's own size, an explicit PageSize, or a width and
		/// height given as floats.
		/// </summary>
		ISectionPage AddPage();
		ISectionPage AddPage( PageSize size ); 
		ISectionPage AddPage( float width , float height );
		Infragistics.Documents.Reports.Report.Segment.ISegment AddSegment(); 
		Infragistics.Documents.Reports.Report.QuickText.IQuickText AddQuickText( string text );
		IQuickImage AddQuickImage( Image image );
		Infragistics.Documents.Reports.Report.QuickList.IQuickList AddQuickList();
		Infragistics.Documents.Reports.Report.QuickTable.IQuickTable AddQuickTable();
		Infragistics.Documents.Reports.Report.Text.IText AddText();
		IImage AddImage( Image image );
		IMetafile AddMetafile( Metafile metafile );
		IRule AddRule();
		IGap AddGap();
		IGroup AddGroup();
		IChain AddChain();
		Infragistics.Documents.Reports.Report.Band.IBand AddBand();
		Infragistics.Documents.Reports.Report.Table.ITable AddTable();
		Infragistics.Documents.Reports.Report.Grid.IGrid AddGrid();
		Infragistics.Documents.Reports.Report.Flow.IFlow AddFlow();
		/// <summary>
		/// Must stay fully qualified: this namespace imports both System.Collections and the report
		/// List namespace, so a bare IList would be ambiguous and fail to compile.
		/// </summary>
		Infragistics.Documents.Reports.Report.List.IList AddList();
		Infragistics.Documents.Reports.Report.Tree.ITree AddTree();
		ISite AddSite();
		ICanvas AddCanvas();
		IRotator AddRotator();
		IContainer AddContainer( string name );
		ICondition AddCondition( IContainer container , bool fit );
		IStretcher AddStretcher(); 
		/// <summary>
		/// The section offers AddPageBreak but no AddDummy, unlike cells, list items and container
		/// cells.
		/// </summary>
		void AddPageBreak(); 
		Infragistics.Documents.Reports.Report.TOC.ITOC AddTOC();
		Infragistics.Documents.Reports.Report.Index.IIndex AddIndex();
		
		/// <summary>
		/// Parent component.
		/// </summary>
		Report Parent { get; }

        /// <summary>
        /// Content.
        /// </summary>
        IEnumerable Content { get; }

    }

    /// <summary>
	/// Represents footer within a section.
	/// </summary>
	internal interface ISectionFooter  {

		/// <summary>
		/// Height is a plain float here, unlike the Height-typed grid and quick-table header
		/// heights; Repeat is a settable flag.
		/// </summary>
		bool Repeat { get;set; }
		float Height { get;set; }
		/// <summary>
		/// Get-only, so shapes are added to the returned collection.
		/// </summary>
		IShapes Shapes { get; }

		/// <summary>
		/// Positioned Add pairs like those on IDecoration: left and top, with an optional angle.
		/// </summary>
		Infragistics.Documents.Reports.Report.Text.IText AddText( float left , float top );
        Infragistics.Documents.Reports.Report.Text.IText AddText( float left , float top , float angle );
        IImage AddImage( Image image , float left , float top );
		IImage AddImage( Image image , float left , float top , float angle );
        IMetafile AddMetafile( Metafile metafile , float left , float top );
        IMetafile AddMetafile( Metafile metafile , float left , float top , float angle );
        IRule AddRule( float left , float top );
        IRule AddRule( float left , float top , float angle );
        IGroup AddGroup( float left , float top );
        IGroup AddGroup( float left , float top , float angle );
        Infragistics.Documents.Reports.Report.Band.IBand AddBand( float left , float top );
        Infragistics.Documents.Reports.Report.Band.IBand AddBand( float left , float top , float angle );
        Infragistics.Documents.Reports.Report.Table.ITable AddTable( float left , float top );
        Infragistics.Documents.Reports.Report.Table.ITable AddTable( float left , float top , float angle );
        Infragistics.Documents.Reports.Report.Grid.IGrid AddGrid( float left , float top );
        Infragistics.Documents.Reports.Report.Grid.IGrid AddGrid( float left , float top , float angle );
        Infragistics.Documents.Reports.Report.Flow.IFlow AddFlow( float left , float top );
        Infragistics.Documents.Reports.Report.Flow.IFlow AddFlow( float left , float top , float angle );
        Infragistics.Documents.Reports.Report.List.IList AddList( float left , float top );
        Infragistics.Documents.Reports.Report.List.IList AddList( float left , float top , float angle );
        Infragistics.Documents.Reports.Report.Tree.ITree AddTree( float left , float top );
        Infragistics.Documents.Reports.Report.Tree.ITree AddTree( float left , float top , float angle );
        ISite AddSite( float left , float top );
        ISite AddSite( float left , float top , float angle );
        ICanvas AddCanvas( float left , float top );
        ICanvas AddCanvas( float left , float top , float angle );
    }

    /// <summary>
	/// Represents header within a section.
	/// </summary>
	internal interface ISectionHeader  {
		
		/// <summary>
		/// Same members as ISectionFooter: float Height, Repeat flag, get-only Shapes and
		/// positioned Add pairs.
		/// </summary>
		bool Repeat { get;set; }
		float Height { get;set; }
		IShapes Shapes { get; }

		Infragistics.Documents.Reports.Report.Text.IText AddText( float left , float top );
        Infragistics.Documents.Reports.Report.Text.IText AddText( float left , float top , float angle );
        IImage AddImage( Image image , float left , float top );
		IImage AddImage( Image image , float left , float top , float angle );
        IMetafile AddMetafile( Metafile metafile , float left , float top );
        IMetafile AddMetafile( Metafile metafile , float left , float top , float angle );
        IRule AddRule( float left , float top );
        IRule AddRule( float left , float top , float angle );
        IGroup AddGroup( float left , float top );
        IGroup AddGroup( float left , float top , float angle );
        Infragistics.Documents.Reports.Report.Band.IBand AddBand( float left , float top );
        Infragistics.Documents.Reports.Report.Band.IBand AddBand( float left , float top , float angle );
        Infragistics.Documents.Reports.Report.Table.ITable AddTable( float left , float top );
        Infragistics.Documents.Reports.Report.Table.ITable AddTable( float left , float top , float angle );
        Infragistics.Documents.Reports.Report.Grid.IGrid AddGrid( float left , float top );
        Infragistics.Documents.Reports.Report.Grid.IGrid AddGrid( float left , float top , float angle );
        Infragistics.Documents.Reports.Report.Flow.IFlow AddFlow( float left , float top );
        Infragistics.Documents.Reports.Report.Flow.IFlow AddFlow( float left , float top , float angle );
        Infragistics.Documents.Reports.Report.List.IList AddList( float left , float top );
        Infragistics.Documents.Reports.Report.List.IList AddList( float left , float top , float angle );
        Infragistics.Documents.Reports.Report.Tree.ITree AddTree( float left , float top );
        Infragistics.Documents.Reports.Report.Tree.ITree AddTree( float left , float top , float angle );
        ISite AddSite( float left , float top );
        ISite AddSite( float left , float top , float angle );
        ICanvas AddCanvas( float left , float top );
        ICanvas AddCanvas( float left , float top , float angle );
    }

    /// <summary>
    /// Represents page within a section.
    /// </summary>
    internal interface ISectionPage  {
		
		/// <summary>
		/// Blank is a settable flag alongside the page's own sizes and box properties.
		/// </summary>
		bool Blank { get;set; }
		/// <summary>
		/// Width and Height are settable floats; AddPage(width, height) sets the same pair at
		/// creation.
		/// </summary>
		float Width { get;set; }
		float Height { get;set; }
		Borders Borders { get;set; }
		Margins Margins { get;set; }
		Paddings Paddings { get;set; }
		Background Background { get;set; }
		IShapes Shapes { get; }

		/// <summary>
		/// Page content uses the same positioned Add pairs as headers, footers and decorations.
		/// </summary>
		Infragistics.Documents.Reports.Report.Text.IText AddText( float left , float top );
        Infragistics.Documents.Reports.Report.Text.IText AddText( float left , float top , float angle );
        IImage AddImage( Image image , float left , float top );
		IImage AddImage( Image image , float left , float top , float angle );
        IMetafile AddMetafile( Metafile metafile , float left , float top );
        IMetafile AddMetafile( Metafile metafile , float left , float top , float angle );
        IRule AddRule( float left , float top );
        IRule AddRule( float left , float top , float angle );
        IGroup AddGroup( float left , float top );
        IGroup AddGroup( float left , float top , float angle );
        Infragistics.Documents.Reports.Report.Band.IBand AddBand( float left , float top );
        Infragistics.Documents.Reports.Report.Band.IBand AddBand( float left , float top , float angle );
        Infragistics.Documents.Reports.Report.Table.ITable AddTable( float left , float top );
        Infragistics.Documents.Reports.Report.Table.ITable AddTable( float left , float top , float angle );
        Infragistics.Documents.Reports.Report.Grid.IGrid AddGrid( float left , float top );
        Infragistics.Documents.Reports.Report.Grid.IGrid AddGrid( float left , float top , float angle );
        Infragistics.Documents.Reports.Report.Flow.IFlow AddFlow( float left , float top );
        Infragistics.Documents.Reports.Report.Flow.IFlow AddFlow( float left , float top , float angle );
        Infragistics.Documents.Reports.Report.List.IList AddList( float left , float top );
        Infragistics.Documents.Reports.Report.List.IList AddList( float left , float top , float angle );
        Infragistics.Documents.Reports.Report.Tree.ITree AddTree( float left , float top );
        Infragistics.Documents.Reports.Report.Tree.ITree AddTree( float left , float top , float angle );
        ISite AddSite( float left , float top );
        ISite AddSite( float left , float top , float angle );
        ICanvas AddCanvas( float left , float top );
        ICanvas AddCanvas( float left , float top , float angle );
    }

}
