using ElleVo.Pipelines.Models;

namespace ElleVo.Pipelines.ViewModels
{
    /// <summary>
    /// The editor that the pipelines list shows for its selection: one pipeline or several.
    /// </summary>
    public interface IPipelineViewModel
    {
        /// <summary>
        /// The pipeline edited; for several, the first of them.
        /// </summary>
        Pipeline Pipeline { get; }

        bool HasChanges();

        void SaveChanges();

        void RevertChanges();
    }
}
