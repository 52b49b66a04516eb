/*
 * Exposes text templates as an enumerable sequence within this assembly.
 */
using System.Collections.Generic;

namespace ElleVo.BigTextView.Models
{
    internal interface ITextTemplateProvider
    {
        IEnumerable<TextTemplate> Templates { get; }
    }
}
