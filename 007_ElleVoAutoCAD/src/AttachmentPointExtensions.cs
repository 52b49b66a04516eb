/*
 * Translates text anchor points between AutoCAD's database enum and the program's CAD enum,
 * matching them case by case by name; the aliases keep the two AttachmentPoint types apart.
 * ProcessText and ProcessMText use the reverse direction on text read from drawings. Each of the
 * nine CAD anchors survives a trip to the database enum and back, but database values go one way:
 * BaseLeft becomes BottomLeft, and BottomLeft converts back as BottomLeft.
 */
using DbAttachmentPoint = Autodesk.AutoCAD.DatabaseServices.AttachmentPoint;
using CadAttachmentPoint = ElleVo.Common.Cad.AttachmentPoint;

namespace ElleVo.AutoCAD
{
	internal static class AttachmentPointExtensions
	{
		/// <summary>
		/// The nine anchors map one to one; an unknown value anchors top left.
		/// </summary>
		public static DbAttachmentPoint ToDbAttachmentPoint(this CadAttachmentPoint attachmentPoint)
		{
			// TopLeft has no case of its own and reaches its target through the default branch.
			switch (attachmentPoint)
			{
				case CadAttachmentPoint.TopCenter: return DbAttachmentPoint.TopCenter;
				case CadAttachmentPoint.TopRight: return DbAttachmentPoint.TopRight;
				case CadAttachmentPoint.MiddleLeft: return DbAttachmentPoint.MiddleLeft;
				case CadAttachmentPoint.MiddleCenter: return DbAttachmentPoint.MiddleCenter;
				case CadAttachmentPoint.MiddleRight: return DbAttachmentPoint.MiddleRight;
				case CadAttachmentPoint.BottomLeft: return DbAttachmentPoint.BottomLeft;
				case CadAttachmentPoint.BottomCenter: return DbAttachmentPoint.BottomCenter;
				case CadAttachmentPoint.BottomRight: return DbAttachmentPoint.BottomRight;
				default: return DbAttachmentPoint.TopLeft;
			}
		}

		/// <summary>
		/// The reverse; the baseline anchor of single-line text (BaseLeft) reads as bottom left.
		/// </summary>
		public static CadAttachmentPoint ToCadAttachmentPoint(this DbAttachmentPoint attachmentPoint)
		{
			// BottomLeft has no case here either; the default turns it, BaseLeft and any other
			// unlisted value, such as another baseline anchor, into BottomLeft.
			switch (attachmentPoint)
			{
				case DbAttachmentPoint.TopLeft: return CadAttachmentPoint.TopLeft;
				case DbAttachmentPoint.TopCenter: return CadAttachmentPoint.TopCenter;
				case DbAttachmentPoint.TopRight: return CadAttachmentPoint.TopRight;
				case DbAttachmentPoint.MiddleLeft: return CadAttachmentPoint.MiddleLeft;
				case DbAttachmentPoint.MiddleCenter: return CadAttachmentPoint.MiddleCenter;
				case DbAttachmentPoint.MiddleRight: return CadAttachmentPoint.MiddleRight;
				case DbAttachmentPoint.BottomCenter: return CadAttachmentPoint.BottomCenter;
				case DbAttachmentPoint.BottomRight: return CadAttachmentPoint.BottomRight;
				default: return CadAttachmentPoint.BottomLeft;
			}
		}
	}
}
