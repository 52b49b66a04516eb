/*
 * Exposes stored persistent text layouts to consumers as a mutable list.
 */
using System.Collections.Generic;

namespace ElleVo.BigTextView.Models
{
    public interface ITextLayoutProvider
    {
        List<PersistentTextLayout> Layouts { get; }
    }
}
