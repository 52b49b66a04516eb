/*
 * Adds no behaviour of its own: it passes the archive database service to
 * DataArchiveSelectionViewModel and inherits everything else.
 */
namespace ElleVo.DataArchive.ViewModels
{
    using ElleVo.DataArchive.Interfaces;

    internal class DataArchiveBasicControlViewModel : DataArchiveSelectionViewModel
    {
        public DataArchiveBasicControlViewModel(IArchiveDatabaseService dbService) : base(dbService)
        {
        }
    }
}
