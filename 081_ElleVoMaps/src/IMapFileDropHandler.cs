using System.ComponentModel.Composition;
using System.Threading.Tasks;

namespace ElleVo.Maps
{
    /// <summary>
    /// An extensible interface for allowing use to process files recieved by a file drop event.
    /// These should be registered in the global container with the InheritedExport attribute for 
    /// discovery, then will be accessible inside MapControl by importing a type of 
    /// IMapFileDropHandler inside a ManyInstance import.
    ///
    /// Where this interface is used - in MapControlBase.OnDragEnter and MapControlBase.OnDrop.
    /// </summary>
    [InheritedExport]
    public interface IMapFileDropHandler
    {
        /// <summary>
        /// Because of InheritedExport, every implementing class is exported to MEF without needing
        /// its own attribute. The files array holds the dropped file paths.
        /// </summary>
        Task ProcessFilesAsync(string[] files);
    }
}
