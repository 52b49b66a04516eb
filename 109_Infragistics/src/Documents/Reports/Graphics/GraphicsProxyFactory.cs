/*
 * Passes an IGraphics to GraphicsProxy.CreateGraphics and returns the System.Drawing.Graphics it
 * builds.
 */
using Infragistics.Documents.Reports.Graphics;

namespace Infragistics.Documents.Reports.Graphics
{
	class GraphicsProxyFactory
	{
		public static System.Drawing.Graphics CreateGraphics( IGraphics graphics )
		{
			return GraphicsProxy.CreateGraphics( graphics );
		}

	}
}
