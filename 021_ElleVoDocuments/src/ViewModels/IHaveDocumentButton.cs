/*
 * Lets a view model expose a DocumentButtonViewModel through a read-only property.
 */
namespace ElleVo.Documents.ViewModels
{
    public interface IHaveDocumentButton
    {
        DocumentButtonViewModel DocumentButtonViewModel { get; }
    }
}
