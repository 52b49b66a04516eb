/*
 * Declares a three-state data status and the contract for listing, adding and removing text items.
 */
using System.Collections.Generic;
using System.Windows;

namespace ElleVo.BigTextView.Models
{
    public enum DataStatus
    {
        Ok,
        Warning,
        Error
    }

    public interface ITextItemService
    {
        IEnumerable<TextItem> Items { get; }
        IEnumerable<TextItem> AllItems { get; }
        void Add(params TextItem[] items);
        bool Remove(TextItem item);
    }
}
