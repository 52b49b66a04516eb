/*
 * Extends the layout provider with adding and removing layouts, loading and saving them as
 * configuration, and a flag reporting whether loading happened.
 */
namespace ElleVo.BigTextView.Models
{
    public interface ITextLayoutService : ITextLayoutProvider
    {
        void Add(PersistentTextLayout layout);

        void Remove(PersistentTextLayout layout);
        
        bool IsLoaded { get; }

        void LoadConfig(string filePath = null);

        void SaveConfig(string filePath = null);
    }
}
